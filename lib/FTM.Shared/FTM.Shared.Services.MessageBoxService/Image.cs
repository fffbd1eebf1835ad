/*
 * Lists the images a message box can carry; members take default numbers from 0 upward in
 * declaration order, so inserting one shifts every later value.
 */
namespace FTM.Shared.Services.MessageBoxService
{
	/// <summary>
	/// The icon of a message box.
	/// </summary>
	public enum Image
	{
		None,
		TheAppImage,
		Information,
		Hand,
		Question,
		Exclamation,
		Asterisk,
		Error,
		Warning,
		Confirmation,
		ConfirmationGradient,
		TreeVaultGradient,
		TreeVaultGradient2x,
		Sync,
		Alert,
		Fenbera,
		PrivacyIcon,
		TreeVaultCloud,
		WarningSign,
		QuestionMark,
		MessageBoxError,
		MessageBoxWarningNew,
		MessageBoxQuestionNew
	}
}
