/*
 * Keeps a cached family view for the mini navigation panel: one focus person, the union shown with
 * them, a default child of that union, and the focus person's parents. GetFamilyAsync is the
 * central routine, used by the other methods: it fills in whatever parts of the cached family are
 * missing and stores the result. Global events such as person selection, refresh, name and fact
 * changes reset or replace the cache, then redraw the view. The Select and Add methods build a new
 * family around a relative, pass it through HandleSelectedPersonInfo, and then publish the
 * selection. The add flows create or attach people through a modal dialog and then update the
 * colour coding of everyone affected.
 */
#pragma warning disable HAA0502 // Explicit new reference type allocation

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using FTM.Data;
using FTM.Data.BusinessRules;
using FTM.Data.Commands.CommandCreators;
using FTM.Data.Commands.Person;
using FTM.Data.Commands.Relationship;
using FTM.Shared;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.SmartClient.Library;

namespace FTM.UI.Common
{
   /// <summary>
   /// The <see cref="PeopleMiniNavViewPresenter"/> is a class that presents <see cref="PeopleMiniNav"/> views.
   /// </summary>
   public class PeopleMiniNavViewPresenter : Presenter<IPeopleMiniNavView>
   {
      #region Fields

      // Services accessed via DI
      /// <summary>
      /// The data service
      /// </summary>
      private MyFamily.Shared.Interfaces.IDataService _dataManager;

      //Local
      /// <summary>
      /// The family
      /// </summary>
      private MyFamily.Shared.FamilyInfo _familyInfo;

      /// <summary>
      /// The kinship cts to cancel
      /// </summary>
      private CancellationTokenSource _kinshipCts;

      /// <summary>
      /// The most recent "get default child" operation task.
      /// </summary>
      private volatile Task _lastGetDefaultChildTask;

      #endregion

      #region Events

      /// <summary>
      /// Occurs when a person is selected in the Mini-Nav.
      /// </summary>
      [EventPublication("PersonSelected", PublicationScope.Global)]
      public event EventHandler<EventArgs<System.Tuple<MyFamily.Shared.Interfaces.IPerson, bool>>> PersonSelected;

      /// <summary>
      /// Occurs when a person is added in the Mini-Nav.
      /// </summary>
      [EventPublication("PersonAdded", PublicationScope.Global)]
      public event EventHandler<EventArgs<MyFamily.Shared.Interfaces.IPerson>> PersonAdded;

      /// <summary>
      /// Occurs when the family of the person selected in the Mini-Nav is published.
      /// </summary>
      [EventPublication("SelectedPersonInfo", PublicationScope.Global)]
      public event EventHandler<EventArgs<MyFamily.Shared.FamilyInfo>> SelectedPersonInfo;
      #endregion

      #region Constructor

      /// <summary>
      /// Initializes a new instance of a <see cref="PeopleMiniNavViewPresenter"/> class.
      /// </summary>
      /// <param name="dataManager">The data service.</param>
      public PeopleMiniNavViewPresenter([ServiceDependency] MyFamily.Shared.Interfaces.IDataService dataManager)
      {
         _dataManager = dataManager;
      }

      #endregion

      #region Presenter<IPeopleMiniNavView> Implementation

      protected override void OnViewSet()
      {
         base.OnViewSet();
      }

      /// <summary>
      /// Gets the person MRU list.
      /// </summary>
      /// <value>The person MRU list.</value>
      public List<MyFamily.Shared.Interfaces.IPerson> PersonMru => WorkItem.RootWorkItem.State["PersonMru"] as List<MyFamily.Shared.Interfaces.IPerson>;

