/*
 * Wraps one media item for a list of problem media, exposing its caption, a thumbnail and a
 * command that opens the item's details. The thumbnail is converted from a GDI bitmap on first
 * read and then cached. The goto command puts the item into the active work item's state as the
 * selected media and then runs that work item's media details command.
 */
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.Commands;
using Microsoft.Practices.ObjectBuilder;
using Microsoft.Practices.SmartClient.Library;
using MyFamily.Shared.Interfaces;
using FTM.Shared;
using FTM.Shared.ViewModels;
using System.Windows.Media;
using System.Windows.Input;
using System.Drawing;
using FTM.Shared.Controls.ImageProcessing;
using ImageUtils = FTM.Shared.Controls.ImageProcessing.ImageUtils;

namespace FTM.UI.Common.TVProblematicMedia.ViewModels
{
    public class TVProblematicItemViewModel : ViewModelBase
    {
        private IMedia _model = null;
        private WorkItem _workItem = null;

        public string Name
        {
            get
            {
                return _model.Caption;
            }
        }

        private ImageSource _imageSource;
        public ImageSource Thumbnail
        {
            get
            {
                if (_imageSource == null)
                {
                    // The cast gives null when the model is null or its thumbnail is not a Bitmap;
                    // if conversion yields null, the field stays null and conversion is tried
                    // again on the next read.
                    _imageSource = GetImageFromBitmap(_model?.Thumbnail as Bitmap);
                }
                return _imageSource;
            }
        }

        private ImageSource GetImageFromBitmap(Bitmap thumbnail)
        {
            return ImageUtils.GdiBitmapToImageSource(thumbnail);
        }

        public IMedia GetMedia()
        {
            return _model;
        }

        public ICommand GotoCommand
        {
            get
            {
                // A new command object is built on every read of this property.
                return new RelayCommand(OnGoto);
            }
        }

        public TVProblematicItemViewModel(IMedia model, WorkItem workItem)
        {
            _model = model;
            _workItem = workItem;
        }

        private void OnGoto()
        {
            // The details view opens in whichever work item is currently active, not in the work
            // item passed to the constructor.
            WorkItem workItem = (_workItem.Services.Get<IWorkItemActivationService>() as WorkItemActivationService).ActiveWorkItem;

            using (new VolatileState(workItem.State))
            {
                workItem.State["SelectedMedia"] = MediaEventArgs.MediaToList(_model);

                // The current status is saved here, forced to Enabled for this one call, and
                // restored afterwards.
                CommandStatus localStatus = workItem.Commands["MediaViewDetails"].Status;

                workItem.Commands["MediaViewDetails"].Status = CommandStatus.Enabled;

                workItem.Commands["MediaViewDetails"].Execute();

                workItem.Commands["MediaViewDetails"].Status = localStatus;
            }
        }
    }
}
