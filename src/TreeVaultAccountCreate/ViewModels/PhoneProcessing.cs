using static FTM.UI.Common.TreeVaultAccountCreate.AccountCreationHelper;
using System.Windows;
using System.Net.Http;
using FTM.UI.Common.TreeVaultAccountCreate.Models;
using Sync.SMK.SSO.Model;
using FTM.UI.Common.TreeVaultAccountCreate.Models.WebApiMessages.Payloads;

using FTM.UI.PlanModule.Views.SyncUI.TreeVaultAccountCreate;
using Sync.SMK.SSO.Services;
using Newtonsoft.Json;

namespace FTM.UI.Common.TreeVaultAccountCreate.ViewModels
{
    public static class PhoneProcessing
    {
    }
}