      #endregion
      /// <summary>
      /// Gets the _familyInfo, ensuring that we always have a selected (focus)
      /// person together with a union, a default child and parents.
      /// </summary>
      /// <returns></returns>
      public async Task<MyFamily.Shared.FamilyInfo> GetFamilyAsync ()
      {
         // Works on a snapshot of the cache. When the cache already has a focus person, familyInfo
         // is the same object as _familyInfo, so the fields filled below change the cached object
         // in place.
         try
         {
            var originalFamilyInfo = _familyInfo;
            var familyInfo = _familyInfo;

            // With no cached focus person, the family is rebuilt from the root work item state. A
            // clone is used so that the shared state object is never changed.
            if (familyInfo?.FocusPerson == null)
            {
               familyInfo = (MyFamily.Shared.FamilyInfo) ((MyFamily.Shared.FamilyInfo) WorkItem.RootWorkItem.State["SelectedPersonInfo"])?.Clone();
               // The focus person comes from the first available source, in this order: the
               // selected person in root state, then the home person, then any person found in the
               // data service.
               var focusPerson = (MyFamily.Shared.Interfaces.IPerson) WorkItem.RootWorkItem.State["SelectedPerson"]
                                 ?? _dataManager.People.Get(_dataManager.HomePerson)
                                 ?? _dataManager.People.Find(p => true);

               // The stored family info is kept only when it is about the same person, compared by
               // ID. Otherwise only the focus person is carried into a fresh family.
               if (familyInfo?.FocusPerson == null || familyInfo.FocusPerson.ID != focusPerson.ID)
               {
                  familyInfo = new MyFamily.Shared.FamilyInfo { FocusPerson = focusPerson };
               }
            }

            // The preferred relationship is chosen first. Otherwise the first relationship from
            // GetRelationships(false) is used, and the union stays null when the person has none.
            if (familyInfo.Union == null)
            {
               familyInfo.Union = familyInfo.FocusPerson.GetPreferredRelationship()
                          ?? familyInfo.FocusPerson.GetRelationships(false).FirstOrDefault();
            }

            // Both stay null when a child is already known. In that case nothing is published for
            // overlapping calls to wait on, and the CompareExchange below leaves the field alone
            // unless it is already null.
            var tcs = default (TaskCompletionSource<bool>);
            var defaultChildTask = default (Task);
            if (familyInfo.Child == null)
            {
               // The task is published before the await, so that a call which starts or finishes
               // meanwhile can wait until this child lookup completes.
               tcs = new TaskCompletionSource<bool>();
               _lastGetDefaultChildTask = tcs.Task;
               defaultChildTask = tcs.Task;

               familyInfo.Child = await GetDefaultChildAsync(familyInfo.Union);
            }

            if (familyInfo.Parents == null)
            {
               familyInfo.Parents = familyInfo.FocusPerson.GetPreferredParents();
            }

            // The task is completed only after Parents is also filled. Anyone awaiting it then
            // sees a family with child and parents set.
            tcs?.SetResult(true);

            // Another handler replaced or cleared _familyInfo during the awaits above. The newer
            // value wins, but only after any pending child lookup has finished.
            if (originalFamilyInfo != _familyInfo)  // if family info changed meanwhile, update new family 
            {
               var lastGetDefaultChildTask = _lastGetDefaultChildTask;  

               if (lastGetDefaultChildTask != null)      // wait until child set by subsequent call 
               {
                  await lastGetDefaultChildTask;
               }

               // A cleared cache (null) does not override the family just computed. Only a newer
               // non-null family replaces it.
               if (_familyInfo != null)               // prefer subsequently updated family info
               {
                  familyInfo = _familyInfo;
               }
            }

            // The field is cleared only if it still points to this call's own task. A newer call's
            // pending task therefore stays visible to others.
            Interlocked.CompareExchange(ref _lastGetDefaultChildTask, null, defaultChildTask);

            // The result becomes the new cache, so the next call finds every part already filled
            // and returns without awaiting.
            return _familyInfo = familyInfo;
         }
         catch (OperationCanceledException)
         {
            // Cancellation is passed on to the caller. Any other exception, for example from a
            // data lookup, is swallowed and ends in the null return below.
            throw;
         }
         catch
         {
            // ignore
         }

         return null;
      }

      private async void WorkItem_Activated(object sender, EventArgs e)
      {
         // Clearing the cache forces GetFamilyAsync to rebuild from the root state each time the
         // work item becomes active.
         _familyInfo = null;
         var familyInfo = await GetFamilyAsync();
         View.Update(familyInfo);
      }

      internal async Task MiniNavPersonSelectedAsync (MyFamily.Shared.Interfaces.IPerson person)
      {
         // The previous union is read before the cache is replaced. It is kept only when the newly
         // selected person is one of its two partners, matched by ID.
         var union = _familyInfo?.Union;

         _familyInfo = new MyFamily.Shared.FamilyInfo {FocusPerson = person};

         if (union is not null &&
             ((union.Primary is not null && union.Primary.ID == person.ID) || (union.Secondary is not null && union.Secondary.ID == person.ID)))
         {
            _familyInfo.Union = union;
            // When the union is kept, the completed family is also written to root state. A later
            // rebuild from state will then show the same union.
            WorkItem.RootWorkItem.State["SelectedPersonInfo"] = await GetFamilyAsync();
         }

         // Starts from the new cache holding only the focus person (and possibly the kept union),
         // and fills in the union, child and parents.
         var familyInfo = await GetFamilyAsync();

         // The current person is set and both events are raised only when something subscribes to
         // PersonSelected. The view is updated in either case.
         if (PersonSelected != null)
         {
            _dataManager.SetCurrentPerson (person.ID);
               PersonSelected?.Raise(this, new EventArgs<Tuple<MyFamily.Shared.Interfaces.IPerson, Boolean>>(Tuple.Create(person, false)));
            SelectedPersonInfo?.Raise(this, new EventArgs<MyFamily.Shared.FamilyInfo>(familyInfo));
         }

         View.Update (familyInfo);
      }

      /// <summary>
      /// Selecteds the person reselected.
      /// </summary>
      internal async void SelectedPersonReselectedAsync ()
      {
         // Re-announces the current focus person without changing the cache. SelectedPersonInfo is
         // not raised here.
         var familyInfo = await GetFamilyAsync();
         PersonSelected?.Raise(this, new EventArgs<Tuple<MyFamily.Shared.Interfaces.IPerson, Boolean>>(Tuple.Create(familyInfo.FocusPerson, false)));
      }

