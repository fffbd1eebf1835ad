/*
 * Tracks a storage plan choice against the plan already owned and allows continuing only when a
 * different plan is picked. Also holds display strings for plan limits and monthly prices.
 */
using FTM.Shared.ViewModels;

namespace FTM.UI.Common.TreeVaultAccountCreate.ViewModels
{
    public class TreeVaultStoragePlanVM : ViewModelBase, ICanContinue
    {
        private bool _canContinue;
        public bool CanContinue
        {
            get
            {
                return _canContinue;
            }
            set
            {
                _canContinue = value;
                RaisePropertyChanged(nameof(CanContinue));
            }
        }
        /// <summary>
        /// The BigFamily initializer is always replaced by the constructor's ownedPlan.
        /// </summary>
        private StoragePlan _storagePlan = StoragePlan.BigFamily;
        public StoragePlan StoragePlan
        {
            get
            {
                return _storagePlan;
            }
            set
            {
                _storagePlan = value;
                RaisePropertyChanged(nameof(StoragePlan));
                UpdateCanContinue();
            }
        }
        private StoragePlan _storagePlanInitial;
        public StoragePlan StoragePlanInitial
        {
            get
            {
                return _storagePlanInitial;
            }
            set
            {
                _storagePlanInitial = value;
                RaisePropertyChanged(nameof(StoragePlanInitial));
            }
        }
        public TreeVaultStoragePlanVM(StoragePlan ownedPlan = StoragePlan.SmartFamily)
        {
            // Assignment runs right to left, so StoragePlanInitial is set first. The StoragePlan
            // setter then compares equal values, and CanContinue starts false.
            StoragePlan = StoragePlanInitial = ownedPlan;
        }
        public void UpdateCanContinue()
        {
            // Recomputed only when StoragePlan is set; changing StoragePlanInitial alone leaves
            // CanContinue as it was.
            CanContinue = StoragePlan != StoragePlanInitial;
        }
        public static string SmartFamilyLimit = "5";
        public const string BigFamilyLimit = "50";
        public const string MegaFamilyLimit = "500";
        public const string SmartPerMonth = "$4.99";
        public const string BigPerMonth = "$24.99";
        public const string MegaPerMonth = "$49.99";
    }
}
