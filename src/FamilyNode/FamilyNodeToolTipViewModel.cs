/*
 * Tooltip view model that wraps an IColorGroupInfo, passing its Color and PersonID through and
 * exposing its person groups as a bindable collection. Whenever wrapped info is supplied, in the
 * constructor or through the ColorGroupInfo setter, PopulatePersonGroups fills in each group's
 * PersonName from the supplied name function and publishes a new collection. SelectPersonCommand
 * forwards its parameter to the shared FenberaLinkClicked command.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using FTM.Shared;
using FTM.Shared.ViewModels;
using MyFamily.Shared.Interfaces;

namespace FTM.UI.Common.FamilyNode
{
    using System.Drawing;

    public class FamilyNodeToolTipViewModel : ViewModelBase, IColorGroupInfo
    {
        #region Members

        private IColorGroupInfo _colorGroupInfo;
        private ObservableCollection<IPersonGroupInfo> _personGroups;
        private Func<long, string> _personNameFunc;
        private RelayCommand<object> _selectPersonCommand;

        #endregion

        #region Constructor

        public FamilyNodeToolTipViewModel(IColorGroupInfo colorGroupInfo, Func<long, string> personNameFunc)
        {
            _colorGroupInfo = colorGroupInfo;
            _personNameFunc = personNameFunc;
            PopulatePersonGroups();
        }

        #endregion

        #region Properties

        public ObservableCollection<IPersonGroupInfo> PersonGroups
        {
            set
            {
                _personGroups = value;
                RaisePropertyChanged("PersonGroups");
            }
            get { return _personGroups; }
        }

        public IColorGroupInfo ColorGroupInfo
        {
            set
            {
                // Assigning the same reference again skips the rebuild, so names are not looked up
                // again for unchanged data.
                if (value == _colorGroupInfo)
                {
                    return;
                }
                _colorGroupInfo = value;
                PopulatePersonGroups();
            }
        }

        public Color Color => _colorGroupInfo.Color;

        /// <summary>
        /// The explicit interface member returns the wrapped list itself, while the public
        /// PersonGroups returns the separate observable collection built from it.
        /// </summary>
        List<IPersonGroupInfo> IColorGroupInfo.PersonGroups => _colorGroupInfo.PersonGroups;

        public long PersonID => _colorGroupInfo.PersonID;

        #endregion

        #region Commands

        public RelayCommand<object> SelectPersonCommand => _selectPersonCommand ?? (_selectPersonCommand = new RelayCommand<object>(SelectPersonExecute));

        #endregion

        #region Command implementations

        private void SelectPersonExecute(object p)
        {
            // Does nothing when FenberaLinkClicked is null; otherwise the clicked item is passed
            // on as the command parameter.
            EventCommands.FenberaLinkClicked?.Execute(p, null);  
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Builds a fresh collection and assigns it through the property, so the view gets one
        /// change notification rather than one per item. A null wrapped info gives an empty
        /// collection.
        /// </summary>
        private void PopulatePersonGroups()
        {
            ObservableCollection<IPersonGroupInfo> personGroups = new ObservableCollection<IPersonGroupInfo>();

            if (_colorGroupInfo != null)
            {
                foreach (IPersonGroupInfo personGroupInfo in _colorGroupInfo.PersonGroups)
                {
                    // The name is written into the group object itself, so the wrapped info's own
                    // list carries the same names.
                    personGroupInfo.PersonName = _personNameFunc(personGroupInfo.RootPersonID);
                    personGroups.Add(personGroupInfo);
                }
            }
            PersonGroups = personGroups;
        }

        #endregion
    }
}
