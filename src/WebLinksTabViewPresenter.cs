/*
 * The presenter backs a tab listing the web links of the person currently selected in the root
 * work item's state. It reloads its cached list from that person, then asks the view to redraw,
 * whenever the work item is activated, a global refresh arrives, or a web-link added, changed or
 * deleted event is received. Create, edit and remove either open a dialog or act directly, wrap
 * the change in a command object from WebLinkCommandCreator, and publish a global event on the
 * same topics this presenter subscribes to. The activation handler is attached in OnBuiltUp and
 * detached in OnTearingDown.
 */
using System;
using System.Collections.Generic;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;
using FTM;
using FTM.Shared;
using FTM.Shared.Commands;
using FTM.Data.Commands.CommandCreators;
using FTM.Data.Commands.WebLinks;
using MyFamily.Shared.Interfaces;
using Microsoft.Practices.SmartClient.Library;
using System.Windows.Forms;

namespace FTM.UI.Common
{
    public class WebLinksTabViewPresenter : Presenter<IWebLinksTabView>
    {
        /// <summary>
        /// Cached links of the selected person; stays null until UpdateWebLinks first sees a
        /// container.
        /// </summary>
        private IList<IWebLink> _webLinks;

        //Services
        [ServiceDependency]
        public IDataService DataService { get; set; }

        [EventPublication("WebLinkAdded", PublicationScope.Global)]
        public event EventHandler<EventArgs<IWebLink>> LinkAdded;

        [EventPublication("WebLinkChanged", PublicationScope.Global)]
        public event EventHandler<EventArgs<IWebLink>> LinkChanged;

        [EventPublication("WebLinkDeleted", PublicationScope.Global)]
        public event EventHandler<EventArgs<WebLinkData>> LinkDeleted;

        internal bool IsReadOnly
        {
            get { return DataService.IsReadOnly; }
        }

        internal IList<IWebLink> WebLinks
        {
            get { return _webLinks; }
        }

        internal bool HasWebLinks
        {
            get
            {
                // A list that is null and one that is empty both count as having no links.
                return _webLinks != null && _webLinks.Count > 0;
            }
        }

        /// <summary>
        /// Set by the added and changed handlers to the link just touched, and cleared by the
        /// delete handler when that link is the one removed.
        /// </summary>
        internal IWebLink CurrentWebLink { get; set; }


        public override void OnBuiltUp(string id)
        {
            // Paired with the removal in OnTearingDown, so activation stops triggering reloads
            // once the presenter is torn down.
            WorkItem.Activated += WorkItem_Activated;
            base.OnBuiltUp(id);
        }

        public override void OnTearingDown()
        {
            WorkItem.Activated -= WorkItem_Activated;
            base.OnTearingDown();
        }

        [EventSubscription("GlobalRefresh", ThreadOption.UserInterface)]
        public void OnGlobalRefresh(object sender, EventArgs args)
        {
            UpdateWebLinks(SelectedPerson as IWebLinkContainer);
        }

        [EventSubscription("ProgramSettingsChanged", ThreadOption.UserInterface)]
        public void OnProgramSettingsChanged(object sender, EventArgs<ProgramSettingsInfoChanged.SettingsChanged> args)
        {
            View.PreferencesChanged(args.Data);
        }      

        [EventSubscription("WebLinkAdded", ThreadOption.UserInterface)]
        public void HandleLinksAdded(object sender, EventArgs<IWebLink> args)
        {
            CurrentWebLink = args.Data;
            UpdateWebLinks(SelectedPerson as IWebLinkContainer);
        }

        [EventSubscription("WebLinkChanged", ThreadOption.UserInterface)]
        public void HandleLinksChanged(object sender, EventArgs<IWebLink> args)
        {
            CurrentWebLink = args.Data;
            UpdateWebLinks(SelectedPerson as IWebLinkContainer);
        }

        [EventSubscription("WebLinkDeleted", ThreadOption.UserInterface)]
        public void HandleLinksDeleted(object sender, EventArgs<WebLinkData> args)
        {
            // The delete event carries a WebLinkData rather than the IWebLink instance, so the
            // match is made by comparing IDs cast to int, not references.
            if (CurrentWebLink != null && (int)CurrentWebLink.ID == (int)args.Data.ID)
            {
                CurrentWebLink = null;
            }
            UpdateWebLinks(SelectedPerson as IWebLinkContainer);
        }

        private void OnWebLinkAdded(IWebLink webLink)
        {
            // With no subscribers the event field is null, so raising it unchecked would throw.
            if (LinkAdded != null)
            {
                LinkAdded(this, new EventArgs<IWebLink>(webLink));
            }
        }

