/*
 * Gathers summary statistics for the open family file and passes them to a dialog view. Activating
 * records the file name, resets every statistic to its not-loaded value, and calls
 * UpdateSummaryDisplay. That method shows the file's details and starts a background task that
 * runs eleven loaders in parallel. Each loader fills its own field and asks the view to refresh,
 * so the view reads the properties while values are still arriving. When all loaders finish, the
 * view is finalized and the date hash and people cache are cleared. Deactivating cancels the token
 * so that a load not yet started may not run.
 */
namespace FTM.UI.Common
{
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Microsoft.Practices.SmartClient.Library;
    using MyFamily.Shared;
    using MyFamily.Shared.Interfaces;
    using FTM.Data.DB;
    using FTM.Sources;

    public class FileStatisticsDialogPresenter : Presenter<IFileStatisticsDialog>
    {
        #region Fields

        private string _currentFtmFile;
        /// <summary>
        /// -1 marks every count here as not loaded yet. Activating restores it before each load, so
        /// the view can tell a loaded zero from a pending value.
        /// </summary>
        private int _personCount = -1;
        private int _marriageCount = -1;
        private int _surnameCount = -1;
        private int _generationCount = -1;
        private int _mediaCount = -1;
        private int _factCount = -1;
        private int _sourcesCount = -1;
        private int _sourceTemplateCount = -1;
        private int _citationsCount = -1;
        private int _placesCount = -1;
        /// <summary>
        /// Also starts at -1 as the not-loaded marker. LoadBirthdates overwrites it together with
        /// the two birth-date people below, which stay null until then.
        /// </summary>
        private double _averageLifespan = -1.0;
        private IPerson _earliestBirthdate;
        private IPerson _mostRecentBirthdate;
        /// <summary>
        /// Set in UpdateSummaryDisplay before LoadAllStatistics is queued, then read by every
        /// loader on worker threads.
        /// </summary>
        private IDataService _dbManager;
        #endregion

        #region Properties
        internal string CurrentFtmFile
        {
            get { return this._currentFtmFile; }
        }

        internal int PersonCount
        {
            get { return this._personCount; }
        }

        internal int SurnameCount
        {
            get { return this._surnameCount; }
        }

        internal int GenerationCount
        {
            get { return this._generationCount; }
        }

        internal int MarriageCount
        {
            get { return this._marriageCount; }
        }

        internal int PlacesCount
        {
            get { return this._placesCount; }
        }

        internal int SourcesCount
        {
            get { return this._sourcesCount; }
        }

        internal int SourceTemplateCount
        {
            get { return this._sourceTemplateCount; }
        }

        internal int CitationsCount
        {
            get { return this._citationsCount; }
        }


        internal int MediaCount
        {
            get { return this._mediaCount; }
        }

        internal int FactCount
        {
            get { return this._factCount; }
        }

        internal double AverageLifespan
        {
            get { return this._averageLifespan; }
        }

        internal IPerson EarliestBirthdate
        {
            get { return this._earliestBirthdate; }
        }

        internal IPerson MostRecentBirthdate
        {
            get { return this._mostRecentBirthdate; }
        }

        #endregion
        /// <summary>
        /// Replaced on activation once it has been cancelled. The token is only handed to StartNew, so
        /// it can stop LoadAllStatistics from starting, but it never interrupts loaders that are
        /// already running.
        /// </summary>
        private CancellationTokenSource _fileInfoTokenSource = new CancellationTokenSource();

        /// <summary>
        /// Stores the data service. Only when a file name is set does it show the file's details
        /// and queue LoadAllStatistics; with a null file name nothing is displayed or loaded.
        /// </summary>
        private void UpdateSummaryDisplay(IDataService dbManager)
        {
            this._dbManager = dbManager;
            if (this._currentFtmFile != null)
            {
                var fileInfo = new FileInfo(this._currentFtmFile);
                this._dbManager.People.Get(this._dbManager.HomePerson);
                this._dbManager.People.Get(this._dbManager.CurrentPerson);
                
                this.View.DisplayFileInfo(fileInfo);

                var token = this._fileInfoTokenSource.Token;
                // StartNew returns at once, and the dialog is filled in later by view calls made
                // from worker threads.
                Task.Factory.StartNew(this.LoadAllStatistics, token);
            }
        }

        /// <summary>
        /// Only cancels here; the source is replaced on the next Activating call.
        /// </summary>
        public void Deactivating()
        {
            this._fileInfoTokenSource.Cancel();
        }

        public void Activating(string fileName)
        {
            // A cancelled source cannot be reset, so after Deactivating it is disposed and a fresh
            // one is made. An uncancelled source is kept as it is.
            if (this._fileInfoTokenSource.IsCancellationRequested)
            {
                this._fileInfoTokenSource.Dispose();
                this._fileInfoTokenSource = new CancellationTokenSource();
            }
            this._currentFtmFile = fileName;
            // Resets every statistic before the new load, so values from the previous activation
            // are not shown while the loaders run.
            this._personCount = -1;
            this._marriageCount = -1;
            this._surnameCount = -1;
            this._generationCount = -1;
            this._sourcesCount = -1;
            this._sourceTemplateCount = -1;
            this._citationsCount = -1;
            this._mediaCount = -1;
            this._factCount = -1;
            this._placesCount = -1;
            this._earliestBirthdate = null;
            this._mostRecentBirthdate = null;
            this._averageLifespan = -1;
            // The service is fetched from the work item on each activation, and that instance is
            // the one the loaders use.
            var dbManager = this.WorkItem.Services.Get<IDataService>();
            this.UpdateSummaryDisplay(dbManager);
        }

