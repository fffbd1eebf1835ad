namespace FTM.UI.Common
{
	partial class EventGrid
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if(disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EventGrid));
			this.listEventGrid = new FTM.Shared.Controls.ThemedListView();
			this.columnHeaderEvent = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderDate = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderPlace = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderSource = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderMedia = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderNotes = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderPreferred = new System.Windows.Forms.ColumnHeader();
			this.imgEventList = new System.Windows.Forms.ImageList(this.components);
			this.SuspendLayout();
			// 
			// listEventGrid
			// 
			this.listEventGrid.BackColor = System.Drawing.SystemColors.Window;
			this.listEventGrid.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.listEventGrid.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
				this.columnHeaderEvent,
				this.columnHeaderDate,
				this.columnHeaderPlace,
				this.columnHeaderSource,
				this.columnHeaderMedia,
				this.columnHeaderNotes,
				this.columnHeaderPreferred});
			resources.ApplyResources(this.listEventGrid, "listEventGrid");
			this.listEventGrid.FullRowSelect = true;
			this.listEventGrid.HideSelection = false;
			this.listEventGrid.MultiSelect = false;
			this.listEventGrid.Name = "listEventGrid";
			this.listEventGrid.OwnerDraw = true;
			this.listEventGrid.SmallImageList = this.imgEventList;
			this.listEventGrid.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.listEventGrid.UseCompatibleStateImageBehavior = false;
			this.listEventGrid.UseThemedColor = true;
			this.listEventGrid.View = System.Windows.Forms.View.Details;
			this.listEventGrid.DrawListSubItem += new System.EventHandler<FTM.Shared.Controls.DrawThemedListViewSubItemEventArgs>(this.listEventGrid_DrawListSubItem);
			this.listEventGrid.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.listEventGrid_ColumnClick);
			this.listEventGrid.ColumnWidthChanged += new System.Windows.Forms.ColumnWidthChangedEventHandler(this.listEventGrid_ColumnWidthChanged);
			this.listEventGrid.ColumnWidthChanging += new System.Windows.Forms.ColumnWidthChangingEventHandler(this.listEventGrid_ColumnWidthChanging);
			this.listEventGrid.SelectedIndexChanged += new System.EventHandler(this.listEventGrid_SelectedIndexChanged);
			this.listEventGrid.KeyUp += new System.Windows.Forms.KeyEventHandler(this.listEventGrid_KeyUp);
			this.listEventGrid.MouseClick += new System.Windows.Forms.MouseEventHandler(this.listEventGrid_MouseClick);
			this.listEventGrid.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.listEventGrid_MouseDoubleClick);
			this.listEventGrid.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.listEventGrid_PreviewKeyDown);
			this.listEventGrid.MouseMove += new System.Windows.Forms.MouseEventHandler(this.listEventGrid_MouseMove);
			// 
			// columnHeaderEvent
			// 
			resources.ApplyResources(this.columnHeaderEvent, "columnHeaderEvent");
			// 
			// columnHeaderDate
			// 
			resources.ApplyResources(this.columnHeaderDate, "columnHeaderDate");
			// 
			// columnHeaderPlace
			// 
			resources.ApplyResources(this.columnHeaderPlace, "columnHeaderPlace");
			// 
			// columnHeaderSource
			// 
			resources.ApplyResources(this.columnHeaderSource, "columnHeaderSource");
			// 
			// columnHeaderMedia
			// 
			resources.ApplyResources(this.columnHeaderMedia, "columnHeaderMedia");
			// 
			// columnHeaderNotes
			// 
			resources.ApplyResources(this.columnHeaderNotes, "columnHeaderNotes");
			// 
			// columnHeaderPreferred
			// 
			resources.ApplyResources(this.columnHeaderPreferred, "columnHeaderPreferred");
			// 
			// imgEventList
			// 
			this.imgEventList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgEventList.ImageStream")));
			this.imgEventList.TransparentColor = System.Drawing.Color.Transparent;
			this.imgEventList.Images.SetKeyName(0, "lock_mini.png");
			this.imgEventList.Images.SetKeyName(1, "source_mini.png");
			this.imgEventList.Images.SetKeyName(2, "media_mini.png");
			this.imgEventList.Images.SetKeyName(3, "note_mini.png");
			// 
			// EventGrid
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.listEventGrid);
			this.Name = "EventGrid";
			this.Load += new System.EventHandler(this.EventGrid_Load);
			this.ResumeLayout(false);
		}

		public FTM.Shared.Controls.ThemedListView listEventGrid;
		public System.Windows.Forms.ColumnHeader columnHeaderEvent;
		public System.Windows.Forms.ColumnHeader columnHeaderDate;
		public System.Windows.Forms.ColumnHeader columnHeaderPlace;
		public System.Windows.Forms.ColumnHeader columnHeaderSource;
		private System.Windows.Forms.ColumnHeader columnHeaderMedia;
		private System.Windows.Forms.ColumnHeader columnHeaderNotes;
		public System.Windows.Forms.ColumnHeader columnHeaderPreferred;
		private System.Windows.Forms.ImageList imgEventList;
	}
}
