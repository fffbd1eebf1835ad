/*
 * Backs a contact-picking dialog over an ImportedContactCollection that the caller owns and reads
 * once the dialog closes. The contacts are shown through the default WPF collection view, and the
 * search box replaces that view's filter. The dialog has two modes, fixed in the constructor: in
 * multi-selection mode, Continue is enabled once any contact is selected; in single-selection
 * mode, it follows SelectedItem. The host must call OnDialogShown so that selection-count changes
 * re-query Continue, and OnDialogClosed to detach that handler. Continue and Cancel raise
 * CloseRequest with true or false.
 */
using FTM.Shared;
using FTM.Shared.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;

namespace FTM.UI.Common.TreeVaultInviteGuest.ViewModels
{
	public class ContactListDialogViewModel : ViewModelBase, IDialogViewModel
	{
		public event EventHandler<bool?> CloseRequest;
		public event EventHandler<Action> InvokeInUIThreadRequest;

		#region Private Fields

		private ICollectionView _collectionView;
		private ContactViewModel _selectedItem;

		#endregion Private Fields

		#region Public Properties

		public IntPtr OwnerHandle { get; set; }

		public IntPtr Handle { get; set; }

		/// <summary>
		/// The text is plural in multi-selection mode and singular otherwise. IsMultiSelection
		/// raises no change notification, so the text reflects the mode set in the constructor.
		/// </summary>
		public string AddEmailsBtnContent => IsMultiSelection ? GlobalStrings.SendInvitationEmail_AddEmails : GlobalStrings.SendInvitationEmail_AddEmail;

		public bool IsMultiSelection { get; private set; } = true;

		#endregion Public Properties

		#region Construction

		public ContactListDialogViewModel(ImportedContactCollection contacts, bool isSingleSelection = false)
		{
			contacts.ResetSelectionState();

			Contacts = contacts;
			// The default view is shared by every binding to the same Items collection, so any
			// sorting or filter left from an earlier use is cleared here.
			_collectionView = CollectionViewSource.GetDefaultView(Contacts.Items);
			if (_collectionView.SortDescriptions.Any())
				_collectionView.SortDescriptions.Clear();
			if (_collectionView.Filter != null)
				_collectionView.Filter = null;

			// Continue is re-queried after the mode is set, so a bound button evaluates
			// ContinueCanExecute with the final mode.
			IsMultiSelection = !isSingleSelection;
			ContinueCommand.RaiseCanExecuteChanged();
		}

		#endregion Construction

		#region Public Properties

		public ImportedContactCollection Contacts { get; }

		public ContactViewModel SelectedItem
		{
			get { return _selectedItem; }
			set
			{
				_selectedItem = value;
				// Only single-selection mode depends on SelectedItem. In multi-selection mode, the
				// selected-count event handled in ContactsSelectionChanged drives Continue
				// instead.
				if (!IsMultiSelection)
					ContinueCommand.RaiseCanExecuteChanged();
			}
		}

		/// <summary>
		/// The query is deferred, so each enumeration rescans Items and reflects the current
		/// IsSelected flags.
		/// </summary>
		public IEnumerable<string> SelectedEmails => Contacts.Items.Where(i => i.IsSelected).Select(i => i.Address);

		public string SearchQuery
		{
			get { return Get<string>(); }

			set
			{
				if (SearchQuery != value)
				{
					// A contact matches when its name or address contains the query, ignoring
					// case; for example, "smi" matches the name "John Smith". A null Name or
					// Address gives null, and null >= 0 is false, so that field never matches. A
					// blank or whitespace-only query removes the filter and shows every contact.
					if (!string.IsNullOrWhiteSpace(value))
						_collectionView.Filter = i =>
						{
							var item = (ContactViewModel)i;
							return item.Name?.IndexOf(value, StringComparison.OrdinalIgnoreCase) >= 0
								|| item.Address?.IndexOf(value, StringComparison.OrdinalIgnoreCase) >= 0;
						};
					else
						_collectionView.Filter = null;

					Set(value);
				}
			}
		}

		#endregion Public Properties

		#region Command - HelpCommand

		public ICommand HelpCommand
		{
			get { return Get<ICommand>() ?? CreateCommand(HelpExecute); }
		}

		private void HelpExecute()
		{
			try
			{
				// Any exception from opening the help topic is caught and ignored, so the dialog
				// stays usable.
				HelpUtility.ShowHelp(Utils.GetHelpFilePath(), global::System.Windows.Forms.HelpNavigator.Topic, "c_Plan/Inviting_people_to_view_your_tree.htm");
			}
			catch (Exception)
			{
			}
		}

		#endregion Command - HelpCommand

		#region Command - CancelCommand

		public ICommand CancelCommand
		{
			get { return Get<ICommand>() ?? CreateCommand(CancelExecute); }
		}

		private void CancelExecute()
		{
			CloseRequest?.Invoke(this, false);
		}

		#endregion Command - CancelCommand

		#region Command - ContinueCommand

		public RelayCommand ContinueCommand
		{
			get { return Get<RelayCommand>() ?? CreateCommand(ContinueExecute, ContinueCanExecute); }
		}

		private bool ContinueCanExecute()
		{
			// Example: with five contacts and none selected, multi-selection mode returns false
			// until one is ticked. Single-selection mode needs only a non-null SelectedItem.
			return IsMultiSelection ? Contacts.Items.Any() && SelectedEmails?.Any() == true : SelectedItem != null;
		}

		private void ContinueExecute()
		{
			CloseRequest?.Invoke(this, true);
		}
		#endregion
		#region IDialogViewModel
		void IDialogViewModel.OnDialogShown()
		{
			// This subscription is paired with the removal in OnDialogClosed. Without that
			// removal, the shared collection would keep calling into this view model after the
			// dialog closes.
			Contacts.SelectedCountChanged += ContactsSelectionChanged;
		}

		void IDialogViewModel.OnDialogClosed()
		{
			Contacts.SelectedCountChanged -= ContactsSelectionChanged;
		}

		private void ContactsSelectionChanged(object sender, int selectedItemsCount)
		{
			ContinueCommand.RaiseCanExecuteChanged();
		}

		#endregion IDialogViewModel


		private class ContactComparer : EqualityComparer<ContactViewModel>
		{
			public override bool Equals(ContactViewModel x, ContactViewModel y)
			{
				if (x.Address?.Equals(y.Address, StringComparison.InvariantCultureIgnoreCase) == true)
				{
					return x.Name?.Equals(y.Name, StringComparison.InvariantCultureIgnoreCase) == true;
				}

				return false;
			}

			public override int GetHashCode(ContactViewModel obj)
			{
				int hash = obj.Address.GetHashCode();
				return obj.Name?.GetHashCode() is int nameHash
					? hash + nameHash : default;
			}
		}
	}
}
