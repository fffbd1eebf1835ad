using System.Drawing;
using System.IO;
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
				using (Bitmap portrait = new Bitmap(30, 40))
					portrait.Save(Path.Combine(tree.MediaDirectory, "john-smith.jpg"));
			}))
			{
				ThumbnailView view = people.Host.People.Photo;
				PictureBox picture = people.Find<PictureBox>(view, "pictureBox");
				Assert.Equal(new Size(30, 40), picture.Image.Size);

				people.Select(2);
				Assert.Equal(GlobalResources.female_pink.Size, picture.Image.Size);
				Assert.Equal(GlobalResources.female_pink.GetPixel(0, 0), ((Bitmap)picture.Image).GetPixel(0, 0));

				ToolStripItem add = picture.ContextMenuStrip.Items["newMenuItem"];
				add.PerformClick();
				Assert.Equal("Command AddNewPicture for Mary Walsh", people.Host.StatusText);
			}
		}
	}
}