      /// <summary>
      /// Selects the mother.
      /// </summary>
      /// <param name="person">The mother.</param>
      internal async void SelectMotherAsync(MyFamily.Shared.Interfaces.IPerson person)
      {
         // The old focus person becomes the child of the new family, and the selected mother
         // becomes the focus.
         var oldFamily = await GetFamilyAsync();

         var familyInfo = new MyFamily.Shared.FamilyInfo
                          {
                             Child = oldFamily.FocusPerson,
                             FocusPerson = person,
         };
         // reuse union if not moving the mother
         if (oldFamily.Parents != null && person.Equals(oldFamily.Parents.Secondary))
         {
            // The old parent union is reused when the mother is its Secondary. Otherwise the
            // child's parent relationships are searched for one that contains her, and the union
            // may end up null.
            familyInfo.Union = oldFamily.Parents;
         }
         else
         {
            familyInfo.Union = GetParents(familyInfo.Child, person);
         }
         familyInfo.Parents = person.GetPreferredParents();

         // HandleSelectedPersonInfo runs first. Because the new family already has a child, it
         // stores the family in _familyInfo before its first await. MiniNavPersonSelectedAsync,
         // which is not awaited here, then finds that union and can keep it.
         HandleSelectedPersonInfo(this, new EventArgs<MyFamily.Shared.FamilyInfo>(familyInfo));
         MiniNavPersonSelectedAsync(person);
      }

      /// <summary>
      /// Gets the parents.
      /// </summary>
      /// <param name="child">The child.</param>
      /// <param name="parent">The parent.</param>
      /// <returns><see cref="MyFamily.Shared.Interfaces.IRelationship"/>.</returns>
      private MyFamily.Shared.Interfaces.IRelationship GetParents(MyFamily.Shared.Interfaces.IPerson child, MyFamily.Shared.Interfaces.IPerson parent)
      {
         // Returns the first of the child's parent relationships in which the given person is
         // Primary or Secondary. Returns null when there is no match.
         foreach (var rel in child.GetParents())
         {
            if (parent.Equals(rel.Primary) || parent.Equals(rel.Secondary))
            {
               return rel;
            }
         }
         return null;
      }

      /// <summary>
      /// Determines whether [is in relationship] [the specified p].
      /// </summary>
      /// <param name="p">The p.</param>
      /// <param name="r">The r.</param>
      /// <returns>
      /// <c>true</c> if the person is in the relationship; otherwise, <c>false</c>.
      /// </returns>
      private bool IsInRelationship(MyFamily.Shared.Interfaces.IPerson p, MyFamily.Shared.Interfaces.IRelationship r)
      {
         // A missing relationship counts as not containing the person.
         if (r == null)
         {
            return false;
         }

            return p.Equals(r.Primary) || p.Equals(r.Secondary);
      }

      /// <summary>
      /// Selects the father.
      /// </summary>
      /// <param name="person">The father.</param>
      internal async void SelectFatherAsync(MyFamily.Shared.Interfaces.IPerson person)
      {
         var oldFamily = await GetFamilyAsync();

         var familyInfo = new MyFamily.Shared.FamilyInfo
                          {
                             Child = oldFamily.FocusPerson,
                             FocusPerson = person
         };

         // reuse union if not moving the father
         if (oldFamily.Parents != null && person.Equals(oldFamily.Parents.Primary))
         {
            // The old parent union is reused when the selected father is its Primary. This mirrors
            // SelectMotherAsync, which checks the Secondary.
            familyInfo.Union = oldFamily.Parents;
         }
         else
         {
            familyInfo.Union = GetParents(familyInfo.Child, person);
         }
         familyInfo.Parents = person.GetPreferredParents();

         // The call order matches SelectMotherAsync: the family is stored first, and only then is
         // the selection published.
         HandleSelectedPersonInfo(this, new EventArgs<MyFamily.Shared.FamilyInfo>(familyInfo));
         MiniNavPersonSelectedAsync(person);
      }

      /// <summary>
      /// Selects the spouse.
      /// </summary>
      /// <param name="spouse">The spouse person.</param>
      internal async void SelectSpouseAsync(MyFamily.Shared.Interfaces.IPerson spouse)
      {
         var oldFamilyInfo = await GetFamilyAsync();
         var newFamilyInfo = new MyFamily.Shared.FamilyInfo {FocusPerson = spouse};

         // When the spouse is already a partner in the current union, that union and its child
         // carry over unchanged.
         if (spouse.Equals(oldFamilyInfo.Union.Primary) || spouse.Equals(oldFamilyInfo.Union.Secondary))
         {
            newFamilyInfo.Union = oldFamilyInfo.Union;
            newFamilyInfo.Child = oldFamilyInfo.Child;
         }
         else
         {
            // The focus person keeps their slot in the old union, and the spouse takes the other
            // slot. For example, with the focus as old Primary, the union looked up is (focus,
            // spouse). With the focus as old Secondary, it is (spouse, focus).
            var primary = oldFamilyInfo.FocusPerson.Equals(oldFamilyInfo.Union.Primary) ? oldFamilyInfo.FocusPerson : spouse;
            var secondary = oldFamilyInfo.FocusPerson.Equals(oldFamilyInfo.Union.Secondary) ? oldFamilyInfo.FocusPerson : spouse;

            newFamilyInfo.Union = _dataManager.Relationships.Get(MyFamily.Shared.Data.ID.Get<MyFamily.Shared.Interfaces.PersonID>(primary), MyFamily.Shared.Data.ID.Get<MyFamily.Shared.Interfaces.PersonID>(secondary));
            // Only a union that was newly looked up needs a new default child. The reused branch
            // above keeps its old child.
            newFamilyInfo.Child = await GetDefaultChildAsync(newFamilyInfo.Union);
         }

         newFamilyInfo.Parents = spouse.GetPreferredParents();

         HandleSelectedPersonInfo(this, new EventArgs<MyFamily.Shared.FamilyInfo>(newFamilyInfo));
         MiniNavPersonSelectedAsync(spouse);
      }

