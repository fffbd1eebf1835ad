/*
 * A WinForms user control that shows one person's photo thumbnail and hands all data lookups and
 * photo commands to a ThumbnailViewPresenter. The presenter is injected through the Presenter
 * setter, which also points the presenter back at this view. Until that happens, every handler
 * does nothing. The presenter pushes images in through UpdatePersonMedia or UpdatePersonPhoto. The
 * control then paints the image itself in its Paint handler, either fitted or cropped to the box.
 * Double-click and the context menu route to presenter commands, and menu items are enabled from
 * the read-only state and photo availability.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using FTM.Shared;
using Microsoft.Practices.CompositeUI.SmartParts;
using Microsoft.Practices.ObjectBuilder;
using MyFamily.Shared;
using MyFamily.Shared.Data;
using MyFamily.Shared.Interfaces;

namespace FTM.UI.Common
{
	[SmartPart]
	[ToolboxItem(false)]
	public class ThumbnailView : UserControl, IThumbnailView
	{
		private ThumbnailViewPresenter viewPresenter;
		private IContainer components;
		private ToolStripMenuItem removeMenuItem;
		private PictureBox pictureBox;
		private ContextMenuStrip contextMenu;
		private ToolStripMenuItem newMenuItem;
		private ToolStripMenuItem linkMenuItem;
		private ToolStripSeparator separatorMenuItem;
		private ToolStripMenuItem viewMenuItem;
		private ToolTip toolTip;
		private ToolStripMenuItem editMenuItem;

		/// <summary>
		/// Filled by the object builder with a newly created presenter. Assigning View here links
		/// the pair, so the presenter can call back into UpdatePersonMedia and UpdatePersonPhoto.
		/// </summary>
		[CreateNew]
		public ThumbnailViewPresenter Presenter
		{
			set
			{
				viewPresenter = value;
				viewPresenter.View = (IThumbnailView)this;
			}
		}

		/// <summary>
		/// The tool tip can only be attached after InitializeComponent, because that method creates
		/// both toolTip and pictureBox.
		/// </summary>
		public ThumbnailView()
		{
			InitializeComponent();

			toolTip.SetToolTip(pictureBox, GlobalStrings.PhotoClickHere);
		}

		/// <summary>
		/// The presenter stores the person and immediately refreshes this view's photo, so a caller
		/// needs only this one call.
		/// </summary>
		public void SetOverridePerson(IPerson person)
		{
			viewPresenter?.SetOverridePerson(person);
		}

		public void ClearOverridePerson()
		{
			viewPresenter?.ClearOverridePerson();
		}

		/// <summary>
		/// Tries the media's own image and falls back to a sex-based silhouette. IsSilhouette is
		/// cleared first and set again only on fallback, so HasPersonPhoto reports false for a
		/// silhouette. Double-click then links a photo instead of editing one.
		/// </summary>
		public void UpdatePersonMedia(IMedia media)
		{
			if (viewPresenter == null) return;

			var photo = viewPresenter.GetPersonImage(media);

			viewPresenter.IsSilhouette = false;
			if (photo == null)
			{
				photo = viewPresenter.GetSilhouette();
				viewPresenter.IsSilhouette = true;
			}

			UpdatePersonPhoto(photo);
		}

		/// <summary>
		/// A null image means the media could not be turned into a picture. The user is warned and
		/// a silhouette is shown instead, but IsSilhouette is left unchanged here.
		/// </summary>
		public void UpdatePersonPhoto(Image photo)
		{
			if (photo == null)
			{
				MessageBox.Show(this, GlobalStrings.PersonPhotoNotImage, GlobalStrings.Warning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				photo = viewPresenter?.GetSilhouette();
			}

			pictureBox.Image = photo;
		}
		/// <summary>
		/// The presenter and designer components are released only on an explicit dispose; base
		/// disposal always runs.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (viewPresenter is not null)
				{
					viewPresenter.Dispose();
					viewPresenter = null;
				}

				if (components is not null)
				{
					components.Dispose();
					components = null;
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// With a real photo, double-click opens the crop editor; otherwise it starts the combined
		/// add-or-link flow.
		/// </summary>
		private void pictureBox_DoubleClick(object sender, EventArgs args)
		{
			if (viewPresenter?.HasPersonPhoto ?? false)
			{
				viewPresenter?.EditPhoto();
			}
			else
			{
				viewPresenter?.LinkAndAddPhoto();
			}
		}

		/// <summary>
		/// Paints the image by hand instead of using PictureBox sizing. Cropping follows the
		/// CropImages setting but is turned off when the person already has a stored crop, when
		/// there is no real photo, or when no image is set. rationFactor is height divided by
		/// width. For a 200x100 image in a 100x100 box the ratio is 0.5. Cropped, the width becomes
		/// 100/0.5 = 200 and the offset is 50, so the image is drawn at -50,0 and the middle half
		/// shows. Fitted, the height becomes 50 and y is 25, giving a centred band.
		/// </summary>
		private void pictureBox_Paint(object sender, PaintEventArgs args)
		{
			if (viewPresenter != null)
			{
				var cropImage = Settings.Default.CropImages;

				if (viewPresenter.SelectedPerson?.PreferredMediaFileCrop != null || viewPresenter.HasPersonPhoto == false || pictureBox.Image == null)
				{
					cropImage = false;
				}

				var localImage = pictureBox.Image;

				if (localImage is null)
				{
					return;
				}

				// The white fill shows through wherever the fitted image leaves a band, and it
				// hides the previous frame.
				var backgroundBrush = new SolidBrush(Color.White);

				using (backgroundBrush)
				{
					args.Graphics.FillRectangle(backgroundBrush, pictureBox.ClientRectangle);

					var rationFactor = (double)localImage.Height / localImage.Width;

					var pictureRectangle = Rectangle.Empty;

					// In crop mode a landscape image fills the height and is centred horizontally,
					// with its overflow clipped. A portrait image fills the width from the top, so
					// its lower part is cut off.
					if (cropImage)
					{
						if (pictureBox.Image.Width > pictureBox.Image.Height)
						{
							var croppedsize = new Size(Convert.ToInt32(pictureBox.Height / rationFactor), pictureBox.Height);
							var adjustedXPos = (croppedsize.Width - pictureBox.Width) / 2;

							pictureRectangle = new Rectangle(new Point(-adjustedXPos, 0), croppedsize);
						}
						else
						{
							pictureRectangle = new Rectangle(0, 0, pictureBox.Width, Convert.ToInt32(pictureBox.Width * rationFactor));
						}
					}
					else
					{
						// In fit mode a landscape image fills the width and is centred vertically.
						// A portrait image fills the height; its computed offset comes out
						// negative, so it is centred with side bands.
						if (pictureBox.Image.Width > pictureBox.Image.Height)
						{
							var calculatedHeight = Convert.ToInt32(pictureBox.Width * rationFactor);
							var calculatedYPos = (pictureBox.Height - calculatedHeight) / 2;
							pictureRectangle = new Rectangle(0, calculatedYPos, pictureBox.Width, Convert.ToInt32(pictureBox.Width * rationFactor));
						}
						else
						{
							var croppedsize = new Size(Convert.ToInt32(pictureBox.Height / rationFactor), pictureBox.Height);
							var adjustedXPos = (croppedsize.Width - pictureBox.Width) / 2;

							pictureRectangle = new Rectangle(new Point(-adjustedXPos, 0), croppedsize);
						}
					}

					args.Graphics.DrawImage(pictureBox.Image, pictureRectangle);
				}
			}
		}

		/// <summary>
		/// Recomputed on each opening so the items follow the current person and data. A read-only
		/// data service disables every action. Linking needs at least one image in the media
		/// collection. View, unlink and edit need a real, non-silhouette photo.
		/// </summary>
		private void contextMenu_Opening(object sender, CancelEventArgs args)
		{
			if (viewPresenter is null) return;

			var readonlyDataService = viewPresenter.DataService.IsReadOnly;
			var hasPhoto = viewPresenter.HasPersonPhoto;
			var hasMediaPhotos = viewPresenter.HasAnyImageMedia;

			// ContextMenu - New Photo
			newMenuItem.Enabled = !readonlyDataService;

			// ContextMenu - Link Photo
			linkMenuItem.Enabled = !readonlyDataService & hasMediaPhotos;

			// ContextMenu - View Photo
			viewMenuItem.Enabled = !readonlyDataService & hasPhoto;

			// ContextMenu - Unlink Photo
			removeMenuItem.Enabled = !readonlyDataService & hasPhoto;

			// ContextMenu - Edit Photo
			editMenuItem.Enabled = !readonlyDataService & hasPhoto;

			// ContextMenu - Separator for Photo Options
			separatorMenuItem.Visible = true;
		}

		private void newMenuItem_Click(object sender, EventArgs args)
		{
			viewPresenter?.AddPhoto();
		}

		private void linkMenuItem_Click(object sender, EventArgs args)
		{
			viewPresenter?.LinkToPhoto();
		}

		private void viewMenuItem_Click(object sender, EventArgs args)
		{
			viewPresenter?.ViewPhoto();
		}

		private void removeMenuItem_Click(object sender, EventArgs args)
		{
			viewPresenter?.UnlinkPhoto();
		}

		private void editMenuItem_Click(object sender, EventArgs args)
		{
			viewPresenter?.EditPhoto();
		}

		/// <summary>
		/// Designer-style setup. Menu text, layout and other properties come from the resource
		/// file. The Paint, DoubleClick, Opening and Click handlers are wired here, and the tool
		/// tip delays are set in milliseconds.
		/// </summary>
		private void InitializeComponent()
		{
			components = (new Container());
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(ThumbnailView));
			removeMenuItem = (new ToolStripMenuItem());
			pictureBox = (new PictureBox());
			contextMenu = (new ContextMenuStrip(components));
			newMenuItem = (new ToolStripMenuItem());
			editMenuItem = (new ToolStripMenuItem());
			linkMenuItem = (new ToolStripMenuItem());
			separatorMenuItem = (new ToolStripSeparator());
			viewMenuItem = (new ToolStripMenuItem());
			toolTip = (new ToolTip(components));
			((System.ComponentModel.ISupportInitialize)(pictureBox)).BeginInit();
			contextMenu.SuspendLayout();
			SuspendLayout();
			// 
			// removeMenuItem
			// 
			removeMenuItem.Name = ("removeMenuItem");
			resources.ApplyResources(removeMenuItem, "removeMenuItem");
			removeMenuItem.Click += removeMenuItem_Click;
			// 
			// pictureBox
			// 
			pictureBox.ContextMenuStrip = contextMenu;
			resources.ApplyResources(pictureBox, "pictureBox");
			pictureBox.Name = ("pictureBox");
			pictureBox.TabStop = false;
			pictureBox.Paint += pictureBox_Paint;
			pictureBox.DoubleClick += pictureBox_DoubleClick;
			// 
			// contextMenu
			// 
			contextMenu.Items.AddRange([
				newMenuItem,
				editMenuItem,
				linkMenuItem,
				separatorMenuItem,
				viewMenuItem,
				removeMenuItem
			]);
			contextMenu.Name = ("contextMenuMedia");
			resources.ApplyResources(contextMenu, "contextMenu");
			contextMenu.Opening += contextMenu_Opening;
			// 
			// newMenuItem
			// 
			newMenuItem.Name = ("newMenuItem");
			resources.ApplyResources(newMenuItem, "newMenuItem");
			newMenuItem.Click += newMenuItem_Click;
			// 
			// editMenuItem
			// 
			editMenuItem.Name = ("editMenuItem");
			resources.ApplyResources(editMenuItem, "editMenuItem");
			editMenuItem.Click += editMenuItem_Click;
			// 
			// linkMenuItem
			// 
			linkMenuItem.Name = ("linkMenuItem");
			resources.ApplyResources(linkMenuItem, "linkMenuItem");
			linkMenuItem.Click += linkMenuItem_Click;
			// 
			// separatorMenuItem
			// 
			separatorMenuItem.Name = ("separatorMenuItem");
			resources.ApplyResources(separatorMenuItem, "separatorMenuItem");
			// 
			// viewMenuItem
			// 
			viewMenuItem.Name = ("viewMenuItem");
			resources.ApplyResources(viewMenuItem, "viewMenuItem");
			viewMenuItem.Click += viewMenuItem_Click;
			// 
			// toolTip
			// 
			toolTip.AutoPopDelay = 5000;
			toolTip.InitialDelay = 500;
			toolTip.ReshowDelay = 0;
			toolTip.ShowAlways = true;
			// 
			// ThumbnailView
			// 
			resources.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Font;
			Controls.Add(pictureBox);
			Name = ("ThumbnailView");
			((System.ComponentModel.ISupportInitialize)(pictureBox)).EndInit();
			contextMenu.ResumeLayout(false);
			ResumeLayout(false);
		}
	}
}
