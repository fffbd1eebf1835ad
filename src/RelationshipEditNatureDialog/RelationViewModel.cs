/*
 * Base view model for one relation row in the dialog, exposing its ids, check state, the two
 * person names, description and status, and taking a new nature or status as an integer; concrete
 * subclasses supply every value.
 */
using System.Runtime.CompilerServices;
using FTM.Shared;
using FTM.Shared.ViewModels;

namespace FTM.UI.Common.RelationshipEditNatureDialog
{
    public abstract class RelationViewModel : ViewModelBase
    {
        internal ISelectionFeedback SelectionFeedback { get; set; }

        public abstract int Id { get; }
        public abstract bool IsChecked { get; set; }
        public abstract string Person1 { get; }
        public abstract string Person2 { get; }

        public abstract string Description { get; }
        public abstract string Status { get; }
        public abstract int RelationshipId { get; }

        public abstract void ApplyNewNature(int nature);
        public abstract void ApplyNewStatus(int status);

        /// <summary>
        /// Because the value is passed by ref, a null or whitespace name is replaced in the
        /// caller's own variable by the unknown-person text before Set runs with the property name.
        /// </summary>
        protected bool SetName(ref string val, [CallerMemberName] string propertyName = null)
        {
            if (string.IsNullOrWhiteSpace(val))
            {
                val = GlobalStrings.PersonNameUnknown;
            }
            return Set(val, propertyName);
        }

        public abstract void ResetCachedValue();
    }
}
