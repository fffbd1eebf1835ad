/*
 * Builds filter definitions from include and exclude actions, hands them to a database filter
 * service, runs the root filter and publishes the resulting person IDs and filter list through
 * events. Dynamic JSON objects carry each definition, either from PrepareJson with PersonID and
 * Type set or from a dialog's model. A person service loads and sorts people and answers name
 * searches. Loading-state text from both services and from this class is forwarded through
 * DescriprionLoading. InitFilterAndLoadData sets up the root filter that later actions execute
 * against, and Apply and Cancel(true) finish through a dynamic-filter command object.
 */
using FTM.UI.Common.PeopleFilterDialogWPF.Enums;
using FTM.UI.Common.PeopleFilterDialogWPF.FiltersEventArgs;
using FTM.UI.Common.PeopleFilterDialogWPF.Helpers;
using FTM.UI.Common.PeopleFilterDialogWPF.Models.Interface;
using FTM.UI.Common.PeopleFilterDialogWPF.Services;
using FTM.UI.Common.PeopleFilterDialogWPF.Services.Interface;
using FTM.UI.Common.PeopleFilterDialogWPF.ViewModels;
using FTM.UI.Common.PeopleFilterDialogWPF.Views;
using MyFamily.Shared.Interfaces;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace FTM.UI.Common.PeopleFilterDialogWPF.Models
{
  /// <summary>
  /// Listeners get lists of person IDs as ints, not person objects, and call GetNewPersonModel to
  /// build a model for one ID.
  /// </summary>
  public class PeopleFilterModel : IPeopleFilterModel
  {
    #region  ===================================  PUBLIC  ===================================
    #region events
    public event EventHandler<PersonsListArgs> ResetPersonsList;
    public event EventHandler<PersonsListArgs> ResetFilteredPersonList;
    public event EventHandler<FilterListArgs> ResetFiltersList;
    public event EventHandler<ListLoadingStateArgs> DescriprionLoading;
    #endregion events
    #region constructor
    public PeopleFilterModel(IDataService dataService)
    {
      this._filterService = new FiltersInDBService(dataService);
      // Both services' loading events funnel into the same handler, so one DescriprionLoading
      // subscriber sees progress from either service.
      this._filterService.DescriptionLoading += (s, e) => OnLoadingState(e);
      this._generatorsFilter = new FiltersService(dataService);
      this._personService = new PersonService(dataService);
      // When the person service reports it is initialized, the handler publishes every person,
      // sorted, through ResetPersonsList.
      this._personService.ServiceInitilized += OnPersonServiceInitilized;
      this._personService.DescriptionLoading += (s, e) => OnLoadingState(e);
      this.createFilterUndoCommand = new Data.Commands.DynamicFilters.CreateDynamicFiltersCommand();
    }
    #endregion constructor
    #region public methods
    public IPersonModel GetNewPersonModel(int personID)
    {
      return new PersonModel(this._personService.GetPersonById(personID));
    }
    #endregion public methods
    #region public properties
    public UIElement View { get; set; }
    /// <summary>
    /// Apply reads this name and passes it to the dynamic-filter command.
    /// </summary>
    public string RootFilterName
    {
      get { return this._filterService.GetNameRootFilter(); }
      set { this._filterService.SetNameRootFilter(value); }
    }
    #endregion public properties
    #endregion ================================  PUBLIC  ===================================

    #region  ==================================  PRIVATE ====================================
    #region private fields
    private FiltersInDBService _filterService;
    private IFiltersService _generatorsFilter;
    private IPersonService _personService;
    private Data.Commands.DynamicFilters.CreateDynamicFiltersCommand createFilterUndoCommand;
    #endregion private fields

    #region methods implementation
    public void InitFilterAndLoadData(string filterName)
    {
      // Starts a person load only when none has finished or is running, so repeated calls don't
      // load twice. The root filter is initialized on every call.
      if (!_personService.IsInitilized && !_personService.IsInitializing)
        this._personService.LoadAllPersons();
      this._filterService.InitializeRootFilter(filterName);
    }
    public void Help()
    {
      FTM.Shared.HelpUtility.ShowHelp(Shared.Utils.GetHelpFilePath(), System.Windows.Forms.HelpNavigator.Topic, "z_CS_Help\\filter_individuals.htm");
    }

    public void Include(int id)
    {
      dynamic json = GlobalStaticFiltersFunctions.PrepareJson();
      json.PersonID = id;
      json.Type = Data.DB.SQLite.FilterType.Person;
      CreateAndExecuteFilter(json, true, Properties.Resources.FilterInclude);
    }

    public void IncludeAll()
    {
      dynamic json = GlobalStaticFiltersFunctions.PrepareJson();
      json.Type = Data.DB.SQLite.FilterType.AllPersons;
      // Clears filters with all set to false, then adds the AllPersons include. Because isInclude
      // is true, the clearFilters path still adds and executes the filter.
      ClearFilters(false);
      CreateAndExecuteFilter(json, true, Properties.Resources.FilterIncludeAll, clearFilters: true);
    }

    public void Ancestors(int id)
    {
      // show dialog: select Ancestors Generation number
      AncestorsFilterViewModel vmodel = new AncestorsFilterViewModel(id);
      AncestorsFilterDialog view = new AncestorsFilterDialog(vmodel);
      // If View is not a Window, the cast yields null and the dialog has no owner.
      view.Owner = this.View as Window;
      //== input window show=================
      if (view.ShowDialog() == true)
      {
        dynamic json = Newtonsoft.Json.JsonConvert.SerializeObject(vmodel.GetJSON());
        // The JSON comes from the view model after the user confirms, so cancelling the dialog
        // adds no filter.
        CreateAndExecuteFilter(vmodel.GetJSON(), true, Properties.Resources.FilterAncestors);
      }
    }

    public void Descendants(int id)
    {
      dynamic json = GlobalStaticFiltersFunctions.PrepareJson();
      json.PersonID = id;
      json.Type = Data.DB.SQLite.FilterType.Person_Ancestor_AncestorCriteria_Match;
      CreateAndExecuteFilter(json, true, Properties.Resources.FilterDescendants);
    }

    public void FilterIn()
    {
      // show dialog: selection filter modifiers
      FilterByCriteriaModel filterByCriteriaModel = new FilterByCriteriaModel(this._generatorsFilter);
      FilterByCriteriaViewModel filterByCriteriaViewModel = new FilterByCriteriaViewModel(filterByCriteriaModel);
      FilterIndividualsByCriteriaDialog view = new FilterIndividualsByCriteriaDialog(filterByCriteriaViewModel);
      view.Owner = this.View as Window;
      //== input window show=================
      if (view.ShowDialog() == true)
      {
        // The criteria model holds the JSON the dialog built, which becomes an include filter.
        CreateAndExecuteFilter(filterByCriteriaModel.JSON, true, Properties.Resources.FilterIn);
      }
    }
    
    public void Exclude(int id)
    {
      dynamic json = GlobalStaticFiltersFunctions.PrepareJson();
      json.PersonID = id;
      json.Type = Data.DB.SQLite.FilterType.Person;
      CreateAndExecuteFilter(json, false, Properties.Resources.FilterExclude);
    }

    public void ExcludeAll()
    {
      dynamic json = GlobalStaticFiltersFunctions.PrepareJson();
      json.Type = Data.DB.SQLite.FilterType.AllPersons;
      // With clearFilters true and isInclude false, CreateAndExecuteFilter adds nothing and
      // publishes an empty filtered list after clearing.
      CreateAndExecuteFilter(json, false, Properties.Resources.FilterExcludeAll, clearFilters: true);
    }

    public void FilterOut()
    {
      // show dialog: selection filter modifiers
      FilterByCriteriaModel filterByCriteriaModel = new FilterByCriteriaModel(this._generatorsFilter);
      FilterByCriteriaViewModel filterByCriteriaViewModel = new FilterByCriteriaViewModel(filterByCriteriaModel);
      FilterIndividualsByCriteriaDialog view = new FilterIndividualsByCriteriaDialog(filterByCriteriaViewModel);
      view.Owner = this.View as Window;
      //== input window show=================
      if (view.ShowDialog() == true)
      {
        CreateAndExecuteFilter(filterByCriteriaModel.JSON, false, Properties.Resources.FilterOut);
      }
    }

    /// <summary>
    /// With all false, only the filter service is cleared. With all true, the loaded persons are
    /// cleared too and the dynamic-filter command is cancelled.
    /// </summary>
    public void Cancel(bool all)
    {
      ClearFilters(all);
      if (all)
      {
        this._personService.Clear();
        CancelCommandUndo();
      }

    }

    public void Apply()
    {
      createFilterUndoCommand.SetDynamicFilterName(RootFilterName);
      createFilterUndoCommand.Apply();
    }

    /// <summary>
    /// The search methods pass the search text and current index to the person service and return
    /// the index it finds.
    /// </summary>
    public async Task<int> GetNextItem(string searchName, int index)
    {
      return await this._personService.GetNextSearchPerson(searchName, index);
    }

    public async Task<int> GetPreviousItem(string searchName, int index)
    {
      return await this._personService.GetPreviousSearchPerson(searchName, index);
    }

    public async Task<int> GetFirstItem(string searchName)
    {
      return await this._personService.GetFirstSearchPerson(searchName);
    }

    #endregion methods implementation
    #region service comannds implementation
    private void CancelCommandUndo()
    {
      createFilterUndoCommand.CancelCommand();
    }

    private void ClearFilters(bool all)
    {
      this._filterService.Clear(all);
    }

    /// <summary>
    /// Being async void, the public actions return before the filter finishes, and results arrive
    /// only through the Reset events.
    /// </summary>
    private async void CreateAndExecuteFilter(dynamic json, bool isInclude, string filterName, bool clearFilters = false)
    {
      if (clearFilters)
        this.Cancel(false);
      // Reports loading for the filtered list before any await, so the UI can show progress at
      // once.
      this.OnLoadingState(Properties.Resources.StartLoading, LoadingLists.FilteredPerson);
      IList<long> l = new List<long>();
      // The filter is added and run unless clearFilters is set for an exclude. Example: ExcludeAll
      // gives clearFilters true and isInclude false, so l stays empty. IncludeAll gives true and
      // true, so it still runs.
      if (!clearFilters || isInclude)
      {
        await this._filterService.AddDynamicFilter(json, isInclude, filterName);
        l = await this._filterService.ExecuteFilter(FiltersInDBService.RootFilter);
      }
      // The database returns long IDs, and they are narrowed to int for the person service and the
      // events.
      this.UpdatePersonsList(l.Select(x => (int)x).ToList());
    }

    private async void UpdatePersonsList(IList<int> personList)
    {
      // Sorting is skipped for an empty list, which is published as is.
      if (personList.Count > 0) personList = await this._personService.GetSortedPeopleList(personList);
      OnResetFilteredPersonList(personList);
      // The first entry of GetFilterList is left out. Each remaining entry gets a fresh
      // FilterModel wired to OnFilterContentCommand, so its Remove command reaches this class.
      var list = this._filterService.GetFilterList().Skip(1).Select(x =>
      {
        FilterModel fm = new FilterModel(x);
        fm.ContentCommandExecuted += OnFilterContentCommand;
        return fm as IFilterModel;
      }).ToList();
      OnResetFiltersList(list);
    }
    #endregion service comannds implementation

    #region event handlers
    private async void OnFilterContentCommand(object sender, FilterContentActionAgrs e)
    {
      // Only commands raised by a FilterModel are handled, and Remove is the only command acted
      // on.
      if (!(sender is FilterModel filterModel)) return;
      switch (e.Command)
      {
        case FilterContentCommand.Remove:
          this._filterService.Remove(filterModel);
          // After a removal, the root filter is run again so the shown people match the remaining
          // filters.
          IList<long> personList = await this._filterService.ExecuteFilter(FiltersInDBService.RootFilter);
          this.UpdatePersonsList(personList.Select(x => (int)x).ToList());
          break;
      }

    }

    private async void OnPersonServiceInitilized(object sender, EventArgs e)
    {
      // Publishes the full sorted person list once the service has loaded.
      this.OnResetPersonList(await this._personService.GetSortedPersonAll());
    }

    private void OnLoadingState(DescriptionLoadingArgs e)
    {
      OnLoadingState(e.StateDiscription);
    }

    private void OnResetPersonList(IList<int> models)
    {
      // Nothing is raised when no one has subscribed.
      if (this.ResetPersonsList == null) return;
      this.ResetPersonsList(this, new PersonsListArgs(models));
    }

    private void OnResetFilteredPersonList(IList<int> models)
    {
      if (this.ResetFilteredPersonList == null) return;
      this.ResetFilteredPersonList(this, new PersonsListArgs(models));
    }

    private void OnResetFiltersList(IList<IFilterModel> models)
    {
      if (this.ResetFiltersList == null) return;
      this.ResetFiltersList(this, new FilterListArgs(models));
    }

    /// <summary>
    /// The target list defaults to None when the message is not tied to a specific list, as with
    /// messages forwarded from the services.
    /// </summary>
    private void OnLoadingState(string description, LoadingLists loadingList = LoadingLists.None)
    {
      if (this.DescriprionLoading == null) return;
      this.DescriprionLoading(this, new ListLoadingStateArgs(description, loadingList));
    }
    #endregion event handlers
    #endregion ==================================  PRIVATE ====================================
  }
}
