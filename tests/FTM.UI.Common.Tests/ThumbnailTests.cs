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

		/// <summary>A photo file that can't be read as an image: the tree opens with the silhouette in its place.</summary>
		[Fact]
		public void AnUnreadablePhotoShowsTheSilhouette()
		{
			using (PeopleHost people = new PeopleHost(tree =>
			{
				Directory.CreateDirectory(tree.MediaDirectory);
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
