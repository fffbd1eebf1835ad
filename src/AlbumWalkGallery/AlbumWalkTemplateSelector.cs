/*
 * Picks the album or story data template by the item's view-model type, and returns null for any
 * other item.
 */
using System.Windows;
using System.Windows.Controls;

namespace FTM.UI.Common.AlbumWalkGallery
{
    public class AlbumWalkTemplateSelector : DataTemplateSelector
    {
        public DataTemplate AlbumDataTemplate { get; set; }
        public DataTemplate StoryDataTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is AWGalleryAlbumItemVM)
            {
                return AlbumDataTemplate;
            }

            if (item is AWGalleryStoryItemVM)
            {
                return StoryDataTemplate;
            }

            return null;
        }
    }
}
