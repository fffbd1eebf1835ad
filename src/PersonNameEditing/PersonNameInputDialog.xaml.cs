using System.Windows;

namespace FTM.UI.PersonNameEditing
{
    /// <summary>The name dialog (its model: PersonNameInputViewModel, the DataContext).</summary>
    public partial class PersonNameInputDialog : Window
    {
        public PersonNameInputDialog()
        {
            InitializeComponent();
        }
    }
}
