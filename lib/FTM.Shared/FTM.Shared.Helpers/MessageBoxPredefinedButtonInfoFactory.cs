using System;
using System.Windows.Forms;
using FTM.Shared.Services;
using FTM.Shared.Services.MessageBoxService;

namespace FTM.Shared.Helpers
{
	/// <summary>
	/// The usual message box buttons. The closing ones run messageBoxButtonService, when given,
	/// before the box closes with their index; the others leave the box open.
	/// </summary>
	public static class MessageBoxPredefinedButtonInfoFactory
	{
		public static ButtonInfo CreateOk(Action<IMessageBox, int> messageBoxButtonService = null,
			ButtonInfo.HorizontalAlignment horizontalAlignment = ButtonInfo.HorizontalAlignment.Left)
		{
			return CreateClosingButton(ButtonTexts.Ok, messageBoxButtonService, horizontalAlignment);
		}

		public static ButtonInfo CreateCancel(Action<IMessageBox, int> messageBoxButtonService = null,
			ButtonInfo.HorizontalAlignment horizontalAlignment = ButtonInfo.HorizontalAlignment.Left)
		{
			return CreateClosingButton(ButtonTexts.Cancel, messageBoxButtonService, horizontalAlignment);
		}

		public static ButtonInfo CreateClose(Action<IMessageBox, int> messageBoxButtonService = null,
			ButtonInfo.HorizontalAlignment horizontalAlignment = ButtonInfo.HorizontalAlignment.Left)
		{
			return CreateClosingButton(ButtonTexts.Close, messageBoxButtonService, horizontalAlignment);
		}

		public static ButtonInfo CreateContinue(Action<IMessageBox, int> messageBoxButtonService = null,
			ButtonInfo.HorizontalAlignment horizontalAlignment = ButtonInfo.HorizontalAlignment.Left)
		{
			return CreateClosingButton(ButtonTexts.Continue, messageBoxButtonService, horizontalAlignment);
		}

		public static ButtonInfo CreateDelete(Action<IMessageBox, int> messageBoxButtonService = null,
			ButtonInfo.HorizontalAlignment horizontalAlignment = ButtonInfo.HorizontalAlignment.Left)
		{
			return CreateClosingButton(ButtonTexts.Delete, messageBoxButtonService, horizontalAlignment);
		}

		public static ButtonInfo CreateTryAgain(Action<IMessageBox, int> messageBoxButtonService = null,
			ButtonInfo.HorizontalAlignment horizontalAlignment = ButtonInfo.HorizontalAlignment.Left)
		{
			return CreateClosingButton(ButtonTexts.TryAgain, messageBoxButtonService, horizontalAlignment);
		}

		private static ButtonInfo CreateClosingButton(string text, Action<IMessageBox, int> messageBoxButtonService,
			ButtonInfo.HorizontalAlignment horizontalAlignment)
		{
			return new ButtonInfo(text, (box, index) =>
			{
				messageBoxButtonService?.Invoke(box, index);
				box.Close(index);
			}, horizontalAlignment);
		}

		/// <summary>
		/// Opens the help topic; the box stays open.
		/// </summary>
		public static ButtonInfo CreateHelp(string helpTopic,
			ButtonInfo.HorizontalAlignment horizontalAlignment = ButtonInfo.HorizontalAlignment.Left)
		{
			return new ButtonInfo(ButtonTexts.Help,
				(box, index) => HelpUtility.ShowHelp(Utils.GetHelpFilePath(), HelpNavigator.Topic, helpTopic),
				horizontalAlignment);
		}

		/// <summary>
		/// Opens the address in the browser; the box stays open.
		/// </summary>
		public static ButtonInfo CreateOpenUriButton(string text, Uri uri,
			ButtonInfo.HorizontalAlignment horizontalAlignment = ButtonInfo.HorizontalAlignment.Left)
		{
			return CreateOpenUrlButton(text, uri?.AbsoluteUri, horizontalAlignment);
		}

		/// <summary>
		/// Opens the address in the browser; the box stays open.
		/// </summary>
		public static ButtonInfo CreateOpenUrlButton(string text, string url,
			ButtonInfo.HorizontalAlignment horizontalAlignment = ButtonInfo.HorizontalAlignment.Left)
		{
			return new ButtonInfo(text, (box, index) => Utils.OpenUrlInBrowser(url), horizontalAlignment);
		}

		/// <summary>
		/// Opens the address in the browser, then closes the box.
		/// </summary>
		public static ButtonInfo CreateOpenUrlClosingButton(string text, string url,
			ButtonInfo.HorizontalAlignment horizontalAlignment = ButtonInfo.HorizontalAlignment.Left)
		{
			return new ButtonInfo(text, (box, index) =>
			{
				Utils.OpenUrlInBrowser(url);
				box.Close(index);
			}, horizontalAlignment);
		}
	}
}
