/*
 * Holds the state and dialog hooks behind the main window. The constructor stores twenty injected
 * services, fixes some display strings, and creates a ReactiveUI Interaction for each question or
 * dialog the view has to answer. Each Interaction has an input and an output type, so the view
 * model can send data to the view, such as a file count or a list of failed files, and await its
 * reply. The bindable properties notify through RaiseAndSetIfChanged, and each menu property
 * builds a new helper from a localized title every time it is read.
 */
using System;
using System.Collections.Generic;
using ReactiveUI;
using ReactiveUI.Primitives;
using Gardavex.Common.Abstractions;
using PelneBex.Models.Abstractions;
using PelneBex.Models.Models;
using PelneBex.Models.Operations;
using Gardavex.Licensing.Abstractions;
using Gardavex.Licensing.Implementation;
using Gardavex.Sdk.Abstractions;
using Gardavex.Sdk.Models;
using Texts = Gardavex.Texts.Texts;

namespace PelneBex.Models.ViewModels;

public partial class MainWindowViewModel : ViewModelBase, IWorkModel, IFileOpenModel
{
  /// <summary>
  /// Services injected through the constructor; in the code shown they are assigned only there.
  /// </summary>
  private IUsers users;
  private ILicense license;
  private ILicenseCandidates licenseCandidates;
  private IOpenProcessMonitor openProcessMonitor;
  private TransformFactory transform;
  private IEzAppContext appContext;
  private IGardavexDataStore dataStore;
  private TimeProvider timeProvider;
  private IBuildUtc buildUtc;
  private IClientServer clientServer;
  private IXfApiFactory apiFactory;
  private IFileShellOpen fileShellOpen;
  private IEzVersion ezVersion;
  private IVisualTheme visualTheme;
  private IDesign design;
  private IUIThread uiThread;
  private Inactivity inactivity;
  private LicenseBlurb licenseBlurb;
  private IAppLocation appLocation;
  private IModelPlatform platform;

  /// <summary>
  /// Backs PermilleWorkDone, which counts in thousandths, so the starting value of 1000 means the
  /// work is complete.
  /// </summary>
  private int receivedWorkDone = 1000;
  private string receivedWorkPath = string.Empty;
  private string receivedWorkText = string.Empty;
  private int receivedMaxCount = -1;
  private bool? mainWindowActive = true;
  private string clipboard = string.Empty;
  private string themeLight;
  private string themeDark;
  private string themeSystem;
  private bool? machineHasBeenIdle = true;
  private string passwordEntered = string.Empty;
  private TimeSpan workDelta = TimeSpan.Zero;
  private IList<string> currentOpenFilenames;
  private string currentOperation;
  private string openFilesRemainText;
  private string pasteText;
  private string? _lastClipboardText;
  private string[]? _lastClipboardFiles;
  private bool _checkingClipboard;
  private readonly Interaction<RxVoid, string> _pasteQuery;
  private readonly Interaction<RxVoid, string[]> _chooseItemsQuery;
  private readonly int _manyFilesThreshold = 25;
  /// <summary>
  /// Backs MainWindowActive; as a nullable bool it holds null until the property is first set.
  /// </summary>
  private bool? isMainWindowActive;
  private bool? debugEnabled;
  private int workTicker;