        internal bool IsReadOnly()
        {
            var dbManager = this.WorkItem.Services.Get<IDataService>();
            return dbManager.IsReadOnly;
        }

        /// <summary>
        /// Loads all the statistics, using independent threads for each
        /// </summary>
        private void LoadAllStatistics()
        {
            // WaitAll blocks this background task until all eleven loaders finish. If any loader
            // throws, WaitAll raises an AggregateException and the finalizing steps below do not
            // run.
            Task.WaitAll(
                         Task.Factory.StartNew(this.LoadPersonCount, TaskCreationOptions.AttachedToParent),
                         Task.Factory.StartNew(this.LoadMarriageCount, TaskCreationOptions.AttachedToParent),
                         Task.Factory.StartNew(this.LoadGenerationCount, TaskCreationOptions.AttachedToParent),
                         Task.Factory.StartNew(this.LoadPlacesCount, TaskCreationOptions.AttachedToParent),
                         Task.Factory.StartNew(this.LoadMediaCount, TaskCreationOptions.AttachedToParent),
                         Task.Factory.StartNew(this.LoadFactCount, TaskCreationOptions.AttachedToParent),
                         Task.Factory.StartNew(this.LoadSourcesCount, TaskCreationOptions.AttachedToParent),
                         Task.Factory.StartNew(this.LoadSourceTemplateCount, TaskCreationOptions.AttachedToParent),
                         Task.Factory.StartNew(this.LoadCitationsCount, TaskCreationOptions.AttachedToParent),
                         Task.Factory.StartNew(this.LoadBirthdates, TaskCreationOptions.AttachedToParent),
                         Task.Factory.StartNew(this.LoadSurnameCount, TaskCreationOptions.AttachedToParent)
                        );
            // Runs only after every loader has written its field, so the view sees the complete
            // set. The date hash and, where People supports caching, the people cache are cleared
            // afterwards.
            View.FinalizeStatistics();
            DateExtensions.ClearDateHash();
            (_dbManager.People as ICaching)?.FlushCache(FlushOption.All);
        }

        private void LoadPersonCount()
        {
            // Each loader writes only its own field and then asks the view to refresh. The view
            // may therefore be called eleven times, in any order, from different threads.
            _personCount = _dbManager.People.Count;
            this.View.LoadFileStatistics();
        }

        private void LoadMarriageCount()
        {
            _marriageCount = _dbManager.MarriageCount;
            this.View.LoadFileStatistics();
        }

        private void LoadGenerationCount()
        {
            // Counts generations from the home person, which is looked up through the data service
            // and passed by ID.
            _generationCount = _dbManager.GetGenerationCount(_dbManager.People.Get(_dbManager.HomePerson).ID);
            this.View.LoadFileStatistics();
        }

        private void LoadPlacesCount()
        {
            _placesCount = _dbManager.Places.Count;
            this.View.LoadFileStatistics();
        }

        private void LoadMediaCount()
        {
            _mediaCount = _dbManager.Media.Count;
            this.View.LoadFileStatistics();
        }

        private void LoadFactCount()
        {
            _factCount = _dbManager.Facts.Count;
            this.View.LoadFileStatistics();
        }

        private void LoadSourcesCount()
        {
            _sourcesCount = _dbManager.MasterSources.Count;
            this.View.LoadFileStatistics();
        }


        private void LoadSourceTemplateCount()
        {
            // Set to 0 first, then replaced by the filtered count. The null-conditional chain
            // gives null, and so 0, when the data service is not a DataManager or has no NextDB.
            _sourceTemplateCount = 0;
            int? count = (_dbManager as FTM.Data.DataManager)?.NextDB?.DbMasterSourceManager.GetCountWithSourceTypeFilter(new[] { SourceType.SourceTemplate });
            _sourceTemplateCount = count ?? 0;
            this.View.LoadFileStatistics();
        }

        private void LoadCitationsCount()
        {
            _citationsCount = _dbManager.Citations.Count;
            this.View.LoadFileStatistics();
        }


        private void LoadBirthdates()
        {
            // Reads all three lifespan values from the data service as a DataManager, and
            // refreshes the view once after all three are set.
            _averageLifespan = (_dbManager as FTM.Data.DataManager).AverageLifespan;
            _earliestBirthdate = (_dbManager as FTM.Data.DataManager).EarliestBirthDate;
            _mostRecentBirthdate = (_dbManager as FTM.Data.DataManager).MostRecentBirthDate;
            this.View.LoadFileStatistics();
        }

        private void LoadSurnameCount()
        {
            _surnameCount = _dbManager.SurnameCount;
            this.View.LoadFileStatistics();
        }
    }
}