      /// <summary>
      /// Selects the child.
      /// </summary>
      /// <param name="person">The child.</param>
      internal async void SelectChildAsync(MyFamily.Shared.Interfaces.IPerson person)
      {
         var oldFamily = await GetFamilyAsync();
         var familyInfo = new MyFamily.Shared.FamilyInfo
                          {
                             FocusPerson = person,
                             Parents = person.Equals(oldFamily.Child) ? oldFamily.Union : GetParents(person, oldFamily.FocusPerson),
                             Union = person.GetPreferredRelationship(),
         };
         HandleSelectedPersonInfo(this, new EventArgs<MyFamily.Shared.FamilyInfo>(familyInfo));
         MiniNavPersonSelectedAsync(person);
      }

      /// <summary>
      /// Gets the default child.
      /// </summary>
      /// <param name="parents">The union.</param>
      /// <returns>The default child.</returns>
      private async Task<MyFamily.Shared.Interfaces.IPerson> GetDefaultChildAsync(MyFamily.Shared.Interfaces.IRelationship parents)
      {
         if (parents == null)
         {
            return null;
         }

         // The result is the first child of GetChildren(true) on a path to the home person, else
         // the first entry, or null when there is no union or no children.
         var children = parents.GetChildren(true);

            // The first child is the fallback. Children are checked one at a time, and each check
            // awaits a kinship calculation. For example, with children [A, B, C] and only B on a
            // path, the result is B. With none on a path it is A, and with no children it is null.
            MyFamily.Shared.Interfaces.IPerson returnValue = children.Count > 0 ? children[0].Person : null;
         foreach (var child in children)
         {
            if (!await IsPathToHomePersonAsync(child.Person))
            {
               continue;
            }
            returnValue = child.Person;
            break;
         }
         return returnValue;
      }

      /// <summary>
      /// Called by command to add mother for child.
      /// </summary>
      internal async void AddMotherAsync()
      {
         var familyInfo = await GetFamilyAsync();

         // When the focus person already has a mother (Parents.Secondary), Parents is cleared.
         // AttachParent is then not given a union whose mother slot is taken.
         if (familyInfo.Parents != null && familyInfo.Parents.Secondary != null)
         {
            familyInfo.Parents = null;
         }

         // A null result means the dialog was cancelled, or an existing person was attached inside
         // PromptCreatePerson. Either way there is nothing left to create.
         var data = PromptCreatePerson("M", familyInfo);
         if (data == null)
         {
            return;
         }

         // Creating and attaching the person both run inside the disposable scope returned by the
         // command creator. That scope is labelled with the new name and the focus person's name
         // and ID.
         using (PersonCommandCreator.Create<CommandCreateParent>(data.Name.ToString(), familyInfo.FocusPerson.Name.ToString(), (int?) familyInfo.FocusPerson.ID))
         {
            var person = _dataManager.People.Create(data);

            var newFamilyInfo = Relationships.AttachParent(familyInfo, "M", person, _dataManager);

            _dataManager?.DynamicFilter.AddPersonColorCoding(person, newFamilyInfo, "P");

            // The shifted family makes the new mother the focus, and the family is stored before
            // the selection is published.
            HandleSelectedPersonInfo(this, new EventArgs<MyFamily.Shared.FamilyInfo>(newFamilyInfo.ShiftLeft(MyFamily.Shared.FamilyInfo.Branch.Mother)));

            MiniNavPersonSelectedAsync(person);

            PersonAdded?.Raise(this, new EventArgs<MyFamily.Shared.Interfaces.IPerson>(person));

            MiniNavPersonSelectedAsync(person);

            // Colour coding is rechecked for three groups: the parents before the change, the
            // parents after it, and the new person.
            var listOfPeopleToEvaluate = new List<MyFamily.Shared.Interfaces.IPerson>();
            if (familyInfo != null)
            {
               listOfPeopleToEvaluate.AddRange(familyInfo.ParentsPersons());
            }
            listOfPeopleToEvaluate.AddRange(newFamilyInfo.ParentsPersons());
            listOfPeopleToEvaluate.Add(person);
            _dataManager?.DynamicFilter.CheckPersonsColorCoding(listOfPeopleToEvaluate);
         }
      }

