/*
 * Each test opens a PeopleHost whose setup writes a file named john-smith.jpg into the tree's
 * media directory before the tree opens. The tests then read the Photo view's picture box. They
 * check four things: a readable photo is shown, a person without one gets the silhouette, the
 * context menu runs the add-picture command, and a landscape photo keeps its proportions when
 * cropped. An unreadable file falls back to the silhouette.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FTM.Shared;
using Xunit;

namespace FTM.UI.Common.Tests
{
	public class ThumbnailTests
	{
		[Fact]
		public void ShowsThePreferredPhotoOrTheSilhouetteAndItsMenuRunsThePictureCommands()
		{
			using (PeopleHost people = new PeopleHost(tree =>
			{
				Directory.CreateDirectory(tree.MediaDirectory);
				// Only the size is checked, so the bitmap's blank pixels don't matter.
				using (Bitmap portrait = new Bitmap(30, 40))
					portrait.Save(Path.Combine(tree.MediaDirectory, "john-smith.jpg"));
			}))
			{
				ThumbnailView view = people.Host.People.Photo;
				PictureBox picture = people.Find<PictureBox>(view, "pictureBox");
				// The image's size matching the file's 30×40 shows that the file was loaded rather
				// than a resource.
				Assert.Equal(new Size(30, 40), picture.Image.Size);

				people.Select(2);
				// Person 2 has no photo. Matching both size and the top-left pixel ties the image
				// to the pink silhouette resource.
				Assert.Equal(GlobalResources.female_pink.Size, picture.Image.Size);
				Assert.Equal(GlobalResources.female_pink.GetPixel(0, 0), ((Bitmap)picture.Image).GetPixel(0, 0));

				ToolStripItem add = picture.ContextMenuStrip.Items["newMenuItem"];
				add.PerformClick();
				// The host reports commands in its status text, so the menu item is checked by the
				// command name and person it names.
				Assert.Equal("Command AddNewPicture for Mary Walsh", people.Host.StatusText);
			}
		}

		/// <summary>A landscape photo, cropped, fills the box's height and keeps its shape: each third of it is drawn half the height wide.</summary>
		[Fact]
		public void ACroppedLandscapePhotoKeepsItsShape()
		{
			using (PeopleHost people = new PeopleHost(tree =>
			{
				Directory.CreateDirectory(tree.MediaDirectory);
				using (Bitmap landscape = new Bitmap(60, 40))
				{
					using (Graphics g = Graphics.FromImage(landscape))
					{
						g.Clear(Color.Red);
						// The 60×40 picture is red, with a lime middle third from x 20 to 39.
						g.FillRectangle(Brushes.Lime, 20, 0, 20, 40);
					}
					landscape.Save(Path.Combine(tree.MediaDirectory, "john-smith.jpg"));
				}
			}))
			{
				PictureBox picture = people.Find<PictureBox>(people.Host.People.Photo, "pictureBox");
				// While docked, the box is sized by its parent, so docking is turned off for the
				// fixed 100×120 size to hold.
				picture.Dock = DockStyle.None;
				picture.Size = new Size(100, 120);
				using (Bitmap drawn = new Bitmap(100, 120))
				{
					picture.DrawToBitmap(drawn, new Rectangle(0, 0, 100, 120));
					// Row 60 is halfway down. Scaling 40 px of height to 120 is ×3, so the 20 px
					// lime third should be 60 px wide; the range allows for colours blending at
					// its edges.
					int middle = Enumerable.Range(0, 100).Count(x => drawn.GetPixel(x, 60).ToArgb() == Color.Lime.ToArgb());
					Assert.InRange(middle, 58, 62);
				}
			}
		}

		/// <summary>A photo file that can't be read as an image: the tree opens with the silhouette in its place.</summary>
		[Fact]
		public void AnUnreadablePhotoShowsTheSilhouette()
		{
			using (PeopleHost people = new PeopleHost(tree =>
			{
				Directory.CreateDirectory(tree.MediaDirectory);
				// Plain text under an image name makes the load fail.
				File.WriteAllText(Path.Combine(tree.MediaDirectory, "john-smith.jpg"), "not an image");
			}))
			{
				PictureBox picture = people.Find<PictureBox>(people.Host.People.Photo, "pictureBox");
				Assert.Equal(GlobalResources.male_blue.Size, picture.Image.Size);
				Assert.Equal(GlobalResources.male_blue.GetPixel(0, 0), ((Bitmap)picture.Image).GetPixel(0, 0));
			}
		}
	}
}
