// Stands in for the phone: starts the app as the phone does (the first page of its manifest) and
// hands it the taps, drags and buttons of one command a line on standard input:
// tap NAME, select NAME INDEX, drag FROM TO, back, deactivate, activate, wait SECONDS, show.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using PiPaPo;

namespace PhoneHost {
    public class Phone {
        public Phone() {
            App = new App();
            PhoneApplicationService.Current.OnLaunching();
            string firstPage = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Properties", "WMAppManifest.xml"))
                .Descendants("DefaultTask").Single().Attribute("NavigationPage").Value;
            App.RootFrame.Navigate(new Uri("/" + firstPage, UriKind.Relative));
            Run();
        }

        public App App { get; private set; }
        public bool IsClosed { get; private set; }

        public PhoneApplicationPage Page {
            get { return App.RootFrame.Content as PhoneApplicationPage; }
        }

        private FrameworkElement Find(string name) {
            return Page.FindName(name) as FrameworkElement ?? throw new ArgumentException("No element " + name + " on " + Page.GetType().Name);
        }

        /// <summary>
        /// Carries out one command, then runs what the dispatcher queued and updates the bindings.
        /// </summary>
        public void Command(string line) {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            switch (words.FirstOrDefault()) {
                case "tap":
                    (Find(words[1]) as ButtonBase).OnClick();
                    break;
                case "select":
                    (Find(words[1]) as ListBox).SelectedIndex = int.Parse(words[2]);
                    break;
                case "drag":
                    Drag(Find(words[1]), Find(words[2]));
                    break;
                case "back":
                    if (App.RootFrame.CanGoBack) {
                        App.RootFrame.GoBack();
                    } else {
                        Close();
                    }
                    break;
                case "deactivate":
                    PhoneApplicationService.Current.OnDeactivated();
                    break;
                case "activate":
                    PhoneApplicationService.Current.OnActivated();
                    break;
                case "wait":
                    Thread.Sleep(TimeSpan.FromSeconds(double.Parse(words[1], CultureInfo.InvariantCulture)));
                    break;
                case "show":
                    Console.Write(Show());
                    break;
                default:
                    Console.WriteLine("Commands: tap NAME, select NAME INDEX, drag FROM TO, back, deactivate, activate, wait SECONDS, show");
                    break;
            }
            Run();
        }

        public void Close() {
            if (!IsClosed) {
                PhoneApplicationService.Current.OnClosing();
                IsClosed = true;
            }
        }

        public void Run() {
            // Queued dispatcher actions, including those queued from other threads, run only here,
            // after each command; a wait command sleeps without running them. On the phone the UI
            // thread runs them as they arrive.
            Deployment.Current.Dispatcher.Run();
            Page.UpdateBindings();
        }

        /// <summary>
        /// A drag of FROM released over the centre of TO, as the phone reports it to FROM.
        /// </summary>
        private void Drag(FrameworkElement from, FrameworkElement to) {
            var origin = new Point(from.Width / 2, from.Height / 2);
            Point start = from.TransformToVisual(null).Transform(origin);
            Point end = to.TransformToVisual(null).Transform(new Point(to.Width / 2, to.Height / 2));
            // Only ManipulationCompleted is raised, with FROM as its own container; the phone
            // raises ManipulationStarted and ManipulationDelta first, which this host never does.
            from.OnManipulationCompleted(new ManipulationCompletedEventArgs(from, origin, new Point(end.X - start.X, end.Y - start.Y)));
        }

        /// <summary>
        /// The page's visible elements, but for its panels: type, name and what they hold.
        /// </summary>
        public string Show() {
            string screen = "== " + Page.GetType().Name + "\n";
            foreach (FrameworkElement element in Page.LogicalChildren.SelectMany(Visible).Where(e => !(e is Panel))) {
                screen += element.GetType().Name + " " + element.Name + ": " + Describe(element) + "\n";
            }
            return screen;
        }

        private static IEnumerable<FrameworkElement> Visible(UIElement element) {
            if (element.Visibility != Visibility.Visible) {
                return Enumerable.Empty<FrameworkElement>();
            }
            return new[] { element as FrameworkElement }.Concat(element.LogicalChildren.SelectMany(Visible));
        }

        private static string Describe(object item) {
            if (item is TextBlock) {
                return (item as TextBlock).Text;
            } else if (item is CheckBox) {
                return (item as CheckBox).Content + ((item as CheckBox).IsChecked == true ? " [x]" : " [ ]");
            } else if (item is ListBox) {
                var list = item as ListBox;
                return string.Join(" ", list.Items.Select(Describe)) + " / selected: " + Describe(list.SelectedItem);
            } else if (item is Image) {
                var image = (item as Image).Source as BitmapImage;
                return image == null ? "" : image.UriSource.OriginalString.Split('\\', '/').Last();
            } else if (item is ContentControl) {
                return Describe((item as ContentControl).Content);
            }
            return Convert.ToString(item);
        }
    }
}
