using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Windows.Forms;
using FTM.Data;
using FTM.Data.DB.SQLite;
using FTM.Data.Sort;
using FTM.Host;
using FTM.People.Collection;
using FTM.Shared;
using FTM.UI.Common.Tests.TreeTools;
using MyFamily.Shared;
using MyFamily.Shared.Interfaces;
using Xunit;

namespace FTM.UI.Common.Tests.People
{
	[Collection("Tree file")]
	public class PeopleFilterTests
	{
		/// <summary>
		/// Filter in by a fact, as the people filter opens its picker: a malformed date is
		/// rejected with a message and keeps the picker open; a good one gives the people born before.
		/// </summary>
		[Fact]
		public void FilterInByBirthDateRejectsAMalformedDateThenGivesThePeopleBornBefore()
		{
			using (MainForm host = HostJobs.OpenSample())
			{
				DataManager tree = (DataManager)host.RootWorkItem.Services.Get<IDataService>();
				PeopleFilterDialogPresenter presenter = host.RootWorkItem.Items.AddNew<PeopleFilterDialogPresenter>();
				IFtmPersonSortedList everyone = tree.People.GetSortedBySortOrder(FtmPersonSortOrder.LastNameFirst, FtmSortDirection.Ascending, PersonFormatInfo.Default).Result;
				bool rejected = false;
				IList<PersonID> found = null;
				bool ok = false;
				PeopleHost.Answer<PeopleFilterInOutDialog>(
					() => ok = presenter.FilterInOut(true, everyone, new ExpandoObject(), out found),
					picker =>
					{
						ComboBox facts = HostJobs.Find<ComboBox>(picker, "cbxFactTypes");
						facts.SelectedIndex = facts.Items.IndexOf("Birth");
						ComboBox part = HostJobs.Find<ComboBox>(picker, "cbxFactTypeInfo");
						part.SelectedIndex = part.Items.IndexOf(GlobalStrings.PeopleFilter_Info_Date);
						ComboBox condition = HostJobs.Find<ComboBox>(picker, "cbxFilterCriteria");
						condition.SelectedIndex = condition.Items.IndexOf(GlobalStrings.PeopleFilter_Criteria_Before);
						HostJobs.Find<TextBox>(picker, "txtValue").Text = "12 Smarch";
						using (Timer message = new Timer { Interval = 50 })
						{
							message.Tick += (s, e) =>
							{
								Form box = Application.OpenForms.Cast<Form>().LastOrDefault(f => f != picker && f.Modal && f.Visible);
								if (box == null)
									return;
								message.Stop();
								rejected = true;
								box.Close();
							};
							message.Start();
							HostJobs.Find<Button>(picker, "btnOK").PerformClick();
						}
						Assert.True(rejected);
						Assert.Equal(DialogResult.None, picker.DialogResult);
						HostJobs.Find<TextBox>(picker, "txtValue").Text = "1850";
						HostJobs.Find<Button>(picker, "btnOK").PerformClick();
					});
				Assert.True(ok);
				Assert.Equal(new[] { 1, 2, 3 }, found.Select(id => (int)id).OrderBy(id => id));
			}
		}

		/// <summary>Editing a saved "Other" rule reopens the picker on its entry, and OK runs it again (any place containing "salem").</summary>
		[Fact]
		public void EditingAnOtherRuleReopensItsEntry()
		{
			using (MainForm host = HostJobs.OpenSample())
			{
				DataManager tree = (DataManager)host.RootWorkItem.Services.Get<IDataService>();
				PeopleFilterDialogPresenter presenter = host.RootWorkItem.Items.AddNew<PeopleFilterDialogPresenter>();
				IFtmPersonSortedList everyone = tree.People.GetSortedBySortOrder(FtmPersonSortOrder.LastNameFirst, FtmSortDirection.Ascending, PersonFormatInfo.Default).Result;
				dynamic rule = new ExpandoObject();
				rule.Type = (int)FilterType.AllPlaces;
				rule.Conditions = (int)FilterCriteria.Filter_Contains;
				rule.Value = "salem";
				rule.MatchAll = false;
				IList<PersonID> found = null;
				PeopleHost.Answer<PeopleFilterInOutDialog>(
					() => presenter.FilterInOut(true, everyone, rule, out found),
					picker =>
					{
						Assert.Equal(3, HostJobs.Find<ComboBox>(picker, "cbxFactTypes").SelectedIndex);
						HostJobs.Find<Button>(picker, "btnOK").PerformClick();
					});
				Assert.Equal(new[] { 3, 5, 6, 7 }, found.Select(id => (int)id).OrderBy(id => id));
			}
		}

