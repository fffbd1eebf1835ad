using System;
using System.Windows.Forms;

namespace FTM.Shared
{
	public enum FtmStatusType
	{
		Info,
		Message,
		Notification,
		Open,
		Warning,
		Error,
		Critical,
		Letter,
		FtmTrial,
		NoConnection,
		NotLatestVersion,
		PhotoCollectionLimitReached
	}

	public enum StatusMessageLayout
	{
		Common,
		Links
	}

	/// <summary>
	/// A message for the status banner.
	/// </summary>
	public class FtmStatusMessage
	{
		public FtmStatusMessage()
		{
		}

		public FtmStatusMessage(string message, FtmStatusType statusType)
		{
			Message = message;
			StatusType = statusType;
		}

		public string Message { get; set; }

		public FtmStatusType StatusType { get; set; }

		/// <summary>
		/// Whether the banner offers "stop showing" for this message.
		/// </summary>
		public bool CanBeStoppedShowing { get; set; }

		/// <summary>
		/// The control the message is about; a click on the banner focuses it. May be null.
		/// </summary>
		public Control Control { get; set; }
	}

	/// <summary>
	/// A message whose banner shows an Open button that runs ButtonAction.
	/// </summary>
	public class FtmOpenTreeStatusMessage : FtmStatusMessage
	{
		public FtmOpenTreeStatusMessage()
		{
		}

		public FtmOpenTreeStatusMessage(string message, FtmStatusType statusType, Action buttonAction)
			: base(message, statusType)
		{
			ButtonAction = buttonAction;
		}

		public Action ButtonAction { get; set; }
	}

	/// <summary>
	/// A message that picks the banner layout.
	/// </summary>
	public interface IFtmTreeStatusMessage
	{
		StatusMessageLayout Layout { get; }
	}

	/// <summary>
	/// A message with a link: the characters from LinkStart, LinkLength long, run LinkAction.
	/// </summary>
	public interface IFtmTreeStatusLinkMessage
	{
		int LinkStart { get; }

		int LinkLength { get; }

		Action LinkAction { get; }
	}

	/// <summary>
	/// Tree changes not yet uploaded: the banner's button logs in; "stop showing" calls DoNotShow.
	/// </summary>
	public interface IFtmTreeVaultChangesNotUploadedMessage
	{
		void LoginAction();

		void DoNotShow();
	}

	/// <summary>
	/// A message with an upgrade link that runs LinkAction.
	/// </summary>
	public interface IFtmUpgradeTreeVaultMediaPlanStatusMessage
	{
		Action LinkAction { get; }
	}
}