      /// <summary>
      /// Called by command to add father for child.
      /// </summary>
      internal async void AddFatherAsync()
      {
         var familyInfo = await GetFamilyAsync();

         // Same as the mother case, but for the father slot (Parents.Primary).
         if (familyInfo.Parents != null && familyInfo.Parents.Primary != null)
         {
            familyInfo.Parents = null;
         }

         var data = PromptCreatePerson("F", familyInfo);
         if (data == null)
         {
            return;
         }
         using (PersonCommandCreator.Create<CommandCreateParent>(data.Name.ToString(), familyInfo.FocusPerson.Name.ToString(), (int?) familyInfo.FocusPerson.ID))
         {
            var person = _dataManager.People.Create(data);

            var newFamilyInfo = Relationships.AttachParent(familyInfo, "F", person, _dataManager);

            _dataManager?.DynamicFilter.AddPersonColorCoding(person, newFamilyInfo, "P");

            // The shift is on the Father branch, so the new father becomes the focus.
            HandleSelectedPersonInfo(this, new EventArgs<MyFamily.Shared.FamilyInfo>(newFamilyInfo.ShiftLeft(MyFamily.Shared.FamilyInfo.Branch.Father)));

            MiniNavPersonSelectedAsync(person);

            PersonAdded?.Raise(this, new EventArgs<MyFamily.Shared.Interfaces.IPerson>(person));

            MiniNavPersonSelectedAsync(person);

            var listOfPeopleToEvaluate = new List<MyFamily.Shared.Interfaces.IPerson>();
            if (familyInfo != null)
            {
               listOfPeopleToEvaluate.AddRange(familyInfo.ParentsPersons());
            }
            listOfPeopleToEvaluate.AddRange(newFamilyInfo.ParentsPersons());
            listOfPeopleToEvaluate.Add(person);
            _dataManager?.DynamicFilter.CheckPersonsColorCoding(listOfPeopleToEvaluate);
         }
      }

      /// <summary>
      /// Adds the spouse.
      /// </summary>
      internal async void AddSpouseAsync()
      {
         var familyInfo = await GetFamilyAsync();

         // The spouse role is derived from the focus person's sex, reversed. Because it is already
         // genderized, the "E" branch in PromptCreatePerson only applies if Genderize itself
         // returned "E".
         var role = MyFamily.Shared.KinshipRole.Genderize("E", MyFamily.Shared.SexExtensions.Reverse(familyInfo.FocusPerson.Sex));

         var data = PromptCreatePerson(role, familyInfo);
         if (data == null)
         {
            return;
         }
         using (PersonCommandCreator.Create<CommandCreateSpouse>(data.Name.ToString(), familyInfo.FocusPerson.Name.ToString(), (int?) familyInfo.FocusPerson.ID))
         {
            var person = _dataManager.People.Create(data);

            var newFamilyInfo = Relationships.AttachSpouse(familyInfo, person, role, _dataManager);

            _dataManager?.DynamicFilter.AddPersonColorCoding(person, newFamilyInfo, "E");

            // SwapSpouse makes the new spouse the focus, with the union that AttachSpouse
            // produced.
            HandleSelectedPersonInfo(this, new EventArgs<MyFamily.Shared.FamilyInfo>(newFamilyInfo.SwapSpouse()));

            MiniNavPersonSelectedAsync(person);

            PersonAdded?.Raise(this, new EventArgs<MyFamily.Shared.Interfaces.IPerson>(person));

            MiniNavPersonSelectedAsync(person);
         }
      }

      /// <summary>
      /// Adds the child.
      /// </summary>
      internal async void AddChildAsync()
      {
         var familyInfo = await GetFamilyAsync();

         // Unlike the parent flows, existing parents are not cleared. The child is attached
         // through the current family.
         var data = PromptCreatePerson("C", familyInfo);
         if (data == null)
         {
            return;
         }

         using (PersonCommandCreator.Create<CommandCreateChild>(data.Name.ToString(), familyInfo.FocusPerson.Name.ToString(), (int?) familyInfo.FocusPerson.ID))
         {
            var person = _dataManager.People.Create(data);

            var newFamilyInfo = Relationships.AttachChild(familyInfo, person, _dataManager);

            _dataManager?.DynamicFilter.AddPersonColorCoding(person, newFamilyInfo, "C");

            HandleSelectedPersonInfo(this, new EventArgs<MyFamily.Shared.FamilyInfo>(newFamilyInfo));

            MiniNavPersonSelectedAsync(person);

            PersonAdded?.Raise(this, new EventArgs<MyFamily.Shared.Interfaces.IPerson>(person));

            var listOfPeopleToEvaluate = new List<MyFamily.Shared.Interfaces.IPerson>();
            // Here the new parents come before the old ones, the reverse of the parent flows.
            // Order only matters if CheckPersonsColorCoding depends on it.
            if (newFamilyInfo != null)
            {
               listOfPeopleToEvaluate.AddRange(newFamilyInfo.ParentsPersons());
            }
            
            if (familyInfo != null)
            {
               listOfPeopleToEvaluate.AddRange(familyInfo.ParentsPersons());
            }
            listOfPeopleToEvaluate.Add(person);
            _dataManager?.DynamicFilter.CheckPersonsColorCoding(listOfPeopleToEvaluate);
         }
      }

