// Stands in for the phone: the frame and its pages with their back stack, the application
// service's lifetime events, the marketplace's licence and the ad control. The host raises the
// events and taps; no marketplace or ad service is called.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace Microsoft.Phone.Controls {
    public class PhoneApplicationFrame : ContentControl {
        private readonly Stack<PhoneApplicationPage> backStack = new Stack<PhoneApplicationPage>();

        public event EventHandler<NavigationEventArgs> Navigated;
        public event EventHandler<NavigationFailedEventArgs> NavigationFailed;

        public bool CanGoBack {
            get { return backStack.Count > 0; }
        }

        /// <summary>
        /// Makes the page that the XAML at the path names in x:Class, hands it the query string and
        /// shows it; the page shown before goes onto the back stack.
        /// </summary>
        public bool Navigate(Uri source) {
            string[] parts = source.OriginalString.Split('?');
            var assembly = Application.Current.GetType().Assembly;
            string pageClass = XamlLoader.Read(assembly, new Uri(parts[0], UriKind.Relative)).Attribute(XamlLoader.X + "Class").Value;
            var page = Activator.CreateInstance(assembly.GetType(pageClass)) as PhoneApplicationPage;
            page.NavigationService = new NavigationService(this);
            page.NavigationContext = new NavigationContext(parts.Length > 1 ? parts[1] : "");
            if (Content != null) {
                backStack.Push(Content as PhoneApplicationPage);
            }
            Show(page, new NavigationEventArgs(NavigationMode.New));
            return true;
        }

        public void GoBack() {
            Show(backStack.Pop(), new NavigationEventArgs(NavigationMode.Back));
        }

        public void RemoveBackEntry() {
            backStack.Pop();
        }

        private void Show(PhoneApplicationPage page, NavigationEventArgs e) {
            Content = page;
            Navigated?.Invoke(this, e);
            page.OnNavigatedTo(e);
        }
    }

    public class PhoneApplicationPage : ContentControl {
        public NavigationService NavigationService { get; internal set; }
        public NavigationContext NavigationContext { get; internal set; }

        protected internal virtual void OnNavigatedTo(NavigationEventArgs e) { }
    }
}

namespace System.Windows.Navigation {
    public sealed class NavigationService {
        private readonly Microsoft.Phone.Controls.PhoneApplicationFrame frame;

        internal NavigationService(Microsoft.Phone.Controls.PhoneApplicationFrame frame) {
            this.frame = frame;
        }

        public bool CanGoBack {
            get { return frame.CanGoBack; }
        }

        public bool Navigate(Uri source) {
            return frame.Navigate(source);
        }

        public void RemoveBackEntry() {
            frame.RemoveBackEntry();
        }
    }

    public sealed class NavigationContext {
        internal NavigationContext(string query) {
            QueryString = query.Split('&', StringSplitOptions.RemoveEmptyEntries).Select(pair => pair.Split('='))
                .ToDictionary(pair => pair[0], pair => pair.Length > 1 ? Uri.UnescapeDataString(pair[1]) : "");
        }

        public IDictionary<string, string> QueryString { get; private set; }
    }

    public enum NavigationMode { New, Back }

    public class NavigationEventArgs : EventArgs {
        internal NavigationEventArgs(NavigationMode navigationMode) {
            NavigationMode = navigationMode;
        }

        public NavigationMode NavigationMode { get; private set; }
    }

    public class NavigationFailedEventArgs : EventArgs { }
}

namespace Microsoft.Phone.Shell {
    /// <summary>
    /// Made by App.xaml among the ApplicationLifetimeObjects; the host raises its events.
    /// </summary>
    public class PhoneApplicationService {
        public PhoneApplicationService() {
            Current = this;
        }

        public static PhoneApplicationService Current { get; private set; }
        public IdleDetectionMode UserIdleDetectionMode { get; set; }

        public event EventHandler<LaunchingEventArgs> Launching;
        public event EventHandler<ActivatedEventArgs> Activated;
        public event EventHandler<DeactivatedEventArgs> Deactivated;
        public event EventHandler<ClosingEventArgs> Closing;

        internal void OnLaunching() {
            Launching?.Invoke(this, new LaunchingEventArgs());
        }

        internal void OnActivated() {
            Activated?.Invoke(this, new ActivatedEventArgs());
        }

        internal void OnDeactivated() {
            Deactivated?.Invoke(this, new DeactivatedEventArgs());
        }

        internal void OnClosing() {
            Closing?.Invoke(this, new ClosingEventArgs());
        }
    }

    public enum IdleDetectionMode { Enabled, Disabled }

    public class LaunchingEventArgs : EventArgs { }

    public class ActivatedEventArgs : EventArgs { }

    public class DeactivatedEventArgs : EventArgs { }

    public class ClosingEventArgs : EventArgs { }
}

namespace Microsoft.Phone.Marketplace {
    /// <summary>
    /// Answers as the marketplace does for an app that was not bought; only a test's own call
    /// sets Bought.
    /// </summary>
    public class LicenseInformation {
        internal static bool Bought;

        public bool IsTrial() {
            return !Bought;
        }
    }
}

namespace Microsoft.Advertising.Mobile.UI {
    /// <summary>
    /// A plain element where the ad would be; no ad service is called.
    /// </summary>
    public class AdControl : FrameworkElement {
        public AdControl(string applicationId, string adUnitId, bool isAutoRefreshEnabled) { }
    }
}
