/*
 * Sets up the phone application: it builds the root frame, records whether the app runs as a
 * trial, and moves the current PiPaPoGame between memory and PersistentState as the app changes
 * state. A saved game is read on launch, and on activation only when no game is in memory, and it
 * is written on deactivation. App.Game is the one game object that the pages and view models
 * share. When a debugger is attached, navigation failures and unhandled exceptions break into it.
 */
using System.Diagnostics;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Marketplace;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using PiPaPo.GameLogic;

namespace PiPaPo
{
    public partial class App : Application
    {
        public const string AD_APPLICATION_ID = "YOUR_AD_APPLICATION_ID";
        public const string AD_UNIT_ID = "YOUR_AD_UNIT_ID";

        /// <summary>
        /// Shared by every App instance; it is queried again on each launch and activation, so
        /// IsTrial follows the current license.
        /// </summary>
        private static LicenseInformation licenseInformation = new LicenseInformation();

        public PhoneApplicationFrame RootFrame { get; private set; }
        public PiPaPoGame Game { get; set; }
        /// <summary>
        /// GameStartPage reads this to decide whether to add an ad banner.
        /// </summary>
        public bool IsTrial {
            get;
            private set;
        }

        public App()
        {
            // Hooked before XAML loading and frame setup, so exceptions thrown there also reach
            // the handler.
            UnhandledException += Application_UnhandledException;

            InitializeComponent();

            InitializePhoneApplication();

            if (Debugger.IsAttached)
            {
                Application.Current.Host.Settings.EnableFrameRateCounter = true;
                PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Disabled;
            }
        }
        private void CheckLicense() {
            IsTrial = licenseInformation.IsTrial();
        }
        private void Application_Launching(object sender, LaunchingEventArgs e) {
            CheckLicense();
            try {
                // ReadFromIsolatedStorage returns null when no save exists or the save cannot be
                // deserialized, so Game can be null after launch.
                Game = PersistentState.ReadFromIsolatedStorage();
            } catch {
                if (Debugger.IsAttached) {
                    Debugger.Break();
                }
            }
        }

        private void Application_Activated(object sender, ActivatedEventArgs e) {
            // A game still held in memory is kept as it is; storage is read only when memory holds
            // none.
            if (Game == null) {
                try {
                    Game = PersistentState.ReadFromIsolatedStorage();
                } catch {
                    
                }
            }
            CheckLicense();
        }

        private void Application_Deactivated(object sender, DeactivatedEventArgs e){
            try {
                // Each deactivation overwrites the single save file with the current Game.
                PersistentState.SaveToIsolatedStorage(Game);
            } catch {

            }
        }

        private void Application_Closing(object sender, ClosingEventArgs e) {
        }

        private void RootFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            if (Debugger.IsAttached)
            {
                Debugger.Break();
            }
        }

        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            if (Debugger.IsAttached)
            {
                Debugger.Break();
            }
        }

        private bool phoneApplicationInitialized = false;

        private void InitializePhoneApplication()
        {
            // The guard makes a second call a no-op, so RootFrame and its handlers are set up only
            // once.
            if (phoneApplicationInitialized)
                return;

            RootFrame = new PhoneApplicationFrame();
            RootFrame.Navigated += CompleteInitializePhoneApplication;

            RootFrame.NavigationFailed += RootFrame_NavigationFailed;

            phoneApplicationInitialized = true;
        }

        private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
        {
            // RootVisual is assigned on the first completed navigation, and the handler then
            // removes itself, so later navigations skip this step.
            if (RootVisual != RootFrame)
                RootVisual = RootFrame;

            RootFrame.Navigated -= CompleteInitializePhoneApplication;
        }
    }
}