      /// <summary>
      /// Prompts the create person.
      /// </summary>
      /// <param name="role">The kinship role role of the new person.</param>
      /// <param name="family">The family info.</param>
      internal MyFamily.Shared.Interfaces.PersonData PromptCreatePerson(string role, MyFamily.Shared.FamilyInfo family)
      {
         // A generic spouse role "E" is turned into a gendered role from the focus person's
         // reversed sex before the dialog is shown.
         if (role == "E")
         {
            role = MyFamily.Shared.KinshipRole.Genderize(role, MyFamily.Shared.SexExtensions.Reverse(family.FocusPerson.Sex));
         }

         using (var dialog = new AddPersonDialog(WorkItem))
         {
            // Surnames are loaded as a separate task and handed to the dialog without awaiting.
            // The list is left empty when the fast name fields setting is off.
            var loadSurnamesTask = Task.Factory.StartNew(() =>
            {
               if (Settings.Default.DisplayFastFieldsForNames)
               {
                  return _dataManager.GetSurnames();
               }

               return new List<string>();
            });

            dialog.Initialize(loadSurnamesTask, role, family.FocusPerson, family.SuggestSurname(role));

            // PersonData is returned only when the user confirms without choosing an existing
            // person. Cancel and the attach path both fall through to null.
            if (dialog.ShowDialog() == DialogResult.OK)
            {
               if (dialog.AttachPerson != null)
               {
                  // attach to any relative
                  if (Utils.CanAttachPerson(role, _dataManager as MyFamily.Shared.Interfaces.IKinshipManager, family.FocusPerson, dialog.AttachPerson, true))
                  {
                     using (RelationshipCommandCreator.Create<CommandAttachPerson>((int?) family.FocusPerson?.ID, family.FocusPerson?.ToString(), role))
                     {
                        try
                        {
                           MyFamily.Shared.FamilyInfo newFamilyInfo = null;
                           // Roles "M" and "F" attach a parent, "H", "W" and "E" attach a spouse,
                           // and "C" attaches a child. Any other role attaches nothing and leaves
                           // newFamilyInfo null.
                           switch (role)
                           {
                              case "M":
                                 newFamilyInfo = Relationships.AttachParent(family, role, dialog.AttachPerson, _dataManager);
                                 HandleSelectedPersonInfo(this, new EventArgs<MyFamily.Shared.FamilyInfo>(newFamilyInfo.ShiftLeft(MyFamily.Shared.FamilyInfo.Branch.Mother)));
                                 MiniNavPersonSelectedAsync(dialog.AttachPerson);
                                 break;
                              case "F":
                                 newFamilyInfo = Relationships.AttachParent(family, role, dialog.AttachPerson, _dataManager);
                                 HandleSelectedPersonInfo(this, new EventArgs<MyFamily.Shared.FamilyInfo>(newFamilyInfo.ShiftLeft(MyFamily.Shared.FamilyInfo.Branch.Father)));
                                 MiniNavPersonSelectedAsync(dialog.AttachPerson);
                                 break;
                              case "H":
                              case "W":
                              case "E":
                                 newFamilyInfo = Relationships.AttachSpouse(family, dialog.AttachPerson, role, _dataManager);
                                 HandleSelectedPersonInfo(this, new EventArgs<MyFamily.Shared.FamilyInfo>(newFamilyInfo.SwapSpouse()));
                                 MiniNavPersonSelectedAsync(dialog.AttachPerson);
                                 break;
                              case "C":
                                 newFamilyInfo = Relationships.AttachChild(family, dialog.AttachPerson, _dataManager);
                                 HandleSelectedPersonInfo(this, new EventArgs<MyFamily.Shared.FamilyInfo>(newFamilyInfo));
                                 MiniNavPersonSelectedAsync(dialog.AttachPerson);
                                 break;
                           }

                           // The colour coding recheck mirrors the Add methods. When no attach
                           // took place, only the old parents and the chosen person are checked.
                           var listOfPeopleToEvaluate = new List<MyFamily.Shared.Interfaces.IPerson>();
                           if (newFamilyInfo != null)
                           {
                              listOfPeopleToEvaluate.AddRange(newFamilyInfo.ParentsPersons());
                           }
                           
                           if (family != null)
                           {
                              listOfPeopleToEvaluate.AddRange(family.ParentsPersons());
                           }
                           listOfPeopleToEvaluate.Add(dialog.AttachPerson);
                           _dataManager?.DynamicFilter.CheckPersonsColorCoding(listOfPeopleToEvaluate);
                        }
                        catch
                        {
                           // ignored
                        }
                     }
                  }
               }
               else
               {
                  return dialog.PersonData;
               }
            }
         }

         return null;
      }

