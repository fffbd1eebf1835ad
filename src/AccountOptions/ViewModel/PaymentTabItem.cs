/*
 * Holds bindable card display values for the payment tab and exposes a details command.
 */
using FTM.Shared;
using FTM.UI.Common.ViewModel;

namespace FTM.UI.Common.AccountOptions.ViewModel {
    public class PaymentTabItem : BaseTabItem {
        string _cardName = "MasterCard";
		int _cartNumber = 1111;
        RelayCommand _detailsCommand;

		public string CardName {
			get => _cardName;
			set {
				_cardName = value;
				RaisePropertyChanged(nameof(CardName));
			}
		}

		public int CartNumber {
			get => _cartNumber;
			set {
				_cartNumber = value;
				RaisePropertyChanged(nameof(CartNumber));
			}
		}

		/// <summary>
		/// The command is created on first access and cached, so every binding gets the same
		/// instance.
		/// </summary>
		public RelayCommand DetailsCommand => _detailsCommand ?? (_detailsCommand = new RelayCommand(DetailsExecute));

		public PaymentTabItem(IAccountOptions accountOptions) : 
			base("Payment", accountOptions) {     
        }

		void DetailsExecute() {
            
		}
	}
}
