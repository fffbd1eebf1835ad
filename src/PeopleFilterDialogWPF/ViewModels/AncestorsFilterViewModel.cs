/*
 * Holds the options of the ancestors filter dialog and turns them into a dynamic settings object.
 * The constructor sets defaults for the given person: all parents, all spouses, 999 ancestor
 * generations and 1 descendant generation. Bound controls change the properties, and GetJSON
 * copies them onto the object that GlobalStaticFiltersFunctions.PrepareJson returns. The view must
 * call SetWindow and assign CloseWindow before ApplyCommand runs.
 */
using System;
using System.Windows;
using FTM.UI.Common.PeopleFilterDialogWPF.Helpers;
using FTM.UI.Common.PeopleFilterDialogWPF.Models.Interface;
using FTM.Shared;
using FTM.Data.DB.SQLite;
using System.Windows.Forms;

namespace FTM.UI.Common.PeopleFilterDialogWPF.ViewModels
{
    public class AncestorsFilterViewModel
    {
        public bool IncludeAllParents { get; set; }
        public bool IncludePrefferedParents { get; set; }
        public bool IncludeAllSpouses { get; set; }
        public bool IncludePrefferedSpouses { get; set; }
        public bool IncludeAncestorsDescendants { get; set; }
        public int GenerationAncestors { get; set; }
        public int GenerationDescendants { get; set; }

        public Action CloseWindow { get; internal set; }

        public DelegateCommand ApplyCommand
        {
            get
            {
                return new DelegateCommand(() =>
                    {
                        // DialogResult is set before closing so that whoever shows the window can
                        // tell Apply from Cancel, which does not set it.
                        this.window.DialogResult = true;
                        CloseWindow();
                    });
            }
        }

        public DelegateCommand CancelCommand
        {
            // The CloseWindow delegate is passed in as it stands when the binding reads this
            // property, so it must already be assigned then; a later reassignment will not reach
            // this command.
            get { return new DelegateCommand(CloseWindow); }
        }

        public DelegateCommand HelpCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    HelpUtility.ShowHelp(Utils.GetHelpFilePath(), HelpNavigator.Topic, "z_CS_Help\\ancestors.htm");
                });
            }
        }
        private readonly string selectedID;

        /// <summary>
        /// Class constructor. Initialize properties
        /// </summary>
        public AncestorsFilterViewModel(int selectedId)
        {
            // Kept as text because GetJSON writes the person id as a string.
            this.selectedID = selectedId.ToString();

            this.IncludeAllParents = true;
            this.IncludeAllSpouses = true;
            this.GenerationAncestors = 999;
            this.GenerationDescendants = 1;
        }

        public dynamic GetJSON()
        {
            dynamic jsonSettings = GlobalStaticFiltersFunctions.PrepareJson();

            jsonSettings.PersonID = selectedID;
            jsonSettings.Type = FilterType.ManyPerson_Ancestor;
            jsonSettings.IncludeAllParents = this.IncludeAllParents;
            jsonSettings.IncludeAllSpouses = this.IncludeAllSpouses;
            jsonSettings.AncestorsGenerations = this.GenerationAncestors;
            // Descendant generations count only when the box is ticked. With
            // IncludeAncestorsDescendants false and GenerationDescendants 1, 0 is written.
            jsonSettings.DescendantsGenerations = this.IncludeAncestorsDescendants ? this.GenerationDescendants : 0;

            return jsonSettings;
        }

        private Window window;
        public void SetWindow(Window window)
        {
            this.window = window;
        }
    }
}