      /// <summary>
      /// Subscription Method to handle when person is sub-selected in Mini-Nav.
      /// </summary>
      /// <param name="sender">The sender.</param>
      /// <param name="e">The <see cref="FTM.Shared.EventArgs{MyFamily.Shared.FamilyInfo}"/> instance containing the event data.</param>
      [EventSubscription("PersonSubSelected", ThreadOption.UserInterface)]
      [EventSubscription("SelectedPersonInfo", ThreadOption.UserInterface)]
      [EventSubscription("SubSelectedPersonInfo", ThreadOption.UserInterface)]
      public async void HandleSelectedPersonInfo(object sender, EventArgs<MyFamily.Shared.FamilyInfo> e)
      {
         // Work arriving while the work item is inactive is dropped. The cache is rebuilt on the
         // next activation.
         if (WorkItem.Status != WorkItemStatus.Active)
         {
               return;
         }

         // This presenter publishes SelectedPersonInfo itself and calls this handler directly with
         // itself as sender. Only its own publication of the cached family returns here, so direct
         // calls with a newly built family are processed.
         if (sender == this && ReferenceEquals(e.Data, _familyInfo))
         {
            return;
         }

         // The incoming family is cloned so that filling in its missing parts never changes the
         // publisher's object.
         var familyInfo = (MyFamily.Shared.FamilyInfo) e.Data.Clone();

         if (familyInfo.Union == null && familyInfo.FocusPerson != null)
         {
            familyInfo.Union = familyInfo.FocusPerson.GetPreferredRelationship();
         }

         if (familyInfo.Child == null)
         {
            familyInfo.Child = await GetDefaultChildAsync(familyInfo.Union);
         }

         if (familyInfo.Parents == null && familyInfo.FocusPerson != null)
         {
            familyInfo.Parents = familyInfo.FocusPerson.GetPreferredParents();
         }

         // A second clone goes into the cache. GetFamilyAsync then finds a focus person and
         // returns this family, filling only parts still missing, such as the union when the
         // person has no preferred one.
         _familyInfo = (MyFamily.Shared.FamilyInfo) familyInfo.Clone();

         var newFamilyInfo = await GetFamilyAsync();

         View.Update(newFamilyInfo);
      }

      /// <summary>
      /// Updates the mini-nav to show the person selected in the view.
      /// </summary>
      /// <param name="sender">Who sent the message.</param>
      /// <param name="e">What person selected.</param>
      [EventSubscription("PersonSelected", ThreadOption.UserInterface)]
      public async void HandlePersonSelected(object sender, EventArgs<Tuple<MyFamily.Shared.Interfaces.IPerson, Boolean>> e)
      {
         if (WorkItem.Status != WorkItemStatus.Active)
         {
               return;
         }

         // Selections raised by this presenter are skipped here, because
         // MiniNavPersonSelectedAsync has already updated the view.
         if (sender == this)
         {
            return;
         }

         // Clearing the cache first means a GetFamilyAsync call still running keeps its own result
         // rather than adopting a stale family. The new family is stored only once it is complete.
         _familyInfo = null;
         // Only the selected person is used. The boolean in the tuple does not affect the family
         // built here.
         var familyInfo = new MyFamily.Shared.FamilyInfo
                       {
                          FocusPerson = e.Data.Item1,
                          Union = e.Data.Item1.GetPreferredRelationship()
                       };
         familyInfo.Child = await GetDefaultChildAsync(familyInfo.Union);
         familyInfo.Parents = e.Data.Item1.GetPreferredParents();
         _familyInfo = familyInfo;

         var newFamilyInfo = await GetFamilyAsync();

         View.Update(newFamilyInfo);
      }

      /// <summary>
      /// Handles receiving the global refresh event.
      /// </summary>
      /// <param name="sender">The sender of the event.</param>
      /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
      [EventSubscription("GlobalRefresh", ThreadOption.UserInterface)]
      public async void OnGlobalRefresh(object sender, EventArgs e)
      {
         // The cache is cleared even while inactive, so the next activation or read rebuilds it
         // from the data service and root state.
         _familyInfo = null;

         if (WorkItem.Status != WorkItemStatus.Active)
         {
            return;
         }

         var familyInfo = await GetFamilyAsync();
         View.Update(familyInfo);
      }

      /// <summary>
      /// Handles the event when a person's name is changed.
      /// </summary>
      /// <param name="sender">The sender.</param>
      /// <param name="eventArgs">The <see cref="EventArgs"/> instance containing the event data.</param>
      [EventSubscription("PersonNameChanged", ThreadOption.UserInterface)]
      public async void OnPersonNameChanged(object sender, System.EventArgs eventArgs)
      {
         try
         {
            var familyInfo = await GetFamilyAsync();

            if (familyInfo?.FocusPerson != null)
            {
               // The returned family is the cached object. Replacing its focus person with a fresh
               // lookup by ID therefore also changes what View.Update receives, so it shows
               // current data.
               _familyInfo.FocusPerson = _dataManager.People.Get(familyInfo.FocusPerson.ID);
            }

            if (WorkItem.Status == WorkItemStatus.Active)
            {
               View.Update(familyInfo);
            }
         }
         catch (Exception)
         {
         }
      }