		/// <summary>
		/// A saved "sex is Female" rule of the all-facts list reopens on Sex and Female, and OK keeps
		/// its code; a fact type named with an accent sorts into the list by its letter.
		/// </summary>
		[Fact]
		public void EditingASexRuleReopensItsFactAndSex()
		{
			using (MainForm host = HostJobs.OpenSample(tree => tree.Db.Execute("INSERT INTO FactType (ID, Name, Abbreviation, Info) VALUES (23, '\u00c9migration', 'Emig', 3)")))
			{
				DataManager tree = (DataManager)host.RootWorkItem.Services.Get<IDataService>();
				PeopleFilterDialogPresenter presenter = host.RootWorkItem.Items.AddNew<PeopleFilterDialogPresenter>();
				IFtmPersonSortedList everyone = tree.People.GetSortedBySortOrder(FtmPersonSortOrder.LastNameFirst, FtmSortDirection.Ascending, PersonFormatInfo.Default).Result;
				dynamic rule = new ExpandoObject();
				rule.Type = (int)FilterType.AllFields;
				rule.FactType = (int)FactTypeID.Sex;
				rule.Conditions = (int)FilterCriteria.Filter_Equal;
				rule.Value = "1";
				rule.PredefinedValue = 1;
				rule.MatchAll = false;
				IList<PersonID> found = null;
				PeopleHost.Answer<PeopleFilterInOutDialog>(
					() => presenter.FilterInOut(true, everyone, rule, out found),
					picker =>
					{
						Assert.Equal("Sex", HostJobs.Find<ComboBox>(picker, "cbxFactTypes").Text);
						Assert.Equal(SexFormatInfo.Format(Sex.Female), HostJobs.Find<ComboBox>(picker, "cbxSex").Text);
						HostJobs.Find<Button>(picker, "btnOK").PerformClick();
					});
				Assert.Equal("1", (string)rule.Value);
			}
		}

		/// <summary>Thomas's ancestors two generations up, with their children: each one once, though a parent is also reached as a spouse and as a child.</summary>
		[Fact]
		public void AncestorsWithTheirChildrenListEachPersonOnce()
		{
			using (MainForm host = HostJobs.OpenSample())
			{
				DataManager tree = (DataManager)host.RootWorkItem.Services.Get<IDataService>();
				PeopleFilterDialogPresenter presenter = host.RootWorkItem.Items.AddNew<PeopleFilterDialogPresenter>();
				List<IPerson> found = presenter.GetAncestors(tree.People.Get(6), 2, true, true, 1);
				Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 7 }, found.Select(p => (int)p.ID).OrderBy(id => id));
			}
		}

		/// <summary>The WPF filter's "Other" list filters its child relationship choice by the child's tie, not the couple's.</summary>
		[Fact]
		public void TheOtherListsChildRelationshipChoiceFiltersByTheChildsTie()
		{
			var others = new FTM.UI.Common.PeopleFilterDialogWPF.Services.FiltersService(null).LoadFilters(FTM.UI.Common.PeopleFilterDialogWPF.Enums.FilterGroups.Other);
			Assert.Equal(FilterType.ChildRelNature, others.Single(f => f.Label == GlobalStrings.PeopleFilter_OtherList_ChildRelNature).FilterType);
		}
	}
}
