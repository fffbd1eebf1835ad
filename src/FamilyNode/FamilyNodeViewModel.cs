/*
 * Backs one node of a family tree view. For a person, it builds a shortened display name, a
 * birth–death year string, and a photo or sex-based placeholder on thread-pool threads, and it
 * asks each enabled provider of the injected hint service for hint counts. Setting Person starts
 * all of this work. Each hint request holds the node only through a WeakReference and, when done,
 * goes to a per-provider callback that stores counts, picks an icon and raises change
 * notifications. The other members are bindable state such as position, selection, sticky notes
 * and group colours, while EventCommands supplies the shared routed commands the node's controls
 * raise.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using FTM.Services.Research;
using FTM.Shared;
using FTM.Shared.Controls.ImageProcessing;
using FTM.Shared.Navigation;
using FTM.Shared.Services;
using FTM.Shared.ViewModels;
using FTM.UI.Common.StickyNotes;
using MyFamily;
using MyFamily.Shared;
using MyFamily.Shared.Interfaces;
using WebServiceProxies.FamilySearch;
using Color = System.Windows.Media.Color;
using FontFamily = System.Drawing.FontFamily;

namespace FTM.UI.Common.FamilyNode
{
    /// <summary>
    /// There are two constructors. The full one wires the hint service, group colours and the
    /// FamilySearch command. The short one sets only the child id, the person and the tree icon, so
    /// it leaves _hintService null and no hints are ever requested.
    /// </summary>
    public class FamilyNodeViewModel : ViewModelBase
    {
        private bool _connected;
        /// <summary>
        /// Counts for the FenberaDotCom provider. They are written through RecordHints and
        /// TreeHints, and also directly by FenberaGetHintCallback.
        /// </summary>
        private int _recordHints;
        private int _treeHints;
        private string _toolTipTextFullName;
        private bool _showFamily;
        private string _personImage;
        private BitmapSource _personImage2;
        private string _personName;
        private string _personDate;
        private int _x;
        private int _y;
        private string _birthDate;
        private string _deathDate;
        private SelectionState _selectionState;
        private Image _viewTreeImage;
        private bool _isCropImage;
        private PersonID _childId;
        private SolidColorBrush _imageBackground;
        private ImageSource _fenberaHintImage;

        /// <summary>
        /// Null until first read; the getter then computes the value once from the person's unread
        /// sticky notes and caches it. _hasUnreadStickyNotes works the same way.
        /// </summary>
        private int? _stickyNoteCount;
        private int _familySearchRecordHints;
        private int _familySearchTreeHints;
        private string _familySearchHintToolTipText;
        private ImageSource _familySearchHintImage;
        private bool _isMatched;
        private int _findmypastRecordHints;
        private int _findmypastTreeHints;
        private ImageSource _findmypastHintImage;
        private bool? _hasUnreadStickyNotes;

        private readonly IHintService _hintService;
        private readonly Func<long, string> _personNameFunc;
        private List<IColorGroupInfo> _groupColors;
        private IColorGroupInfo _selectedGroupColor;
        private FamilyNodeToolTipViewModel _selectedGroupColorVM;

        public IStickyNoteWindowsService StickyNoteWindowsService { get; set; }

        public RelayCommand GetFsHintMatchedPerson { get; set; }
        public int Index { get; set; }

        /// <summary>
        /// Runs on a thread-pool thread, so every brush and bitmap is frozen before assignment; the
        /// UI thread can only read a WPF Freezable created elsewhere once it is frozen. A saved
        /// person (ID &gt; 0) with a photo always gets the photo, whatever the sex. Otherwise,
        /// female and male get tinted placeholders, and any other sex keeps the white background
        /// set first and gets the unknown silhouette.
        /// </summary>
        public async Task UpdatePersonImageAsync()
        {
            await Task.Run(() =>
            {
                var background = new SolidColorBrush {Color = Colors.White};
                background.Freeze();
                ImageBackground = background;
                if (_person.ID > 0 && _person.Photo != null)
                {
                    // Uses the stored thumbnail and loads the full media image only when there is
                    // no thumbnail.
                    var personMemoryPhoto = _person.Photo.Thumbnail ?? _person.Photo.GetMediaImage();
                    var myFamilyImage = personMemoryPhoto.ToBitmapSource();
                    myFamilyImage.Freeze();
                    PersonImage2 = myFamilyImage;
                    // Cropping is turned on only when the setting is on and the person has no
                    // saved crop. It is never turned off here; the Person setter resets it to
                    // false before this runs.
                    if (Settings.Default.CropImages && _person.PreferredMediaFileCrop == null)
                    {
                        IsCropImage = Settings.Default.CropImages;
                    }
                    return;
                }
                if (_person.Sex == Sex.Female)
                {
                    var myFamilyImage = GlobalResources.female_pink.ToBitmapSource();
                    myFamilyImage.Freeze();
                    PersonImage2 = myFamilyImage;
                    var femaleBackground = new SolidColorBrush { Color = Color.FromRgb(250, 230, 236) };
                    femaleBackground.Freeze();
                    ImageBackground = femaleBackground;
                    return;
                }
                if (_person.Sex == Sex.Male)
                {
                    var myFamilyImage = GlobalResources.male_blue.ToBitmapSource();
                    myFamilyImage.Freeze();
                    PersonImage2 = myFamilyImage;
                    var maleBackground = new SolidColorBrush { Color = Color.FromRgb(228, 236, 249) };
                    maleBackground.Freeze();
                    ImageBackground = maleBackground;
                    return;
                }
                var image = GlobalResources.silhouette_unknown.ToBitmapSource();
                image.Freeze();
                PersonImage2 = image;
            });
        }

        private IPerson _person;
        /// <summary>
        /// IsShowFamily needs both showMore and a saved person (ID &gt; 0). A negative ID marks a
        /// placeholder node shown in the AddNewNode state, and an ID of 0 gets neither.
        /// _hintService and SelectionState are assigned before Person because the Person setter
        /// reads both: one decides whether hints are requested, the other sets their priority.
        /// </summary>
        public FamilyNodeViewModel(IPerson person, bool connected, IHintService hintService, bool showMore, PersonID childId, List<IColorGroupInfo> nodeGroupColors, Func<long, string> personNameFunc = null)
        {
            _connected = connected;
            ShowStickyNotes = Settings.Default.ShowStickyNotes;
            _hintService = hintService;
            IsShowFamily = showMore && person.ID > 0;
            if (person.ID < 0)
            {
                SelectionState = SelectionState.AddNewNode;
            }
            ChildId = childId;
            Person = person;
            _viewTreeImage = GlobalResources.viewTree;
            _groupColors = nodeGroupColors;
            _personNameFunc = personNameFunc;
            // Built with _selectedGroupColor, which is still null at this point. The
            // SelectedGroupColor setter later writes into this object, so it has to exist before
            // that setter runs.
            SelectedGroupColorVM = new FamilyNodeToolTipViewModel(_selectedGroupColor, _personNameFunc);
            // Can execute only while IsMatched is true, that is, while the person has a preferred
            // Prefef_FSID fact. Running it re-requests FamilySearch hints.
            GetFsHintMatchedPerson = new RelayCommand(GetFsHintForce, CanGetFsHintMatchedCommand);
        }

        /// <summary>
        /// With no hint service, the Person setter stops after the image, text and match state.
        /// SelectedGroupColorVM and GetFsHintMatchedPerson stay null.
        /// </summary>
        public FamilyNodeViewModel(IPerson person, PersonID childId)
        {
            ChildId = childId;
            Person = person;
            _viewTreeImage = GlobalResources.viewTree;
        }

        public IPerson Person
        {
            get { return _person; }
            // The crop flag and background are reset synchronously. The image and text updates are
            // started without awaiting them, so their properties fill in later from other threads.
            // IsMatched is refreshed from the Prefef_FSID fact; if its value changes while a hint
            // service exists, its setter also requests FamilySearch hints.
            set
            {
                IsCropImage = false;
                _person = value;
                ImageBackground = new SolidColorBrush { Color = Colors.White };
                UpdatePersonImageAsync();
                UpdatePersonInfoAsync(_person);
                IsMatched = _person.Facts.GetPreferred(FactTypeID.Prefef_FSID) != null;
                if (_hintService == null)
                {
                    return;
                }

                // Starts one fire-and-forget request per enabled provider. The node is captured
                // only through a WeakReference, so a discarded node can be collected before its
                // hints return. The selection state read now fixes the priority of each request.
                foreach (var hintProvider in _hintService.EnabledHintProviders)
                {
                    Task.Run(() => GetHints(this._hintService, this._person, hintProvider, new WeakReference<FamilyNodeViewModel>(this), this.SelectionState == SelectionState.Selected));
                }
            }
        }

        /// <summary>
        /// The given name and the family name are each compressed separately with the value 54,
        /// then the joined name with 108, all using a 9-point generic serif font. The name comes
        /// from the parameter while the dates are read from _person; the Person setter passes
        /// _person, so both describe the same person there.
        /// </summary>
        public async Task UpdatePersonInfoAsync(IPerson person)
        {
            await Task.Run(() =>
            {
                IPersonName shortName = new PersonName(person.Name.GivenName, string.Empty, string.Empty);
                IPersonName shortName2 = new PersonName(string.Empty, person.Name.FamilyName, string.Empty);
                IPersonName personName = new PersonName(shortName.ToString(new CompressedPersonNameFormatInfo(new Font(FontFamily.GenericSerif, 9), 54)), shortName2.ToString(new CompressedPersonNameFormatInfo(new Font(FontFamily.GenericSerif, 9), 54)), person.Name.NameSuffix);
                ToolTipTextFullName = string.Format("{0} {1}", person.Name.GivenName, person.Name.FamilyName);
                PersonName = personName.ToString(new CompressedPersonNameFormatInfo(new Font(FontFamily.GenericSerif, 9), 108));
                // There are four outcomes. Both dates go through GetDateString2. Birth year 1850
                // alone gives "1850-". Death year 1910 alone gives "-1910". Neither date gives an
                // empty string.
                if (_person.Birth != null && _person.Death != null && _person.Birth.Date != null && _person.Death.Date != null)
                {
                    PersonDate = GetDateString2(_person.Birth.Date, _person.Death.Date);
                }
                else if (_person.Birth?.Date != null)
                {
                    PersonDate = GetDateString(_person.Birth.Date) + "-";
                }
                else if (_person.Death?.Date != null)
                {
                    PersonDate = "-" + GetDateString(_person.Death.Date);
                }
                else
                {
                    PersonDate = "";
                }
            });
        }

        /// <summary>
        /// Being async void, this method could pass no exception to a caller, so every exception
        /// from the request or the callback is caught and dropped, cancellation included. After the
        /// await, the node is reached only through TryGetTarget; a node already collected is
        /// skipped. The callback runs on whatever thread the await resumes on.
        /// </summary>
        private static async void GetHints(IHintService hintService, IPerson person, HintProvider hintProvider, WeakReference<FamilyNodeViewModel> nodeReference, bool isSelected)
        {
            try
            {
                HintPriority priority = isSelected ? HintPriority.High : HintPriority.Normal;
                var hint = await hintService.GetHintAsync(hintProvider, person, priority, HintRequestSource.FamilyNode, true);
                if (nodeReference.TryGetTarget(out FamilyNodeViewModel node))
                {
                    node.GetCallbackByHintProvider(hintProvider).Invoke(hint);
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Every provider needs a case here. An unlisted one throws ArgumentOutOfRangeException,
        /// which GetHints catches, so that provider's hints are silently never shown.
        /// </summary>
        private Action<Hint> GetCallbackByHintProvider(HintProvider hintProvider)
        {
            switch (hintProvider)
            {
                case HintProvider.FenberaDotCom:
                    return FenberaGetHintCallback;
                case HintProvider.FamilySearch:
                    return FamilySearchGetHintCallback;
                case HintProvider.Findmypast:
                    return FindmypastGetHintCallback;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void FindmypastGetHintCallback(Hint hint)
        {
        }

        /// <summary>
        /// A null hint resets both counts to zero. The counts go straight into the fields, and the
        /// icon is replaced only when the hint is a HintCount. The tooltip uses only the tree
        /// count: for example, one tree match selects the singular PossibleMatchCount format.
        /// </summary>
        private void FamilySearchGetHintCallback(Hint hint)
        {
            _familySearchRecordHints = hint?.RecordCount ?? 0;
            _familySearchTreeHints = hint?.TreeCount ?? 0;
            if (hint is HintCount hintCount)
            {
                FamilySearchHintImage = _hintService.GetHintProvider(HintProvider.FamilySearch).ResourceManager.GetBitmapSource(hintCount, Connected, HintRequestSource.FamilyNode) as ImageSource;
            }
            FamilySearchHintToolTipText = GetFsHintToolTipText();
            // Raised by hand because the count fields were written without going through their
            // setters.
            RaisePropertyChanged(nameof(FamilySearchHasHints));
        }

        /// <summary>
        /// Unlike FamilySearch, a null result leaves the earlier Fenbera counts and icon in place.
        /// The counts are written to the fields directly, so change notification is raised by hand
        /// below.
        /// </summary>
        private void FenberaGetHintCallback(Hint hint)
        {
            if (hint == null)
            {
                return;
            }
            _recordHints = hint.RecordCount;
            _treeHints = hint.TreeCount;
            if (hint is HintCount hintCount)
            {
                // If the hint is not a HintCount, the previous icon stays even though the counts
                // changed.
                FenberaHintImage = _hintService.GetHintProvider(HintProvider.FenberaDotCom).ResourceManager.GetBitmapSource(hintCount, Connected, HintRequestSource.FamilyNode) as ImageSource;                
            }
            RaisePropertyChanged(nameof(HintToolTipText));
            RaisePropertyChanged(nameof(HasHints));
        }

        /// <summary>
        /// A known year always wins: year 1850 returns "1850". A date with a day or month but no
        /// year returns an empty string, so partial dates never show. Only a date with none of the
        /// three reaches its text form. With isShortName set and more than five characters, that
        /// text is cut to its first four characters plus "...".
        /// </summary>
        private string GetDateString(IDate date, bool isShortName = false)
        {
            if (date.Year.HasValue)
            {
                return date.Year.ToString();
            }
            if (date.Day.HasValue || date.Month.HasValue)
            {
                return string.Empty;
            }
            if (isShortName && date.ToString().Length > 5)
            {
                return string.Format("{0}...", date.ToString().Substring(0, 4));
            }
            return date.ToString();
        }

        /// <summary>
        /// Only a side without a year is shortened; a side with a year returns the year anyway. The
        /// four branches therefore match calling GetDateString with isShortName set to "year
        /// missing" for each side. For example, birth year 1850 and a death with only a month gives
        /// "1850-".
        /// </summary>
        private string GetDateString2(IDate birth, IDate death)
        {
            if (birth.Year.HasValue && death.Year.HasValue)
            {
                return string.Format("{0}-{1}", GetDateString(birth), GetDateString(death));
            }
            if (!birth.Year.HasValue && death.Year.HasValue)
            {
                return string.Format("{0}-{1}", GetDateString(birth, true), GetDateString(death));
            }
            if (birth.Year.HasValue && !death.Year.HasValue)
            {
                return string.Format("{0}-{1}", GetDateString(birth), GetDateString(death, true));
            }
            return string.Format("{0}-{1}", GetDateString(birth, true), GetDateString(death, true));
        }

        /// <summary>
        /// There is no equality check, so every set raises HintToolTipText and HasHints, the two
        /// derived properties that read these counts. TreeHints behaves the same way.
        /// </summary>
        public int RecordHints
        {
            get => _recordHints;
            set
            {
                _recordHints = value;
                RaisePropertyChanged(nameof(HintToolTipText));
                RaisePropertyChanged(nameof(HasHints));
            }
        }

        public int TreeHints
        {
            get => _treeHints;
            set
            {
                _treeHints = value;
                RaisePropertyChanged(nameof(HintToolTipText));
                RaisePropertyChanged(nameof(HasHints));
            }
        }

        public bool HasHints => _recordHints + _treeHints > 0;

        /// <summary>
        /// Record text comes first, then tree text on a new line. The singular format is used only
        /// for exactly one, so 0 and 2 both take the plural form.
        /// </summary>
        public string HintToolTipText
        {
            get
            {
                var recordString = _recordHints == 1 ? string.Format(GlobalStrings.AutoSearchRecordsCount, _recordHints) : string.Format(GlobalStrings.AutoSearchRecordsCountMultiple, _recordHints);
                var treeString = _treeHints == 1 ? string.Format(GlobalStrings.AutoSearchTreesCount, _treeHints) : string.Format(GlobalStrings.AutoSearchTreesCountMultiple, _treeHints);
                return string.Format("{0}{1}{2}", recordString, Environment.NewLine, treeString);
            }
        }

        public ImageSource FenberaHintImage
        {
            get => _fenberaHintImage;
            set
            {
                if (_fenberaHintImage == value)
                {
                    return;
                }
                _fenberaHintImage = value;
                RaisePropertyChanged(nameof(FenberaHintImage));
            }
        }

        public int FamilySearchRecordHints
        {
            get => _familySearchRecordHints;
            set
            {
                _familySearchRecordHints = value;
                RaisePropertyChanged(nameof(FamilySearchHintToolTipText));
                RaisePropertyChanged(nameof(FamilySearchHasHints));
            }
        }

        public int FamilySearchTreeHints
        {
            get => _familySearchTreeHints;
            set
            {
                _familySearchTreeHints = value;
                RaisePropertyChanged(nameof(FamilySearchHintToolTipText));
                RaisePropertyChanged(nameof(FamilySearchHasHints));
            }
        }

        /// <summary>
        /// Needs a positive count, the ShowFamilySearchPossibleMatches setting and
        /// FamilySearchSecurity.IsLoggedIn. The last two are read on each get, but a binding
        /// re-reads them only when a count, the callback or IsMatched raises this property.
        /// </summary>
        public bool FamilySearchHasHints => (_familySearchRecordHints > 0 || _familySearchTreeHints > 0) && Settings.Default.ShowFamilySearchPossibleMatches && FamilySearchSecurity.IsLoggedIn;

        public string FamilySearchHintToolTipText
        {
            get => _familySearchHintToolTipText;
            set
            {
                if (_familySearchHintToolTipText != value)
                {
                    _familySearchHintToolTipText = value;
                    RaisePropertyChanged(nameof(FamilySearchHintToolTipText));
                }
            }
        }

        /// <summary>
        /// Only the tree count enters this text; the record count is stored but not shown.
        /// </summary>
        private string GetFsHintToolTipText()
        {
            return string.Format((_familySearchTreeHints == 1) ? GlobalStrings.PossibleMatchCount : GlobalStrings.PossibleMatchCountMultiple, _familySearchTreeHints);
        }

        public ImageSource FamilySearchHintImage
        {
            get => _familySearchHintImage;
            set
            {
                if (_familySearchHintImage == value)
                {
                    return;
                }
                _familySearchHintImage = value;
                RaisePropertyChanged(nameof(FamilySearchHintImage));
            }
        }

        public bool IsMatched
        {
            get => _isMatched;
            // Only a real change goes on. With a hint service present, it starts a FamilySearch
            // request, so a person whose match state differs from the previous one triggers a
            // fresh request.
            set
            {
                if (_isMatched == value)
                {
                    return;
                }
                _isMatched = value;
                RaisePropertyChanged(nameof(IsMatched));
                RaisePropertyChanged(nameof(FamilySearchHasHints));
                if (_hintService != null)
                {
                    GetFsHintForce();
                }
            }
        }

        /// <summary>
        /// Shows the fetching message right away, and FamilySearchGetHintCallback later replaces it
        /// with the count text. The request goes through GetHints like the others, so it also holds
        /// the node weakly and drops failures.
        /// </summary>
        private void GetFsHintForce()
        {
            FamilySearchHintToolTipText = GlobalStrings.FetchedFamilySearchHints;
            Task.Run(() => GetHints(this._hintService, this._person, HintProvider.FamilySearch, new WeakReference<FamilyNodeViewModel>(this), this.SelectionState == SelectionState.Selected));
        }

        private bool CanGetFsHintMatchedCommand() => IsMatched;

        public int FindmypastRecordHints
        {
            get => _findmypastRecordHints;
            set
            {
                _findmypastRecordHints = value;
                RaisePropertyChanged(nameof(FindmypastHintToolTipText));
                RaisePropertyChanged(nameof(FindmypastHasHints));
            }
        }

        public int FindmypastTreeHints
        {
            get => _findmypastTreeHints;
            set
            {
                _findmypastTreeHints = value;
                RaisePropertyChanged(nameof(FindmypastHintToolTipText));
                RaisePropertyChanged(nameof(FindmypastHasHints));
            }
        }

        public bool FindmypastHasHints => _findmypastRecordHints + _findmypastTreeHints > 0;

        /// <summary>
        /// Unlike the FamilySearch tooltip, this one counts records rather than trees. These counts
        /// change only through their setters.
        /// </summary>
        public string FindmypastHintToolTipText
        {
            get => string.Format(_findmypastRecordHints == 1 ? GlobalStrings.PossibleMatchCount : GlobalStrings.PossibleMatchCountMultiple, _findmypastRecordHints);
        }

        public ImageSource FindmypastHintImage
        {
            get => _findmypastHintImage;
            set
            {
                if (_findmypastHintImage == value)
                {
                    return;
                }
                _findmypastHintImage = value;
                RaisePropertyChanged(nameof(FindmypastHintImage));
            }
        }

        /// <summary>
        /// Changing this does not redraw hint icons already built. The new value is used only by
        /// the next hint callback, which passes it to GetBitmapSource.
        /// </summary>
        public bool Connected
        {
            get => _connected;
            set
            {
                if (_connected == value)
                {
                    return;
                }
                _connected = value;
                RaisePropertyChanged(nameof(Connected));
            }
        }

        public string ToolTipTextFullName
        {
            get => _toolTipTextFullName;
            set
            {
                _toolTipTextFullName = value;
                RaisePropertyChanged(nameof(ToolTipTextFullName));
            }
        }

        public bool IsShowFamily
        {
            get => _showFamily;
            set
            {
                _showFamily = value;
                RaisePropertyChanged(nameof(IsShowFamily));
            }
        }

        public string PersonImage
        {
            get => _personImage;
            set
            {
                _personImage = value;
                RaisePropertyChanged(nameof(PersonImage));
            }
        }

        public BitmapSource PersonImage2
        {
            get => _personImage2;
            set
            {
                _personImage2 = value;
                RaisePropertyChanged(nameof(PersonImage2));
            }
        }

        public string PersonName
        {
            get => _personName;
            set
            {
                _personName = value;
                RaisePropertyChanged(nameof(PersonName));
            }
        }

        public string PersonDate
        {
            get => _personDate;
            set
            {
                _personDate = value;
                RaisePropertyChanged(nameof(PersonDate));
            }
        }

        public int X
        {
            get => _x;
            set
            {
                if (_x == value)
                {
                    return;
                }
                _x = value;
                RaisePropertyChanged(nameof(X));
            }
        }

        public int Y
        {
            get => _y;
            set
            {
                if (_y == value)
                {
                    return;
                }
                _y = value;
                RaisePropertyChanged(nameof(Y));
            }
        }

        public string BirthDate
        {
            get => _birthDate;
            set
            {
                _birthDate = value;
                RaisePropertyChanged(nameof(BirthDate));
            }
        }

        public string DeathDate
        {
            get => _deathDate;
            set
            {
                _deathDate = value;
                RaisePropertyChanged(nameof(DeathDate));
            }
        }

        /// <summary>
        /// Read when hint requests start: Selected asks for HintPriority.High and every other state
        /// for Normal. Changing the state later does not affect requests already sent.
        /// </summary>
        public SelectionState SelectionState
        {
            get => _selectionState;
            set
            {
                _selectionState = value;
                RaisePropertyChanged(nameof(SelectionState));
            }
        }

        public Image ViewTreeImage
        {
            get => _viewTreeImage;
            set
            {
                _viewTreeImage = value;
                RaisePropertyChanged(nameof(ViewTreeImage));
            }
        }

        public bool IsCropImage
        {
            get => _isCropImage;
            set
            {
                _isCropImage = value;
                RaisePropertyChanged(nameof(IsCropImage));
            }
        }

        public PersonID ChildId
        {
            get => _childId;
            set
            {
                _childId = value;
                RaisePropertyChanged(nameof(ChildId));
            }
        }

        public SolidColorBrush ImageBackground
        {
            get => _imageBackground;
            set
            {
                _imageBackground = value;
                RaisePropertyChanged(nameof(ImageBackground));
            }
        }

        public int StickyNoteCount
        {
            // The first read asks the person for its unread sticky-note count (0 if it is not an
            // IStickyNoteContainer) and caches it. Assigning a new Person does not clear the
            // cache; only the setter replaces it.
            get => _stickyNoteCount ?? (_stickyNoteCount = (Person as IStickyNoteContainer)?.GetUnreadStickyNoteCount() ?? 0).Value;

            set
            {
                _stickyNoteCount = value;
                RaisePropertyChanged(nameof(StickyNoteCount));
            }
        }

        public bool ShowStickyNotes
        {
            // Stored through ViewModelBase's Get and Set, keyed by the property name, rather than
            // in a field of this class.
            get => Get<bool>(nameof(ShowStickyNotes));
            set => Set(value, nameof(ShowStickyNotes));
        }

        public bool HasUnreadStickyNotes
        {
            // Cached separately from StickyNoteCount, so setting either one leaves the other as it
            // was.
            get => (bool)(_hasUnreadStickyNotes ?? (_hasUnreadStickyNotes = ((Person as IStickyNoteContainer)?.GetUnreadStickyNoteCount() ?? 0) > 0));
            set
            {
                _hasUnreadStickyNotes = value;
                RaisePropertyChanged(nameof(HasUnreadStickyNotes));
            }
        }

        /// <summary>
        /// These return the shared routed commands from EventCommands; this view model does not
        /// handle them itself.
        /// </summary>
        public ICommand NodeClicked => EventCommands.NodeClicked;

        public ICommand ViewFamilyClicked => EventCommands.ViewFamilyClicked;

        public ICommand HintLeafClicked => EventCommands.HintLeafClicked;

        public ICommand NodeDoubleClicked => EventCommands.NodeDoubleClicked;

        public IEnumerable<IColorGroupInfo> GroupColors
        {
            get
            {
                return this._groupColors;
            }
            // Keeps a ToList copy, or null, then clears the selection. If a colour was selected,
            // clearing it also clears the tooltip view model's colour.
            set
            {
                this._groupColors = value?.ToList();
                RaisePropertyChanged("GroupColors");
                SelectedGroupColor = null;
            }
        }

        public IColorGroupInfo SelectedGroupColor
        {
            get
            {
                return this._selectedGroupColor;
            }
            // Mirrors the value into SelectedGroupColorVM so the tooltip follows the selection.
            // That view model must already exist, which the full constructor ensures.
            set
            {
                if (this._selectedGroupColor == value)
                {
                    return;
                }
                this._selectedGroupColor = value;
                RaisePropertyChanged(nameof(this.SelectedGroupColor));
                SelectedGroupColorVM.ColorGroupInfo = value;
            }
        }

        public FamilyNodeToolTipViewModel SelectedGroupColorVM
        {
            get
            {
                return this._selectedGroupColorVM;
            }
            set
            {
                if (this._selectedGroupColorVM == value)
                {
                    return;
                }
                this._selectedGroupColorVM = value;
                RaisePropertyChanged(nameof(this.SelectedGroupColorVM));
            }
        }

        public ICommand FamilySearchHintLeafClicked => EventCommands.FamilySearchHintLeafClicked;

        public ICommand FindmypastHintLeafClicked => EventCommands.FindmypastHintLeafClicked;
    }

    /// <summary>
    /// Each interaction has one static RoutedUICommand shared by every node. Because routed
    /// commands bubble up the element tree, a single CommandBinding on an ancestor can handle a
    /// command for all nodes. NodeRightClicked, FenberaLinkClicked and StickyNoteClicked are
    /// exposed only here, not through FamilyNodeViewModel.
    /// </summary>
    public class EventCommands
    {
        private static readonly RoutedUICommand nodeClicked = new RoutedUICommand("NodeClicked", "NodeClicked", typeof(EventCommands));
        private static readonly RoutedUICommand nodeRightClicked = new RoutedUICommand("NodeRightClicked", "NodeRightClicked", typeof(EventCommands));
        private static readonly RoutedUICommand viewFamilyClicked = new RoutedUICommand("ViewFamilyClicked", "ViewFamilyClicked", typeof(EventCommands));
        private static readonly RoutedUICommand hintLeafClicked = new RoutedUICommand("HintLeafClicked", "HintLeafClicked", typeof(EventCommands));
        private static readonly RoutedUICommand nodeDoubleClicked = new RoutedUICommand("NodeDoubleClicked", "NodeDoubleClicked", typeof(EventCommands));
        private static readonly RoutedUICommand familySearchHintLeafClicked = new RoutedUICommand("FamilySearchHintLeafClicked", "FamilySearchHintLeafClicked", typeof(EventCommands));
        private static readonly RoutedUICommand findmypastHintLeafClicked = new RoutedUICommand("FindmypastHintLeafClicked", "FindmypastHintLeafClicked", typeof(EventCommands));
        private static readonly RoutedUICommand fenberaLinkClicked = new RoutedUICommand("FenberaLinkClicked", "FenberaLinkClicked", typeof(EventCommands));
        private static readonly RoutedUICommand stickyNoteClicked = new RoutedUICommand("StickyNoteClicked", "StickyNoteClicked", typeof(EventCommands));

        public static RoutedUICommand NodeClicked => nodeClicked;

        public static RoutedUICommand NodeRightClicked => nodeRightClicked;

        public static RoutedUICommand ViewFamilyClicked => viewFamilyClicked;

        public static RoutedUICommand HintLeafClicked => hintLeafClicked;

        public static RoutedUICommand NodeDoubleClicked => nodeDoubleClicked;

        public static RoutedUICommand FamilySearchHintLeafClicked => familySearchHintLeafClicked;

        public static RoutedUICommand FindmypastHintLeafClicked => findmypastHintLeafClicked;

        public static RoutedUICommand FenberaLinkClicked => fenberaLinkClicked;

        public static RoutedUICommand StickyNoteClicked => stickyNoteClicked;
    }
}