  public MainWindowViewModel(
    IUsers users,
    ILicense license,
    ILicenseCandidates licenseCandidates,
    IOpenProcessMonitor openProcessMonitor,
    TransformFactory transform,
    IEzAppContext appContext,
    IGardavexDataStore dataStore,
    TimeProvider timeProvider,
    IBuildUtc buildUtc,
    IClientServer clientServer,
    IXfApiFactory xfApiFactory,
    IFileShellOpen fileShellOpen,
    IEzVersion ezVersion,
    IVisualTheme visualTheme,
    IDesign design,
    IUIThread uiThread,
    Inactivity inactivity,
    LicenseBlurb licenseBlurb,
    IAppLocation appLocation,
    IModelPlatform platform)
  {
    this.users = users;
    this.license = license;
    this.licenseCandidates = licenseCandidates;
    this.openProcessMonitor = openProcessMonitor;
    this.transform = transform;
    this.appContext = appContext;
    this.dataStore = dataStore;
    this.timeProvider = timeProvider;
    this.buildUtc = buildUtc;
    this.clientServer = clientServer;
    this.apiFactory = xfApiFactory;
    this.fileShellOpen = fileShellOpen;
    this.ezVersion = ezVersion;
    this.visualTheme = visualTheme;
    this.design = design;
    this.uiThread = uiThread;
    this.inactivity = inactivity;
    this.licenseBlurb = licenseBlurb;
    this.appLocation = appLocation;
    this.platform = platform;

    // IsDebug has only a getter, so the build flag is read once here and stays fixed for the life
    // of this view model.
    IsDebug = buildUtc.IsDebugBuild;

    // The theme labels are copied from Texts when the view model is built, so they hold the text
    // in effect at that moment.
    themeLight = Texts.ThemeLight;
    themeDark = Texts.ThemeDark;
    themeSystem = Texts.ThemeSystem;

    // In the designer, two placeholder names give the preview a filled list; at run time the list
    // starts empty.
    currentOpenFilenames = design.IsInDesignMode ? ["One", "Two"] : [];
    currentOperation = string.Empty;
    // The label starts at a count of zero, which matches the empty runtime list above.
    openFilesRemainText = Texts.FilesOpen(0);

    // Sends the files that stayed open to the view and expects no result back. If ReactiveUI
    // raises an Interaction that has no registered handler, it throws
    // UnhandledInteractionException, so the view must register its handlers before any of these
    // are used.
    FilesRemainOpenInteraction = new Interaction<FailedOpenFile[], RxVoid>();

    pasteText = Texts.MenuPaste;
    _lastClipboardText = string.Empty;
    _lastClipboardFiles = [];

    AboutWindowInteraction = new Interaction<RxVoid, RxVoid>();

    AddPasswordInteraction = new Interaction<string, bool>();
    ChangePasswordInteraction = new Interaction<RxVoid, RxVoid>();
    ChangeEmailInteraction = new Interaction<RxVoid, RxVoid>();
    EnterLicenseInteraction = new Interaction<RxVoid, string>();
    ClearPasswordsInteraction = new Interaction<RxVoid, RxVoid>();
    ClearRecentInteraction = new Interaction<RxVoid, bool>();
    ConfirmWipeInteraction = new Interaction<RxVoid, bool>();
    // Takes a file count and returns the user's choice of whether to continue.
    ConfirmManyFilesInteraction = new Interaction<int, bool>();
    ConfirmPasteDirectoryInteraction = new Interaction<RxVoid, bool>();
    CreateUserInteraction = new Interaction<RxVoid, RxVoid>();
    DownloadFreeTrialInteraction = new Interaction<RxVoid, bool?>();
    ImportPrivateKeysInteraction = new Interaction<RxVoid, RxVoid>();
    EncryptDecryptTextInteraction = new Interaction<RxVoid, RxVoid>();
    // The view answers this one with credentials, not just a yes or no.
    EncryptCopyForInteraction = new Interaction<RxVoid, XfCredentials>();
    ExpiresSoonInfoInteraction = new Interaction<DateTime, bool>();
    ExpiredCheckInteraction = new Interaction<string, bool?>();
    FeatureNotFreeInteraction = new Interaction<RxVoid, RxVoid>();
    LicenseInteraction = new Interaction<RxVoid, RxVoid>();
    LaunchLicensePageInteraction = new Interaction<RxVoid, bool>();
    IsControlKeyDownInteraction = new Interaction<RxVoid, bool>();

    // These two are private readonly fields rather than public properties, so they can only be
    // used inside this class and cannot be replaced after construction.
    _pasteQuery = new Interaction<RxVoid, string>();
    SuggestPasswordInteraction = new Interaction<RxVoid, RxVoid>();
    CreateSecretSharesInteraction = new Interaction<RxVoid, Slip39>();
    ShowSecretSharesInteraction = new Interaction<Slip39, RxVoid>();
    CombineSecretSharesInteraction = new Interaction<RxVoid, RxVoid>();
    _chooseItemsQuery = new Interaction<RxVoid, string[]>();
    SelectFilesInteraction = new Interaction<StorageSelectionOptions, string[]>();
    SelectDestinationFolderInteraction = new Interaction<StorageSelectionOptions, string[]>();
    SelectFolderInteraction = new Interaction<StorageSelectionOptions, string[]>();
    RenamedFilesInteraction = new Interaction<string, RxVoid>();
    ReEncryptionDestinationWarningInteraction = new Interaction<string[], bool>();
    SaveAsInteraction = new Interaction<StorageSelectionOptions, string>();

    UpdateCheckInteraction = new Interaction<RxVoid, RxVoid>();
    // The tuple carries three named strings so the view can show both versions and a download
    // location in one dialog.
    CliVersionMismatchInteraction = new Interaction<(string CliVersion, string Version, string DownloadUrl), bool>();
    ReleaseNotesInteraction = new Interaction<RxVoid, bool>();
    RequestReviewInteraction = new Interaction<RxVoid, bool>();
    RemovableDriveWarningInteraction = new Interaction<RxVoid, bool>();
    YubiKeyInteraction = new Interaction<RxVoid, RxVoid>();

    MixedTypeFilesWarningInteraction = new Interaction<RxVoid, bool>();

    ZeroLengthWarningInteraction = new Interaction<string[], bool>();

    // Passes a string to the view and expects nothing back.
    CancelInteraction = new Interaction<string, RxVoid>();
  }

  public bool IsDebug { get; }

  public bool? MainWindowActive
  {
    get => isMainWindowActive;
    // RaiseAndSetIfChanged writes the field and raises PropertyChanged only when the new value
    // differs, so setting the same value again triggers no updates.
    set => this.RaiseAndSetIfChanged(ref isMainWindowActive, value);
  }

  /// <summary>
  /// These are expression-bodied properties, so each read calls CreateMenuHelper again instead of
  /// returning a cached helper.
  /// </summary>
  public IMenuHelper FileMenu => CreateMenuHelper(Texts.MenuFile);
  public IMenuHelper EditMenu => CreateMenuHelper(Texts.MenuEdit);
  public IMenuHelper UserMenu => CreateMenuHelper(Texts.MenuUser);
  public IMenuHelper HelpMenu => CreateMenuHelper(Texts.MenuHelp);
  public IMenuHelper OpenRecentMenu => CreateMenuHelper(Texts.MenuOpenRecent);

  public bool? IsDebugEnabled { get => debugEnabled; set => this.RaiseAndSetIfChanged(ref debugEnabled, value); }

  /// <summary>
  /// Progress in thousandths: for example, 250 means a quarter done and 1000 means finished.
  /// </summary>
  public int PermilleWorkDone { get => receivedWorkDone; set => this.RaiseAndSetIfChanged(ref receivedWorkDone, value); }

  /// <summary>
  /// Notifies on every change of value, so bound views refresh each time the counter moves.
  /// </summary>
  public int WorkTicker { get => workTicker; set => this.RaiseAndSetIfChanged(ref workTicker, value); }
}