        private void OnWebLinkChanged(IWebLink webLink)
        {
            if (LinkChanged != null)
            {
                LinkChanged(this, new EventArgs<IWebLink>(webLink));
            }
        }

        private void OnWebLinkDeleted(WebLinkData webLink)
        {
            if (LinkDeleted != null)
            {
                LinkDeleted(this, new EventArgs<WebLinkData>(webLink));
            }
        }     

        // Update WebLinks.
        internal void UpdateWebLinks(IWebLinkContainer container)
        {
            // When no person is selected, or the person is not a link container, the previous list
            // is kept, but the view is still told to refresh.
            if (container != null)
                _webLinks = container.WebLinks.GetAll();

            // Refresh the view list of web links.
            View.RefreshLinks();
        }

        internal void CreateWebLink()
        {
            if(SelectedPerson != null)
            {
                using (AddEditWebLinkDialog dlg = new AddEditWebLinkDialog())
                {
                    dlg.DialogTitle = String.Format(GlobalStrings.WebLinkAddDlgTitle, SelectedPerson.Name.ToString());

                    if (DialogResult.OK == dlg.ShowDialog())
                    {
                        // The command object brackets the change: it is created before the
                        // container call and disposed after it, even if Create throws.
                        using (var c = WebLinkCommandCreator.Create<CommandCreateWebLink>(SelectedPerson.ID, SelectedPerson.ToString()))
                        {
                            // If the person cannot hold links, the dialog's data is discarded and
                            // no event is raised.
                            if (SelectedPerson is IWebLinkContainer)
                            {
                                IWebLink link = (SelectedPerson as IWebLinkContainer).WebLinks.Create(dlg.WebLinkData);
                                OnWebLinkAdded(link);
                            }
                        }
                    }
                }
            }
        }

        internal void EditWebLink(IWebLink webLink)
        {
            if(SelectedPerson != null)
            {
                using (AddEditWebLinkDialog dlg = new AddEditWebLinkDialog())
                {
                    dlg.DialogTitle = String.Format(GlobalStrings.WebLinkEditDlgTitle, SelectedPerson.Name.ToString());
                    dlg.WebLink = webLink;

                    if (DialogResult.OK == dlg.ShowDialog())
                    {
                        using (var c = WebLinkCommandCreator.Create<CommandEditWebLink>(SelectedPerson.ID, SelectedPerson.Name.ToString()))
                        {
                            // WebLinkData is only read here; the changes are copied onto the
                            // existing link object instead of replacing it.
                            WebLinkData data = dlg.WebLinkData;
                            // Update the web link.
                            if (!webLink.Name.Equals(data.Name) || !webLink.URL.Equals(data.URL))
                            {
                                webLink.Name = data.Name;
                                webLink.URL = data.URL;
                                OnWebLinkChanged(webLink);
                            }
                        }
                    }
                }
            }               
        }

        internal void RemoveWebLink(IWebLink webLink)
        {
            if (SelectedPerson != null)
            {
                // Unlike create and edit, removal asks for no confirmation dialog.
                using (var c = WebLinkCommandCreator.Create<CommandDeleteWebLink>(SelectedPerson.ID, SelectedPerson.ToString()))
                {
                    if (SelectedPerson is IWebLinkContainer)
                    {
                        // Delete returns the removed link's data, which is published so handlers
                        // can match it by ID.
                        var removedLink = (SelectedPerson as IWebLinkContainer).WebLinks.Delete(webLink);
                        OnWebLinkDeleted(removedLink);
                    }
                }
            }
        }

        internal void GotoWebLink(IWebLink webLink)
        {
            // A null link, or one with a null or empty URL, is ignored rather than opened.
            if(webLink != null && !string.IsNullOrEmpty(webLink.URL))
            {
                Utils.OpenUrlInBrowser(webLink.URL);
            }
        }

        /// <summary>
        /// Evaluated on every access, so repeated use within one method re-reads state and queries
        /// the data service each time.
        /// </summary>
        internal IPerson SelectedPerson
        {
            get
            {
                // The state entry is used only for its ID; the person is re-fetched from
                // DataService.People, and null is returned if there is no data service or people
                // collection.
                IPerson person = (IPerson)WorkItem.RootWorkItem.State["SelectedPerson"];
                if (person != null)
                {
                    if (DataService != null && DataService.People != null)
                    {
                        return DataService.People.Get(person.ID);
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Activation reloads the list in case the selected person changed while the work item was
        /// inactive.
        /// </summary>
        private void WorkItem_Activated(object sender, System.EventArgs args)
        {
            // Refresh the list of links.
            UpdateWebLinks(SelectedPerson as IWebLinkContainer);
        }
    }
}
