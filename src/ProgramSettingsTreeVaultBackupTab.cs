/*
 * Settings tab that hosts the WPF TreeVaultBackupControl inside an ElementHost. The object builder
 * injects the presenter through the [CreateNew] setter, which links it to this view and creates
 * the TreeVaultVM data context. The constructor must have built the control before that setter
 * runs. The view model calls back into ManageExecute and RegisterExecute, which run root work item
 * commands. Owner handle, cancellation and disposal are passed on to whatever TreeVaultVM the
 * control's DataContext holds.
 */
using FTM.UI.Common.ViewModel;
using Microsoft.Practices.CompositeUI.SmartParts;
using Microsoft.Practices.CompositeUI.WinForms;
using Microsoft.Practices.ObjectBuilder;
using Microsoft.Practices.SmartClient.Library;
using System;
using System.Windows;

namespace FTM.UI.Common
{
	[System.ComponentModel.ToolboxItem(false)]
	[SmartPart]
	public class ProgramSettingsTreeVaultBackupTab : System.Windows.Forms.UserControl, IProgramSettingsTreeVaultBackupTab, ISmartPartInfoProvider
	{
		private ProgramSettingsTreeVaultBackupTabPresenter _presenter;

		public ProgramSettingsTreeVaultBackupTab()
		{
			InitializeComponent();
		}

		private void InitDataContext()
		{
			// The last two constructor arguments are passed as null.
			var dataContext = new TreeVaultVM(_presenter.WorkItem, ManageExecute, 
				RegisterExecute, null, null);

			treeVaultBackupControl.DataContext = dataContext;
		}

		private void ManageExecute()
		{
			// OpenTreeDashBoard runs only when a CloudSync command is registered; CloseParentView
			// is invoked in either case and is skipped if unset.
			if (_presenter.WorkItem.RootWorkItem.Commands
				.Contains("CloudSync"))
			{
				_presenter.WorkItem.RootWorkItem.Commands["OpenTreeDashBoard"].Execute();
			}

			CloseParentView?.Invoke();
			
		}

		private void RegisterExecute()
		{
			_presenter.WorkItem.RootWorkItem.Commands["ManageTreeVault"].Execute();
		}

		#region Properties
		public Action CloseParentView { get; set; }

		/// <summary>
		/// Does nothing until the presenter setter has assigned a TreeVaultVM data context.
		/// </summary>
		public void TrySetOwnerHandle(IntPtr handle)
		{
			var treeVaultVm = treeVaultBackupControl?.DataContext as TreeVaultVM;
			if (treeVaultVm == null)
			{
				return;
			}

			treeVaultVm.OwnerHandle = handle;
		}

		[CreateNew]
		public ProgramSettingsTreeVaultBackupTabPresenter Presenter
		{
			set
			{
				_presenter = value;
				_presenter.View = this;
				InitDataContext();
			}
		}
		#endregion

		#region ISmartPartInfoProvider Members

		public ISmartPartInfo GetSmartPartInfo(Type smartPartInfoType)
		{
			TabSmartPartInfo tspi = new TabSmartPartInfo(FTM.Shared.GlobalStrings.TreeVaultCloud, FTM.Shared.GlobalStrings.TreeVaultCloud);
			// Both the title and the description are the TreeVaultCloud string, and the tab is not
			// activated when it is shown.
			tspi.ActivateTab = false;

			return tspi;
		}

		#endregion

		public void CancelOperations()
		{
			var treeVaultVm = treeVaultBackupControl?.DataContext as TreeVaultVM;
			treeVaultVm?.CancelOperations();
		}

		public void TabActivated()
		{

		}
		/// <summary>
		/// This hides Component.Dispose, so it runs only when called through this class's type. It
		/// disposes the view model, and then base.Dispose() reaches Dispose(true).
		/// </summary>
		public new void Dispose()
		{
			var vaultVM = treeVaultBackupControl?.DataContext as TreeVaultVM;
			vaultVM?.Dispose();
			base.Dispose();
		}

		/// <summary>
		/// The components null check covers the field that InitializeComponent leaves unassigned.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (_presenter != null) _presenter.Dispose();
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources =
				new System.ComponentModel.ComponentResourceManager(typeof(ProgramSettingsTreeVaultBackupTab));
			this.elementHost = new System.Windows.Forms.Integration.ElementHost();
			this.BackColor = System.Drawing.Color.White;
			this.SuspendLayout();
			this.treeVaultBackupControl = new TreeVaultBackupControl();
			// 
			// elementHost
			// 

			resources.ApplyResources(this.elementHost, "elementHost");
			this.elementHost.Dock = System.Windows.Forms.DockStyle.Fill;
			this.elementHost.Name = "elementHost";
			this.elementHost.Child = this.treeVaultBackupControl;
			this.Controls.Add(this.elementHost);
			// 
			// ProgramSettingsTreeVaultBackupTab
			// 

			this.Name = "ProgramSettingsTreeVaultBackupTab";
			this.ResumeLayout(false);

		}

		#endregion

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Integration.ElementHost elementHost;
		/// <summary>
		/// Created in InitializeComponent; its DataContext is where the other members look up the
		/// TreeVaultVM.
		/// </summary>
		private TreeVaultBackupControl treeVaultBackupControl;
	}
}
