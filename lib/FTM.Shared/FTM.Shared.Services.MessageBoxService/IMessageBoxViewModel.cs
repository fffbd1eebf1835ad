namespace FTM.Shared.Services.MessageBoxService
{
	/// <summary>
	/// Root view model of a message box.
	/// </summary>
	public interface IMessageBoxViewModel
	{
		IMessageBoxButtonsViewModel Buttons { get; }
	}

	/// <summary>
	/// Any part of the content of a message box.
	/// </summary>
	public interface IMessageBoxContentViewModel
	{
	}

	/// <summary>
	/// Content with a header above the message.
	/// </summary>
	public interface IMessageBoxHeaderedContentViewModel : IMessageBoxContentViewModel
	{
	}

	/// <summary>
	/// Content shown beside an image.
	/// </summary>
	public interface IMessageBoxImageContentViewModel : IMessageBoxContentViewModel
	{
	}
}
