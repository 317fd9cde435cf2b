/*
 * Revit add-in entry point: OnStartup reads the plugin's config to pick a service environment and
 * sets up logging. It then creates the Revit external events and three Chromium-hosted dockable
 * panes, maps Revit's language to a UI code, and loads translations online or offline. Finally it
 * hooks document and dialog events, builds the ribbon and checks versions against the service.
 * Shared state lives mostly in static properties, which is how commands, panes and handlers reach
 * the service, managers, panes and events. Message boxes are raised as external events. OnShutdown
 * releases the licence, logs out and flushes the log.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using CefSharp;
using CefSharp.Wpf;
using Lanlavik.Revit.LannoVik.Chromium;
using Lanlavik.Revit.LannoVik.Components;
using Lanlavik.Revit.LannoVik.Db;
using Lanlavik.Revit.LannoVik.EventHandlers;
using Lanlavik.Revit.LannoVik.Forms;
using Lanlavik.Revit.LannoVik.Managers;
using Lanlavik.Revit.LannoVik.Model;
using Lanlavik.Revit.LannoVik.Properties;
using Lanlavik.Revit.LannoVik.Services;
using Lanlavik.Revit.LannoVik.Services.Responses;
using TortaDex.Revit.Logging;
using Serilog;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;
using System.Resources;
using System.Runtime.InteropServices;
using Xbim.Common.Configuration;
using Xbim.IO.Esent;

namespace Lanlavik.Revit.LannoVik
{
    // Properties.Resources, not the top-level namespace Resources (Resources.Strings) that would hide it.
    using Resources = Lanlavik.Revit.LannoVik.Properties.Resources;

    [Autodesk.Revit.Attributes.Transaction(TransactionMode.Manual)]
    [Autodesk.Revit.Attributes.Regeneration(RegenerationOption.Manual)]

    public class Application : IExternalApplication
    {
        #region DIIMPORT
        /// <summary>
        /// Win32 imports that FocusRevit uses to read the current foreground window and to move the
        /// foreground to another window handle.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);
        #endregion

        #region PROPERTIES
        /// <summary>
        /// Stored at the start of OnStartup; it and the static buttons, panes and windows below are
        /// null until OnStartup has reached the step that creates them.
        /// </summary>
        public static UIControlledApplication UIApplication { get; private set; }
        /// <summary>
        /// Each button is created in SetupRibbonPanel; afterwards UpdateToolbarButtons and
        /// DisablePaidFeatures change only their Visible and Enabled flags, never recreate them.
        /// </summary>
        public static PushButton LoginButton { get; private set; }
        public static PushButton LogoutButton { get; private set; }
        public static PushButton AnnotatorButton { get; private set; }
        public static PushButton VisualizeButton { get; private set; }
        public static PushButton ExportButton { get; private set; }
        public static PushButton LicenseButton { get; private set; }
        public static PushButton InfoButton { get; private set; }
        public static PushButton HelpButton { get; private set; }
        public static PushButton GuideButton { get; private set; }
        public static PushButton SettingsButton { get; private set; }
        /// <summary>
        /// Assigned only inside the AllowTestButton branch of SetupRibbonPanel; when that branch is
        /// skipped it stays null.
        /// </summary>
        public static PushButton TestButton { get; private set; }
        /// <summary>
        /// Created and configured in SetupChromiumDockablePanes; the document, view and
        /// frame-visibility handlers dereference these panes, so they must exist before those
        /// handlers are attached.
        /// </summary>
        public static ChromiumDockablePane AnnotatorDockablePane { get; private set; }
        public static ChromiumDockablePane VisualizerDockablePane { get; private set; }
        public static ChromiumDockablePane UtilityDockablePane { get; private set; }
        /// <summary>
        /// Created by SetupChromiumWindows; closing a window only hides it through
        /// OnChromiumWindowClosing, so the same instances stay usable for the whole session.
        /// </summary>
        public static ChromiumWindow EbkpGuideWindow { get; set; }
        public static ChromiumWindow LoginWindow { get; set; }
        public static string ApplicationName { get; private set; }
        /// <summary>
        /// Full path of the plugin DLL; the ribbon buttons name it as their command assembly, the
        /// icon paths start from its folder, and SetupEnvironment opens the .config file that sits
        /// beside it.
        /// </summary>
        public static string AssemblyPath { get { return typeof(Application).Assembly.Location; } }
        public static string PluginFolder { get { return Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location); } }
        public static string PluginVersion { get { return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString(); } }
        /// <summary>
        /// Built by plain string concatenation with no separator added, so the resource value has
        /// to begin with a path separator for the file to land inside the plugin folder.
        /// </summary>
        public static string SharedParameterFile { get { return Application.PluginFolder + Resources.SharedParameterFile; } }
        /// <summary>
        /// Created once in OnStartup before anything reads IsAuthenticated or asks for plugin
        /// versions.
        /// </summary>
        public static LanlavikService LanlavikService { get; private set; }
        public static bool AllowGlobalMapping { get; set; }
        public static bool AllowTestButton { get; set; }
        /// <summary>
        /// SetupEnvironment only ever sets this to true from the config; nothing in this class sets
        /// it back to false.
        /// </summary>
        public static bool UsePreLogin { get; set; }


        public static Dictionary<string, Definition> LanlavikParameterDefinitions { get; set; } = new Dictionary<string, Definition>();
        /// <summary>
        /// Instance property, unlike its neighbours: SetupEnvironment sets it on the instance Revit
        /// starts, and IsInternetConnectionAvailable reads it from that same instance later in
        /// OnStartup.
        /// </summary>
        public bool BypassInternetCheck { get; set; }
        /// <summary>
        /// Revit's own UI language, taken from the controlled application at startup and mapped to
        /// RevitUILanguageCode in OnStartup.
        /// </summary>
        public static LanguageType LanguageType { get; private set; }
        public static string RevitUILanguageCode { get; private set; }

        /// <summary>
        /// Set by the Attach methods and cleared by the Detach methods; the document created and
        /// closed handlers clear them, so callers have to check for null.
        /// </summary>
        public static Managers.AnnotationManager AnnotationManager { get; protected set; }
        public static Managers.IfcExportManager IfcExportManager { get; protected set; }
        /// <summary>
        /// Holds the single loader form shown by BlockUI; UnblockUI disposes it and sets it back to
        /// null.
        /// </summary>
        public static LoaderForm Loader { get; protected set; }
        public static View3D Annotator3DView { get; set; }
        public static bool IsAuthenticated
        {
            // Authentication here means only that the service holds a current user.
            // LanlavikService must already exist, which OnStartup ensures before the ribbon first
            // reads this.
            get { return LanlavikService.CurrentUser.NotNull(); }
        }
        /// <summary>
        /// Starts as InvalidElementId so code can tell that no view has been recorded yet.
        /// </summary>
        public static ElementId LastActiveViewID { get; set; } = ElementId.InvalidElementId;
        public static List<ElementId> LastUsedViews { get; set; } = new List<ElementId>();
        /// <summary>
        /// True from the first line of OnStartup until its last; if startup throws part way it
        /// stays true.
        /// </summary>
        public static bool StartupInProgress { get; private set; }
        /// <summary>
        /// Result of TranslationManager.Load in OnStartup; it decides whether the login button is
        /// enabled, both at ribbon creation and in UpdateToolbarButtons.
        /// </summary>
        public static bool TranslationsLoaded { get; private set; }
        #endregion

        #region EXTERNAL EVENTS
        /// <summary>
        /// Replaced on every SetupLogging call, so after startup it is the logger built for the
        /// environment chosen by the config.
        /// </summary>
        public static ILogger Logger { get; private set; }

        /// <summary>
        /// Each handler below is paired with an ExternalEvent created from it in
        /// SetupExternalEvents. Raising the event asks Revit to run the handler later in a context
        /// where API calls are allowed, which code such as browser callbacks does not have.
        /// </summary>
        public static LaunchAnnotatorEventHandler LaunchAnnotatorHandler { get; protected set; }
        public static ExternalEvent LaunchAnnotatorEvent { get; protected set; }
        public static AnnotateObjectsEventHandler AnnotateObjectsHandler { get; protected set; }
        public static ExternalEvent AnnotateObjectsEvent { get; protected set; }

        public static IfcExportLauncherEventHandler IfcExportLauncherHandler { get; protected set; }
        public static ExternalEvent IfcExportLauncherEvent { get; protected set; }
        public static IfcElementSelectEventHandler IfcElementSelectHandler { get; protected set; }
        public static ExternalEvent IfcElementSelectEvent { get; protected set; }

        public static TerminateAnnotatorEventHandler TerminateAnnotatorHandler { get; protected set; }
        public static ExternalEvent TerminateAnnotatorEvent { get; protected set; }
        public static IsolationEventHandler IsolationHandler { get; protected set; }
        public static ExternalEvent IsolationEvent { get; protected set; }
        public static Managers.VisualisationManager VisualisationManager { get; protected set; }
        public static VisualizationEventHandler VisualizationHandler { get; protected set; }
        public static ExternalEvent VisualizationEvent { get; protected set; }
        public static TerminateDockablePaneEventHandler TerminateDockablePaneHandler { get; protected set; }
        public static ExternalEvent TerminateDockablePaneEvent { get; protected set; }
        /// <summary>
        /// The Show* methods configure this handler's message through its static Configure method
        /// and then raise MessageBoxEvent.
        /// </summary>
        public static MessageBoxEventHandler MessageBoxHandler { get; protected set; }
        public static ExternalEvent MessageBoxEvent { get; protected set; }
        #endregion

        #region IExternalApplication Members
        public Result OnStartup(UIControlledApplication application)
        {
            // Set before any other step so code triggered during startup can tell that
            // initialisation is still running.
            StartupInProgress = true;
            UIApplication = application;
            ApplicationName = TranslationManager.ApplicationName;
            LanguageType = application.ControlledApplication.Language;

            // Hooked before any other setup so later loads whose names this resolver recognises
            // can already be served from the plugin folder.
            AppDomain.CurrentDomain.AssemblyResolve += OnCurrentDomainAssemblyResolve;

            // First call gives Logger a value so SetupEnvironment can write its log lines; it
            // still uses whatever Constants.Environment held before the config was read.
            SetupLogging(application.ControlledApplication.VersionName);
            SetupEnvironment();
            // Again, now that the configuration has selected the environment
            SetupLogging(application.ControlledApplication.VersionName);
            // Must run before any Show* call: the unsupported-language branch and the offline
            // branch below both raise MessageBoxEvent, which is only created here.
            SetupExternalEvents();
            // The panes have to exist before the document event handlers are attached further
            // down, because those handlers call into all three panes.
            SetupChromiumDockablePanes(application);

            Logger.Information("[STARTUP] {ApplicationName}:{PluginVersion} using {LanguageType}, Revit {Version}, {VersionBuild}",
                ApplicationName, PluginVersion, LanguageType.ToString(), application.ControlledApplication.VersionName, application.ControlledApplication.VersionBuild);

            // German, French and Italian map to de, fr and it; both English variants map to en.
            // Any other Revit language, for example Spanish, also falls back to en and queues an
            // information message through the message-box event.
            switch (LanguageType)
            {
                // Convert Revit language key to supported Lanlavik UI language keys
                case LanguageType.German:
                    RevitUILanguageCode = "de";
                    break;
                case LanguageType.French:
                    RevitUILanguageCode = "fr";
                    break;
                case LanguageType.Italian:
                    RevitUILanguageCode = "it";
                    break;
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    RevitUILanguageCode = "en";
                    break;
                default:
                    RevitUILanguageCode = "en";
                    ShowMessage($"Revit language '{LanguageType}' is currently not supported by the plugin '{ApplicationName}'. Feel free to contact the developers to support more languages.", MessageSender.Settings);
                    break;
            }
            Logger.Information("[STARTUP] {ApplicationName} using '{RevitUILanguageCode}' as UI language", ApplicationName, RevitUILanguageCode);
            Logger.Information("[STARTUP] LanlavikServiceEnvironment is: {Environment}", Constants.Environment.ToString());
            
            // Created before the internet check and the ribbon, since IsAuthenticated and
            // CheckRevitVersion both dereference the service.
            LanlavikService = new LanlavikService();
            LanlavikService.GetRuntimeLanguage();

            // With a connection the online translation load is tried and only its outcome is
            // logged; without one the offline load runs and an error message is queued for the
            // user.
            if (this.IsInternetConnectionAvailable())
            {
                TranslationsLoaded = TranslationManager.Load(false);
                if (TranslationsLoaded)
                {
                    Logger.Information("[STARTUP] Initial translations loaded");
                }
                else
                {
                    Logger.Error("[STARTUP] Error loading initial translations, see logs above");
                }

            }
            else
            {
                // TranslationsLoaded still records the offline load's result, so the login button
                // can be enabled even without internet if that load succeeds.
                TranslationsLoaded = TranslationManager.Load(true);
                Logger.Error("[STARTUP] Internet not available, application initialized offline");
                ShowError(TranslationManager.MessageInternetConnectionNotAvailable, MessageSender.Startup);
            }

            // Subscribed only after the panes exist, because the document handlers reload and hide
            // all three panes.
            application.DialogBoxShowing += OnRevitDialogBoxShowing;
            application.ControlledApplication.FailuresProcessing += OnControlledApplicationFailuresProcessing;
            application.ControlledApplication.DocumentCreated += OnControlledApplicationDocumentCreated;
            application.ControlledApplication.DocumentOpened += OnControlledApplicationDocumentOpened;
            application.ControlledApplication.DocumentClosed += OnControlledApplicationDocumentClosed;

            // Built after translations are loaded, because every button title and tool tip comes
            // from TranslationManager and the login button's Enabled flag reads
            // TranslationsLoaded.
            SetupRibbonPanel(UIApplication);
            SetupChromiumWindows();
            // Runs after the ribbon so a slow or failing service call cannot stop the buttons from
            // appearing; any warning it produces is queued like the other messages.
            CheckRevitVersion();

            //https://github.com/xBimTeam/XbimBasicApp/blob/master/XbimBasicApp/XbimBasicApp/Program.cs
            XbimServices.Current.ConfigureServices(s => s.AddXbimToolkit(opt => opt.AddEsentModel()));

            Logger.Information("[STARTUP] {ApplicationName} initialized", ApplicationName);
            // Cleared only on the successful path, directly before reporting success to Revit.
            StartupInProgress = false;
            return Result.Succeeded;
        }

        public Result OnShutdown(UIControlledApplication application)
        {
            // The licence is released and the user logged out only when a user is present;
            // otherwise shutdown only detaches events and flushes the log.
            Logger.Information("[SHUTDOWN] Initiating shutdown");
            if (IsAuthenticated)
            {
                ReleaseCustomerLicenseResponse response = LanlavikService.ReleaseCustomerLicense(true);
                // A null response passes this test silently; only an explicit Success of false
                // shows the error, with the true argument passed on to ShowError.
                if (response?.Success == false)
                {
                    response.ShowError(true);
                }
                Logger.Information("[SHUTDOWN] Cached license released");

                // Logout goes through the login window's JavaScript API, so LoginWindow must still
                // exist; it is created during startup and only ever hidden.
                LoginWindow.JsApiCommon.Logout();
            }

            application.ControlledApplication.DocumentCreated -= OnControlledApplicationDocumentCreated;
            application.ControlledApplication.DocumentOpened -= OnControlledApplicationDocumentOpened;

            // Flushed last so every entry written above, including the licence release, reaches
            // the log sinks.
            Logging.CloseAndFlush();
            return Result.Succeeded;
        }
        #endregion

        #region EVENTS EXEC
        private System.Reflection.Assembly OnCurrentDomainAssemblyResolve(Object sender, ResolveEventArgs args)
        {
            // Returning null tells the runtime this resolver has no answer, so the load continues
            // to fail or other resolvers are asked.
            System.Reflection.Assembly assembly = null;
            // Any requested assembly whose full name contains Extended is answered with the
            // Newtonsoft.Json.dll found next to the plugin; if that file is missing, null is
            // returned.
            if (args.Name.Contains("Extended"))
            {
                string assemblyFile = Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), "Newtonsoft.Json.dll");
                if (File.Exists(assemblyFile))
                {
                    assembly = System.Reflection.Assembly.LoadFrom(assemblyFile);
                }
            }
            return assembly;
        }

        private void OnControlledApplicationDocumentCreated(object sender, DocumentCreatedEventArgs e)
        {
            // Family documents are skipped, so the panes and managers are left as they were when a
            // family is created.
            if (e.Document.NotNull() && !e.Document.IsFamilyDocument)
            {
                Logger.Information("[EVENT] New Revit Document created: {0}", e.Document.Title);
                // Each pane reloads its page data and is hidden, and the annotation and IFC export
                // managers are dropped, so the new project starts without leftover state.
                AnnotatorDockablePane.JsApiCommon.LoadPageData();
                VisualizerDockablePane.JsApiCommon.LoadPageData();
                UtilityDockablePane.JsApiCommon.LoadPageData();
                AnnotatorDockablePane.Hide();
                UtilityDockablePane.Hide();
                VisualizerDockablePane.Hide();
                DetachAnnotatorManager();
                DetachIfcExportManager();
            }
        }

        private void OnControlledApplicationDocumentOpened(object sender, DocumentOpenedEventArgs e)
        {
            // Same pane refresh and hiding as for a new document, but family documents are
            // included and the managers are not detached here.
            if (e.Document.NotNull())
            {
                Logger.Information("[EVENT] New Revit Document opened: {0}", e.Document.PathName);
                AnnotatorDockablePane.JsApiCommon.LoadPageData();
                VisualizerDockablePane.JsApiCommon.LoadPageData();
                UtilityDockablePane.JsApiCommon.LoadPageData();
                AnnotatorDockablePane.Hide();
                UtilityDockablePane.Hide();
                VisualizerDockablePane.Hide();
            }
        }

        private void OnControlledApplicationDocumentClosed(object sender, DocumentClosedEventArgs e)
        {
            // All three managers are cleared, so the next use of annotation, IFC export or
            // visualisation has to attach a new manager.
            DetachAnnotatorManager();
            DetachIfcExportManager();
            DetachVisualisationManager();
        }

        private void OnRevitDialogBoxShowing(object sender, DialogBoxShowingEventArgs e)
        {
            // Only task dialogs are examined; every other kind of dialog box is left to Revit.
            if (e is TaskDialogShowingEventArgs td)
            {
                // The overwrite prompt for this one file name is matched exactly in English,
                // German, French and Italian and answered with Cancel. Any other wording or
                // language reaches the user as usual.
                if (td.Message == "The file \"unittest.ifc\" already exists. Would you like to overwrite this file?"
                    ||
                    td.Message == "Die Datei \"unittest.ifc\" ist bereits vorhanden. Möchten Sie diese Datei überschreiben?"
                    ||
                    td.Message == "Le fichier \"unittest.ifc\" existe déjà. Souhaitez-vous écraser ce fichier?"
                    ||
                    td.Message == "Il file \"unittest.ifc\" esiste già. Vuoi sostituire questo file?"
                    )
                    td.OverrideResult((int) TaskDialogResult.Cancel);

                // The prompt about members that already exist as a type of another family is
                // matched exactly in the same four languages and answered with OK, so Revit
                // continues without asking.
                if (td.Message == "One or more members already exist in the current document as a type of a different family." 
                    ||
                    td.Message == "Ein oder mehrere Elemente sind im aktuellen Projekt bereits als Typ einer anderen Familie vorhanden." 
                    ||
                    td.Message == "Un ou plusieurs membres existent déjà dans le document actuel en tant que type d’une famille différente." 
                    ||
                    td.Message == "Uno o più membri esistono già nel documento corrente con un tipo di una famiglia differente.")
                    td.OverrideResult((int) TaskDialogResult.Ok);
            }
        }

        private void OnControlledApplicationFailuresProcessing(object sender, Autodesk.Revit.DB.Events.FailuresProcessingEventArgs e)
        {

        }

        private void OnViewActivating(object sender, ViewActivatingEventArgs e)
        {
            // Resets visualisation before Revit switches views; the null-conditional call does
            // nothing when no visualisation manager is attached.
            VisualisationManager?.Reset();
        }

        private void OnViewActivated(object sender, ViewActivatedEventArgs e)
        {
        }

        private void OnDockableFrameVisibilityChanged(object sender, DockableFrameVisibilityChangedEventArgs e)
        {
            // Reacts only when the visualizer pane is being hidden; showing it, or changes to any
            // other pane, leave the visualisation untouched.
            if (!e.DockableFrameShown && e.PaneId == VisualizerDockablePane.PaneId)
            {
                VisualisationManager?.Reset();
            }
        }

        private void OnChromiumWindowClosing(object sender, CancelEventArgs e)
        {
            // The close is cancelled and the window hidden instead, because a WPF window cannot be
            // shown again after it has closed and the static window instances are reused.
            e.Cancel = true;
            // Both the guide window and the login window use this handler, so the sender decides
            // which one is hidden.
            ChromiumWindow window = sender as ChromiumWindow;
            window.Hide();
        }
        #endregion EVENTS EXEC

        #region SYSTEM OPERATIONS
        private void InitializeChromium()
        {
            CefSettings settings = new CefSettings();
            // Browser cache and profile data go to a LanlavikRevitPlugin folder under the user's
            // local application data.
            settings.CachePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "LanlavikRevitPlugin");
            // CefSharp can be initialised only once per process; when it is already running in
            // this Revit process the existing instance is kept and this CachePath is not applied.
            if (!Cef.IsInitialized)
            {
                // The second argument requests CefSharp's dependency check and the third passes no
                // browser-process handler.
                Cef.Initialize(settings, true, null);
            }
        }

        private void SetupExternalEvents()
        {
            // Created during OnStartup, where Revit accepts ExternalEvent.Create; each event keeps
            // its handler instance for the whole session.
            LaunchAnnotatorHandler = new LaunchAnnotatorEventHandler();
            LaunchAnnotatorEvent = ExternalEvent.Create(LaunchAnnotatorHandler);

            AnnotateObjectsHandler = new AnnotateObjectsEventHandler();
            AnnotateObjectsEvent = ExternalEvent.Create(AnnotateObjectsHandler);

            TerminateAnnotatorHandler = new TerminateAnnotatorEventHandler();
            TerminateAnnotatorEvent = ExternalEvent.Create(TerminateAnnotatorHandler);

            IsolationHandler = new IsolationEventHandler();
            IsolationEvent = ExternalEvent.Create(IsolationHandler);

            VisualizationHandler = new VisualizationEventHandler();
            VisualizationEvent = ExternalEvent.Create(VisualizationHandler);

            TerminateDockablePaneHandler = new TerminateDockablePaneEventHandler();
            TerminateDockablePaneEvent = ExternalEvent.Create(TerminateDockablePaneHandler);

            IfcExportLauncherHandler = new IfcExportLauncherEventHandler();
            IfcExportLauncherEvent = ExternalEvent.Create(IfcExportLauncherHandler);

            IfcElementSelectHandler = new IfcElementSelectEventHandler();
            IfcElementSelectEvent = ExternalEvent.Create(IfcElementSelectHandler);

            MessageBoxHandler = new MessageBoxEventHandler();
            MessageBoxEvent = ExternalEvent.Create(MessageBoxHandler);
        }

        private void SetupEnvironment()
        {
            // Stays null when the config cannot be opened; that failure is only logged at
            // information level and startup goes on with the defaults.
            Configuration config = null;
            try
            {
                // OpenExeConfiguration with a path opens the file named after that path plus
                // .config, here the config file beside the plugin DLL.
                config = ConfigurationManager.OpenExeConfiguration(AssemblyPath);
            }
            catch
            {
                Logger.Information("App Config is NOT found");
            }

            if (config.NotNull()) // configuration could be null if the AppConfig file is not found
            {
                Logger.Information("App Config is found");
                // Only the four known values change Constants.Environment; a missing or
                // unrecognised setting leaves the environment at the value it already had.
                string appEnvironment = config.GetAppSetting(Resources.Setting_LanlavikServiceEnvironment);
                if (appEnvironment == Resources.Value_LanlavikServiceEnvironment_Production)
                {
                    Constants.Environment = EnvironmentType.Production;
                }
                else if (appEnvironment == Resources.Value_LanlavikServiceEnvironment_Development)
                {
                    Constants.Environment = EnvironmentType.Development;
                }
                else if (appEnvironment == Resources.Value_LanlavikServiceEnvironment_Testing)
                {
                    Constants.Environment = EnvironmentType.Testing;
                }
                else if (appEnvironment == Resources.Value_LanlavikServiceEnvironment_Local)
                {
                    Constants.Environment = EnvironmentType.Local;
                }

                // Both flags are switched on only when the setting is present and IsTrue accepts
                // it; an absent or false setting leaves them unchanged.
                string usePreLoginConfig = config.GetAppSetting(Resources.Setting_UsePreLogin);
                if (usePreLoginConfig.NotNullOrEmpty() && usePreLoginConfig.IsTrue())
                {
                    UsePreLogin = true;
                }

                string bypassInternetCheck = config.GetAppSetting(Resources.Setting_BypassInternetCheck);
                if (bypassInternetCheck.NotNullOrEmpty() && bypassInternetCheck.IsTrue())
                {
                    BypassInternetCheck = true;
                }
            }
        }

        private void SetupChromiumDockablePanes(UIControlledApplication application)
        {
            // Chromium has to be initialised before any pane creates a browser.
            InitializeChromium();

            AnnotatorDockablePane = new ChromiumDockablePane();
            VisualizerDockablePane = new ChromiumDockablePane();
            UtilityDockablePane = new ChromiumDockablePane();
            // The annotator docks left with a minimum width of 430 and is configured first,
            // because the other two panes reference its PaneId.
            AnnotatorDockablePane.Configure(application, Constants.AnnotatorDockablePaneURI, Constants.AnnotatorDockablePaneGUID, new DockablePaneState() { DockPosition = DockPosition.Left, MinimumWidth = 430 });
            // The visualizer also docks left, tabbed behind the annotator pane.
            VisualizerDockablePane.Configure(application, Constants.VisualizerDockablePaneURI, Constants.VisualizerDockablePaneGUID, new DockablePaneState() { DockPosition = DockPosition.Left, MinimumWidth = 400, TabBehind = AnnotatorDockablePane.PaneId });
            // The utility pane floats by default but is also tabbed behind the annotator when
            // docked.
            UtilityDockablePane.Configure(application, Constants.ProjectInfoDockablePaneURI, Constants.ProjectInfoDockablePaneGUID, new DockablePaneState() { DockPosition = DockPosition.Floating, MinimumWidth = 400, TabBehind = AnnotatorDockablePane.PaneId });

            // Attached after the panes exist, because the visibility handler compares against
            // VisualizerDockablePane.PaneId.
            application.ViewActivated += OnViewActivated;
            application.ViewActivating += OnViewActivating;
            application.DockableFrameVisibilityChanged += OnDockableFrameVisibilityChanged;
        }

        private void SetupChromiumWindows()
        {
            // The guide window opens centred at 680 by 800, which is also its minimum size.
            EbkpGuideWindow = new ChromiumWindow() { WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen, Width = 680, MinWidth = 680, Height = 800, MinHeight = 800 };
            // The login window stays on top of other windows and opens at 450 by 800, with the
            // width allowed to shrink to 400.
            LoginWindow = new ChromiumWindow { WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen, Topmost = true, Width = 450, MinWidth = 400, Height = 800, MinHeight = 800 };
            // Both windows hide instead of closing; see OnChromiumWindowClosing.
            EbkpGuideWindow.Closing += OnChromiumWindowClosing;
            LoginWindow.Closing += OnChromiumWindowClosing;
        }

        private void SetupRibbonPanel(UIControlledApplication application)
        {
            string tabName = Resources.RibbonTabName;
            try
            {
                // Revit throws when a tab of that name already exists; the exception is swallowed
                // so the panel is still added to the existing tab.
                application.CreateRibbonTab(tabName);
            }
            catch { }

            RibbonPanel panel = application.CreateRibbonPanel(tabName, TranslationManager.RibbonPanelTitle);

            #region RIBBON PUSH BUTTONS
            // Each button names a command class by its full type name in the plugin assembly;
            // Revit creates that class when the button is clicked, so the string must match an
            // existing command type.
            LoginButton = panel.AddItem(new PushButtonData(Resources.ButtonLogin, TranslationManager.ButtonLoginTitle, AssemblyPath, "Lanlavik.Revit.LannoVik.Commands.LoginCommand")) as PushButton;
            // The icon path is the plugin folder joined to the resource value without a separator,
            // so every icon resource has to begin with one.
            LoginButton.LargeImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(Path.GetDirectoryName(AssemblyPath) + Resources.ButtonLoginIcon32));
            LoginButton.ToolTip = TranslationManager.ButtonLoginToolTip;
            // Login is enabled only when translations loaded, in the online or offline path.
            LoginButton.Enabled = TranslationsLoaded;

            LogoutButton = panel.AddItem(new PushButtonData(Resources.ButtonLogout, TranslationManager.ButtonLogoutTitle, AssemblyPath, "Lanlavik.Revit.LannoVik.Commands.LogoutCommand")) as PushButton;
            LogoutButton.LargeImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(Path.GetDirectoryName(AssemblyPath) + Resources.ButtonLogoutIcon32));
            LogoutButton.ToolTip = TranslationManager.ButtonLogoutToolTip;
            // Hidden at start; UpdateToolbarButtons shows it once a user is present.
            LogoutButton.Visible = false;

            AnnotatorButton = panel.AddItem(new PushButtonData(Resources.ButtonAnnotator, TranslationManager.ButtonEbkpAnnotatorTitle, AssemblyPath, "Lanlavik.Revit.LannoVik.Commands.AnnotateCommand")) as PushButton;
            AnnotatorButton.LargeImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(Path.GetDirectoryName(AssemblyPath) + Resources.ButtonEbkpIcon32));
            AnnotatorButton.ToolTip = TranslationManager.ButtonEbkpAnnotatorToolTip;
            // These buttons take the authentication state at ribbon creation; UpdateToolbarButtons
            // refreshes them after login or logout.
            AnnotatorButton.Enabled = IsAuthenticated;

            ExportButton = panel.AddItem(new PushButtonData(Resources.ButtonExport, TranslationManager.ButtonIfcExportTitle, AssemblyPath, "Lanlavik.Revit.LannoVik.Commands.ExportCommand")) as PushButton;
            ExportButton.LargeImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(Path.GetDirectoryName(AssemblyPath) + Resources.ButtonExportIcon32));
            ExportButton.ToolTip = TranslationManager.ButtonIfcExportToolTip;
            ExportButton.Enabled = IsAuthenticated;

            VisualizeButton = panel.AddItem(new PushButtonData(Resources.ButtonVisualize, TranslationManager.ButtonVisualizeTitle, AssemblyPath, "Lanlavik.Revit.LannoVik.Commands.VisualizeCommand")) as PushButton;
            VisualizeButton.LargeImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(Path.GetDirectoryName(AssemblyPath) + Resources.ButtonVisualizeIcon32));
            VisualizeButton.ToolTip = TranslationManager.ButtonVisualizeToolTip;
            VisualizeButton.Enabled = IsAuthenticated;

            LicenseButton = panel.AddItem(new PushButtonData(Resources.ButtonLicense, TranslationManager.ButtonLicenseTitle, AssemblyPath, "Lanlavik.Revit.LannoVik.Commands.LicenseCommand")) as PushButton;
            LicenseButton.LargeImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(Path.GetDirectoryName(AssemblyPath) + Resources.ButtonLicenseIcon32));
            LicenseButton.ToolTip = TranslationManager.ButtonLicenseToolTip;
            LicenseButton.Enabled = IsAuthenticated;

            InfoButton = panel.AddItem(new PushButtonData(Resources.ButtonInfo, TranslationManager.ButtonInfoTitle, AssemblyPath, "Lanlavik.Revit.LannoVik.Commands.ProjectInfoCommand")) as PushButton;
            InfoButton.LargeImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(Path.GetDirectoryName(AssemblyPath) + Resources.ButtonInfoIcon32));
            InfoButton.ToolTip = TranslationManager.ButtonInfoToolTip;
            InfoButton.Enabled = IsAuthenticated;

            GuideButton = panel.AddItem(new PushButtonData(Resources.ButtonGuide, TranslationManager.ButtonEbkpGuideTitle, AssemblyPath, "Lanlavik.Revit.LannoVik.Commands.EbkpGuideCommand")) as PushButton;
            GuideButton.LargeImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(Path.GetDirectoryName(AssemblyPath) + Resources.ButtonGuideIcon32));
            GuideButton.ToolTip = TranslationManager.ButtonEbkpGuideToolTip;
            GuideButton.Enabled = IsAuthenticated;
            // UpdateToolbarButtons changes only the Enabled flag of this button, never its
            // visibility, so it stays hidden.
            GuideButton.Visible = false;

            HelpButton = panel.AddItem(new PushButtonData(Resources.ButtonHelp, TranslationManager.ButtonHelpTitle, AssemblyPath, "Lanlavik.Revit.LannoVik.Commands.HelpCommand")) as PushButton;
            HelpButton.LargeImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(Path.GetDirectoryName(AssemblyPath) + Resources.ButtonHelpIcon32));
            HelpButton.ToolTip = TranslationManager.ButtonHelpToolTip;
            HelpButton.Enabled = IsAuthenticated;

            SettingsButton = panel.AddItem(new PushButtonData(Resources.ButtonSettings, TranslationManager.ButtonSettingsTitle, AssemblyPath, "Lanlavik.Revit.LannoVik.Commands.SettingsCommand")) as PushButton;
            SettingsButton.LargeImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(Path.GetDirectoryName(AssemblyPath) + Resources.ButtonSettingsIcon32));
            SettingsButton.ToolTip = TranslationManager.ButtonSettingsToolTip;
            SettingsButton.Enabled = IsAuthenticated;

            AllowTestButton = false;
            if (AllowTestButton)
            {
                TestButton = panel.AddItem(new PushButtonData(Resources.TestButtonName, Resources.TestButtonName, AssemblyPath, "Lanlavik.Revit.LannoVik.Commands.TestCommand")) as PushButton;
                TestButton.LargeImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(Path.GetDirectoryName(AssemblyPath) + Resources.ButtonExportIcon32));
                TestButton.ToolTip = Resources.TestButtonName;
            }
            #endregion
        }

        private void CheckRevitVersion()
        {
            // The running Revit build is compared below with the minimum Revit version the server
            // lists for this plugin version.
            RevitVersionInfo revitVersion = new RevitVersionInfo(UIApplication.ControlledApplication.VersionBuild);
            RevitVersionInfo supportedVersion = null;
            // When the service reports failure, both the outdated-Revit warning and the update
            // check are skipped.
            PluginVersionListResponse versionsResponse = LanlavikService.GetPluginVersions();
            if (versionsResponse.Success == false)
            {
                Logger.Error("Could not determine outdated Revit version");
                return;
            }

            try
            {
                Services.Responses.PluginVersion currentPluginVersion = versionsResponse.Versions.FirstOrDefault(p => p.VersionName == Application.PluginVersion);
                if (currentPluginVersion.NotNull())
                {
                    // The warning is shown only when the running build compares lower than this
                    // entry's ReleaseMinVersion.
                    supportedVersion = new RevitVersionInfo(currentPluginVersion.ReleaseMinVersion);
                    if (supportedVersion.NotNull() && revitVersion.LowerThan(supportedVersion))
                    {
                        ShowWarning(string.Format(TranslationManager.MessageCadHostVersionOutdated, Resources.RevitAPI, supportedVersion.VersionName), MessageSender.Startup);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Failed to determine outdated Revit version");
            }

            // The update check runs only when the service's CheckForUpdates flag is set.
            if (LanlavikService.CheckForUpdates)
            {
                try
                {
                    // The first entry marked latest is used; with no such entry nothing is
                    // offered.
                    Services.Responses.PluginVersion availablePluginVersion = versionsResponse.Versions.FirstOrDefault(p => p.IsLatest);
                    if (availablePluginVersion.NotNull())
                    {
                        RevitVersionInfo availablePluginRevitVersion = new RevitVersionInfo(availablePluginVersion.VersionName);
                        // GetVersion returns the same text as PluginVersion, so this compares the
                        // running plugin version with the latest version's name.
                        RevitVersionInfo currentPluginRevitVersion = new RevitVersionInfo(GetVersion());
                        if (currentPluginRevitVersion.LowerThan(availablePluginRevitVersion))
                        {
                            // The confirmation carries the response code ModelDocumentation and
                            // the download page URL, which the message-box handler receives as its
                            // data.
                            ShowConfirmation(string.Format(TranslationManager.MessageNewVersionAvailable, availablePluginVersion.VersionName), MessageSender.Startup, "ModelDocumentation", availablePluginVersion.DownloadPageUrl);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, "Failed checking for updated plugin version");
                }
            }
        }
        #endregion

        #region METHODS
        public void SetupLogging(string revitVersion)
        {
            // Builds the logger from the current Constants.Environment, which is why OnStartup
            // calls this before and after SetupEnvironment.
            Logging.InitializeLogger(Constants.Environment, revitVersion, Resources.GroupName, Resources.PluginName);
            Logger = Logging.CreateContextLogger<Application>();
        }

        public static void SetupVisualizationManager(Document document, UIDocument uiDocument, View activeView)
        {
            // Each call builds a new manager for the given document and view, replacing any
            // previous one.
            VisualisationManager = new Managers.VisualisationManager(document, uiDocument, activeView);
        }

        public static void CreateLanlavikParameters(Document document)
        {
            // Reads the project parameters and the category set that the six Lanlavik parameters
            // are expected to cover.
            List<ProjectParameter> projectParameters = document.GetProjectParameters();
            CategorySet lanlavikCategories = document.GetLanlavikCategorySet();

            bool lanlavikServiceParameterNeed = false;
            bool lanlavikCategoryParameterNeed = false;
            bool lanlavikEbkpCodeParameterNeed = false;
            bool lanlavikEbkpDescriptionParameterNeed = false;
            bool lanlavikVersionYearParameterNeed = false;
            bool lanlavikRevisionDateParameterNeed = false;

            // A parameter counts as present only if its name matches and it is instance-bound,
            // text-typed and grouped under Data; a same-named parameter with another type or group
            // is treated as absent.
            ProjectParameter lanlavikServiceParameter = projectParameters.FirstOrDefault(p => p.Name == Constants.LanlavikServiceParameterName && p.IsInstanceBound && p.Definition.GetDataType() == SpecTypeId.String.Text && p.Definition.GetGroupTypeId() == GroupTypeId.Data);
            ProjectParameter lanlavikCategoryParameter = projectParameters.FirstOrDefault(p => p.Name == Constants.LanlavikCategoryParameterName && p.IsInstanceBound && p.Definition.GetDataType() == SpecTypeId.String.Text && p.Definition.GetGroupTypeId() == GroupTypeId.Data);
            ProjectParameter lanlavikEbkpCodeParameter = projectParameters.FirstOrDefault(p => p.Name == Constants.LanlavikEbkpCodeParameterName && p.IsInstanceBound && p.Definition.GetDataType() == SpecTypeId.String.Text && p.Definition.GetGroupTypeId() == GroupTypeId.Data);
            ProjectParameter lanlavikEbkpDescriptionParameter = projectParameters.FirstOrDefault(p => p.Name == Constants.LanlavikEbkpDescriptionParameterName && p.IsInstanceBound && p.Definition.GetDataType() == SpecTypeId.String.Text && p.Definition.GetGroupTypeId() == GroupTypeId.Data);
            ProjectParameter lanlavikVersionYearParameter = projectParameters.FirstOrDefault(p => p.Name == Constants.LanlavikVersionYearParameterName && p.IsInstanceBound && p.Definition.GetDataType() == SpecTypeId.String.Text && p.Definition.GetGroupTypeId() == GroupTypeId.Data);
            ProjectParameter lanlavikRevisionDateParameter = projectParameters.FirstOrDefault(p => p.Name == Constants.LanlavikRevisionDateParameterName && p.IsInstanceBound && p.Definition.GetDataType() == SpecTypeId.String.Text && p.Definition.GetGroupTypeId() == GroupTypeId.Data);

           // A parameter is needed when no match exists or when its binding does not cover every
           // Lanlavik category. For example, an EBKP code parameter missing one category sets only
           // that flag.
           if (lanlavikServiceParameter.IsNull())
            {
                lanlavikServiceParameterNeed = true;
            }
            else if (!lanlavikServiceParameter.Binding.HasAllLanlavikCategories(lanlavikCategories))
            {
                lanlavikServiceParameterNeed = true;
            }

            if (lanlavikCategoryParameter.IsNull())
            {
                lanlavikCategoryParameterNeed = true;
            }
            else if (!lanlavikCategoryParameter.Binding.HasAllLanlavikCategories(lanlavikCategories))
            {
                lanlavikCategoryParameterNeed = true;
            }

            if (lanlavikEbkpCodeParameter.IsNull())
            {
                lanlavikEbkpCodeParameterNeed = true;
            }
            else if (!lanlavikEbkpCodeParameter.Binding.HasAllLanlavikCategories(lanlavikCategories))
            {
                lanlavikEbkpCodeParameterNeed = true;
            }

            if (lanlavikEbkpDescriptionParameter.IsNull())
            {
                lanlavikEbkpDescriptionParameterNeed = true;
            }
            else if (!lanlavikEbkpDescriptionParameter.Binding.HasAllLanlavikCategories(lanlavikCategories))
            {
                lanlavikEbkpDescriptionParameterNeed = true;
            }

            if (lanlavikVersionYearParameter.IsNull())
            {
                lanlavikVersionYearParameterNeed = true;
            }
            else if (!lanlavikVersionYearParameter.Binding.HasAllLanlavikCategories(lanlavikCategories))
            {
                lanlavikVersionYearParameterNeed = true;
            }

            if (lanlavikRevisionDateParameter.IsNull())
            {
                lanlavikRevisionDateParameterNeed = true;
            }
            else if (!lanlavikRevisionDateParameter.Binding.HasAllLanlavikCategories(lanlavikCategories))
            {
                lanlavikRevisionDateParameterNeed = true;
            }

            // Any single flag opens the transaction; the non-short-circuit operator evaluates all
            // six, which has no side effects.
            if (lanlavikServiceParameterNeed | lanlavikCategoryParameterNeed | lanlavikEbkpCodeParameterNeed | lanlavikEbkpDescriptionParameterNeed | lanlavikVersionYearParameterNeed | lanlavikRevisionDateParameterNeed)
            {
                bool parameterCreated = false;
                // Opens its own transaction, so the caller must be in a valid API context with no
                // transaction already open on the document.
                using (Transaction t = new Transaction(document, "ERP - 6BKP Parameters"))
                {
                    t.Start("ERP - 6BKP Parameters");
                    if (lanlavikServiceParameterNeed)
                    {
                        // Creates the parameter under Data with both boolean options set to true;
                        // the same call is used for every needed parameter.
                        document.CreateProjectParameter(Constants.LanlavikServiceParameterName, GroupTypeId.Data, true, true);
                        parameterCreated = true;
                    }
                    if (lanlavikCategoryParameterNeed)
                    {
                        document.CreateProjectParameter(Constants.LanlavikCategoryParameterName, GroupTypeId.Data, true, true);
                        parameterCreated = true;
                    }
                    if (lanlavikEbkpCodeParameterNeed)
                    {
                        document.CreateProjectParameter(Constants.LanlavikEbkpCodeParameterName, GroupTypeId.Data, true, true);
                        parameterCreated = true;
                    }
                    if (lanlavikEbkpDescriptionParameterNeed)
                    {
                        document.CreateProjectParameter(Constants.LanlavikEbkpDescriptionParameterName, GroupTypeId.Data, true, true);
                        parameterCreated = true;
                    }
                    if (lanlavikVersionYearParameterNeed)
                    {
                        document.CreateProjectParameter(Constants.LanlavikVersionYearParameterName, GroupTypeId.Data, true, true);
                        parameterCreated = true;
                    }
                    if (lanlavikRevisionDateParameterNeed)
                    {
                        document.CreateProjectParameter(Constants.LanlavikRevisionDateParameterName, GroupTypeId.Data, true, true);
                        parameterCreated = true;
                    }
                    if (parameterCreated)
                    {
                        // Regeneration runs only when something was created, and before the
                        // commit.
                        document.Regenerate();
                    }
                    // The transaction is committed even when nothing was created inside it.
                    t.Commit();
                    if (parameterCreated)
                    {
                        Logger.Information("[STARTUP] Lanlavik parameters are created");
                    }
                }
            }
        }

        public static void BlockUI(string message = null)
        {
            try
            {
                // Any loader already shown is closed first, so at most one loader exists at a
                // time.
                if (Loader.NotNull())
                {
                    UnblockUI();
                }

                Loader = new LoaderForm();
                // An empty or null message falls back to the translated please-wait text.
                if (message.NotNullOrEmpty())
                {
                    Loader.LoaderText = message;
                }
                else
                {
                    Loader.LoaderText = TranslationManager.MessagePleaseWait;
                }
                Loader.ShowAndActivate();
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Failed to show loader");
                ShowError("Failed to show loader\n\n" + ex.Message, MessageSender.BlockUI);
            }
        }

        public static void UnblockUI()
        {
            try
            {
                if (Loader != null)
                {
                    // The loader form belongs to the thread that created it, so calls from other
                    // threads are forwarded to that thread.
                    if (Loader.InvokeRequired)
                    {
                        // BeginInvoke is asynchronous, so when this call returns the loader may
                        // still be shown and Loader still non-null.
                        Loader.BeginInvoke((System.Windows.Forms.MethodInvoker)delegate () { UnblockUI(); });
                    }
                    else
                    {
                        // Hide, dispose and clear in this order, so the next BlockUI sees no
                        // loader and creates a fresh one.
                        Loader.Hide();
                        Loader.Dispose();
                        Loader = null;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Failed to close loader");
                ShowError("Failed to close loader\n\n" + ex.Message, MessageSender.BlockUI);
            }
        }

        public static void ShowWarning(string message, MessageSender sender)
        {
            // The message is shown only when Revit later runs the raised external event, not
            // during this call; during OnStartup that is after startup finishes.
            MessageBoxEventHandler.Configure(message, sender, MessageBoxType.Warning);
            MessageBoxEvent.Raise();
        }

        public static void ShowError(string message, MessageSender sender)
        {
            MessageBoxEventHandler.Configure(message, sender, MessageBoxType.Error);
            MessageBoxEvent.Raise();
        }

        public static void ShowMessage(string message, MessageSender sender)
        {
            MessageBoxEventHandler.Configure(message, sender, MessageBoxType.Information);
            MessageBoxEvent.Raise();
        }

        public static void ShowConfirmation(string message, MessageSender sender, string responseCode, object data = null)
        {
            // Besides the text, a confirmation passes a response code and optional data on to the
            // message-box handler.
            MessageBoxEventHandler.Configure(message, sender, MessageBoxType.Confirmation, responseCode, data);
            MessageBoxEvent.Raise();
        }

        public static string GetVersion()
        {
            // Returns the same four-part assembly version string as PluginVersion.
            return $"{System.Reflection.Assembly.GetExecutingAssembly().GetName().Version}";
        }

        public static void AttachAnnotatorManager(AnnotationManager annotationManager)
        {
            // Replaces any previously attached manager; the document handlers clear it again.
            AnnotationManager = annotationManager;
        }

        public static void AttachIfcExportManager(IfcExportManager ifcExportManager)
        {
            IfcExportManager = ifcExportManager;
        }

        public static void DetachAnnotatorManager()
        {
            AnnotationManager = null;
        }

        public static void DetachIfcExportManager()
        {
            IfcExportManager = null;
        }

        public static void DetachVisualisationManager()
        {
            VisualisationManager = null;
        }

        public static void FocusRevit()
        {
            // Remembers the current foreground window, brings Revit's main window to the
            // foreground, then gives the foreground back to the remembered window.
            IntPtr focusedWindowHandle = GetForegroundWindow();
            SetForegroundWindow(Autodesk.Windows.ComponentManager.ApplicationWindow);
            SetForegroundWindow(focusedWindowHandle);
        }

        public static void UpdateToolbarButtons()
        {
            // A null LoginButton means the ribbon has not been built yet, so there are no buttons
            // to update.
            if (LoginButton.IsNull())
            {
                return;
            }
            // Login and logout buttons swap visibility with authentication; login stays enabled
            // only if translations loaded.
            LoginButton.Visible = !IsAuthenticated;
            LogoutButton.Visible = IsAuthenticated;
            LoginButton.Enabled = TranslationsLoaded;
            AnnotatorButton.Enabled = IsAuthenticated;
            ExportButton.Enabled = IsAuthenticated;
            VisualizeButton.Enabled = IsAuthenticated;
            LicenseButton.Enabled = IsAuthenticated;
            InfoButton.Enabled = IsAuthenticated;
            GuideButton.Enabled = IsAuthenticated;
            HelpButton.Enabled = IsAuthenticated;
            SettingsButton.Enabled = IsAuthenticated;
            // A logged-in user without a licence keeps licence, info, help and settings enabled,
            // but loses the paid features.
            if (LanlavikService.CurrentUser.NotNull() && LanlavikService.CurrentUser.License.IsNull())
            {
                DisablePaidFeatures();
            }
        }

        public static void DisablePaidFeatures()
        {
            if (LoginButton.IsNull())
            {
                return;
            }
            // Only annotation, IFC export, visualisation and the guide are switched off; the guide
            // is also hidden from startup on.
            AnnotatorButton.Enabled = false;
            ExportButton.Enabled = false;
            VisualizeButton.Enabled = false;
            GuideButton.Enabled = false;
        }

        public bool IsInternetConnectionAvailable()
        {
            // The config flag skips the network test entirely and reports a connection.
            if (BypassInternetCheck)
            {
                return true;
            }

            bool result = false;
            string[] checkURLs = { "www.google.com", "www.service-check.example" };

            using Ping pingSender = new Ping();
            // Counts hosts that could not be reached; each ping waits up to 1000 ms.
            int errorCounter = 0;
            for (int i = 0; i < checkURLs.Length; i++)
            {
                try
                {
                    // A reply other than Success and any exception from Send, such as a failed
                    // name lookup, both count as a failure.
                    if (pingSender.Send(checkURLs[i], 1000).Status != IPStatus.Success)
                    {
                        errorCounter++;
                    }
                }
                catch
                {
                    errorCounter++;
                }

                // The result is false only when every host failed. For example, with two hosts
                // where the first fails and the second answers, errorCounter ends at 1, not 2, so
                // the method returns true.
                if (errorCounter == checkURLs.Length)
                {
                    result = false;
                }
                else
                {
                    result = true;
                }
            }

            return result;
        }
        #endregion
    }
}
