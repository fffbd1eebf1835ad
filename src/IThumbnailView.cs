using System.Drawing;
using MyFamily.Shared.Interfaces;

namespace FTM.UI.Common
{
	/// <summary>
	/// The person's photo as ThumbnailViewPresenter drives it.
	/// </summary>
	public interface IThumbnailView
	{
		void UpdatePersonMedia(IMedia media);

		void UpdatePersonPhoto(Image photo);
	}
}