      /// <summary>
      /// Called when [person fact changed].
      /// </summary>
      /// <param name="sender">The sender.</param>
      /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
      [EventSubscription("FactChanged", ThreadOption.UserInterface)]
      public async void OnPersonFactChanged(object sender, EventArgs<MyFamily.Shared.Interfaces.IFact> e)
      {
         try
         {
            var familyInfo = await GetFamilyAsync();

            if (familyInfo?.FocusPerson != null)
            {
               // Same refresh as OnPersonNameChanged, triggered by any fact change. Exceptions
               // from the lookup or the view are swallowed.
               _familyInfo.FocusPerson = _dataManager.People.Get(familyInfo.FocusPerson.ID);
            }

            if (WorkItem.Status == WorkItemStatus.Active)
            {
               View.Update(familyInfo);
            }
         }
         catch (Exception)
         {
         }
      }

      /// <summary>
      /// Check if person is Home Person
      /// </summary>
      /// <param name="personSelected"></param>
      /// <returns><see cref="bool"/>.</returns>
      internal bool CheckIfHomePerson(MyFamily.Shared.Interfaces.IPerson personSelected)
      {
         return personSelected.ID == _dataManager.HomePerson;
      }

      internal async Task<bool> IsPathToHomePersonAsync(MyFamily.Shared.Interfaces.IPerson person)
      {
         try
         {
            var homePersonId = _dataManager.HomePerson;

            // The home person is treated as on the path to themselves, and no kinship calculation
            // is run.
            if (homePersonId.IsValid && homePersonId.Equals(person.ID))
            {
               return true;
            }

            // Lookups share one token source, so deactivation cancels every pending calculation at
            // once.
            _kinshipCts = _kinshipCts ?? new CancellationTokenSource();

            var kinship = await (_dataManager as DataManager).Kinship.CalculateKinshipAsync(homePersonId, person.ID,
                                                                                            _kinshipCts.Token);

            // The person counts as on the path when Kinship.IsAncestor accepts the calculated
            // kinship. Any exception, including cancellation or a data service that is not a
            // DataManager, yields false.
            return (_dataManager as DataManager).Kinship.IsAncestor(kinship);
         }
         catch
         {
            // ignore
         }

         return false;
      }

      /// <summary>
      /// Finds the person dialog.
      /// </summary>
      public async void FindPersonDialogAsync()
      {
         // The active work item is captured before the dialog work item is added, so it can be
         // reactivated once the dialog work item has run.
         var workItemActivationService = WorkItem.Services.Get<IWorkItemActivationService>() as WorkItemActivationService;
         var ActiveSubWorkItem = workItemActivationService.ActiveWorkItem;

         var workItem = WorkItem.WorkItems.AddNew<ControlledWorkItem<FindPersonDialogController>>();

         var family = await GetFamilyAsync();

         workItem.Controller.Person = family.FocusPerson;

         workItem.Run();

         ActiveSubWorkItem.Activate();

         // Selection moves only when the controller reports a person whose ID differs from the
         // current focus person.
         if ((workItem.Controller.Person != null) && (family.FocusPerson.ID != workItem.Controller.Person.ID))
         {
            MiniNavPersonSelectedAsync(workItem.Controller.Person);
         }
      }

      #region ProgramSettingsChanged
      /// <summary>
      /// Called the event is published for the Program Settings Changed.
      /// </summary>
      /// <param name="sender">The sender.</param>
      /// <param name="e">The e.</param>
      [EventSubscription("ProgramSettingsChanged", ThreadOption.UserInterface)]
      public void OnProgramSettingsChanged(object sender, EventArgs<ProgramSettingsInfoChanged.SettingsChanged> e)
      {
         View.PreferencesChanged(e.Data);
      }
      #endregion

      internal async void EditPersonAsync()
      {
         var familyInfo = await GetFamilyAsync();

         // The selection is awaited, so the EditPerson command runs only after the focus person
         // has been published and the view updated.
         await MiniNavPersonSelectedAsync(familyInfo.FocusPerson);
         WorkItem.Commands["EditPerson"].Execute();
      }

      internal bool IsReadOnly()
      {
         return _dataManager.IsReadOnly;
      }

      /// <summary>
      /// Activation and deactivation handlers are attached here and detached in OnTearingDown. Both
      /// sides must stay paired.
      /// </summary>
      public override void OnBuiltUp(string id)
      {
         WorkItem.Activated += WorkItem_Activated;
         WorkItem.Deactivating += WorkItemOnDeactivating;
      }

      private void WorkItemOnDeactivating(object sender, CancelEventArgs e)
      {
         // Pending kinship calculations are cancelled when the work item leaves. The source is
         // then disposed and nulled, so the next lookup creates a fresh one.
         _kinshipCts?.Cancel();
         _kinshipCts?.Dispose();
         _kinshipCts = null;
      }

      public override void OnTearingDown()
      {
         WorkItem.Activated -= WorkItem_Activated;
         WorkItem.Deactivating -= WorkItemOnDeactivating;
      }
   }
}
#pragma warning restore HAA0502 // Explicit new reference type allocation
