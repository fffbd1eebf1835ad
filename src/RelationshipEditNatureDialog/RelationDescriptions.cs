using System.Collections.Generic;
using FTM.Shared.ViewModels;
using MyFamily.Shared.Interfaces;

namespace FTM.UI.Common.RelationshipEditNatureDialog
{
    /// <summary>Told when a row of the relationships list is ticked or unticked.</summary>
    internal interface ISelectionFeedback
    {
        void OnItemSelected(RelationViewModel selectedItem);
    }

    /// <summary>
    /// A kind of relationship in the type menu: a group (couple, parent-child) with its kinds as
    /// NestedItems, or a kind whose Parent is its group.
    /// </summary>
    public class RelationTypeDescription : ViewModelBase
    {
        private readonly RelationTypeDescriptionProvider _parentProvider;

        public RelationTypeDescription(string title, RelationshipNature nature, List<RelationTypeDescription> nestedItems, RelationTypeDescriptionProvider parentProvider)
        {
            Title = title;
            RNature = nature;
            NestedItems = nestedItems;
            _parentProvider = parentProvider;
        }

        public string Title { get; }
        public RelationshipNature RNature { get; }
        public List<RelationTypeDescription> NestedItems { get; }
        public RelationTypeDescription Parent => _parentProvider?.Value;

        public bool IsChecked
        {
            get => Get<bool>();
            set => Set(value);
        }

        public override string ToString() => Title;
    }

    /// <summary>The group of the kinds made before it: set once the group exists.</summary>
    public class RelationTypeDescriptionProvider
    {
        public RelationTypeDescription Value { get; set; }
    }

    /// <summary>A state of couples in the status menu.</summary>
    public class RelationStatusDescription : ViewModelBase
    {
        public RelationStatusDescription(string title, RelationshipStatus status)
        {
            Title = title;
            Status = status;
        }

        public string Title { get; }
        public RelationshipStatus Status { get; }

        public bool IsChecked
        {
            get => Get<bool>();
            set => Set(value);
        }

        public override string ToString() => Title;
    }
}
