using System.Windows;

namespace FTM.UI.Common
{
  /// <summary>
  /// Interaction logic for EnterMfaTokenDialog.xaml
  /// </summary>
  public partial class EnterMfaTokenDialog : Window
  {
    #region Constructor

    /// <summary>
    /// Constructor
    /// </summary>
    public EnterMfaTokenDialog()
    {
      // Loads the XAML layout, creating the token text box field.
      this.InitializeComponent();
    }

    #endregion
  }
}
