// Stands in for the phone: the application object, the dispatcher, the message box and the plain
// types of Silverlight for Windows Phone that the app uses. Nothing is drawn.
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Windows.Interop;
using System.Windows.Threading;

namespace System.Windows {
    public class Application {
        public Application() {
            Current = this;
            Host = new SilverlightHost();
            ApplicationLifetimeObjects = new List<object>();
        }

        public static Application Current { get; private set; }
        public SilverlightHost Host { get; private set; }
        public UIElement RootVisual { get; set; }
        public IList ApplicationLifetimeObjects { get; private set; }
        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        public static void LoadComponent(object component, Uri resourceLocator) {
            XamlLoader.Load(component, XamlLoader.Read(component.GetType().Assembly, resourceLocator));
        }
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs { }

    public class Deployment {
        public static readonly Deployment Current = new Deployment();
        public Dispatcher Dispatcher { get; } = new Dispatcher();
    }

    /// <summary>
    /// Writes the text to standard output, where the phone would show it in a box.
    /// </summary>
    public static class MessageBox {
        public static void Show(string messageBoxText) {
            Console.WriteLine(messageBoxText);
        }
    }

    public class RoutedEventArgs : EventArgs { }

    public enum Visibility { Visible, Collapsed }

    public enum HorizontalAlignment { Left, Center, Right, Stretch }

    public enum VerticalAlignment { Top, Center, Bottom, Stretch }

    public struct Point {
        public Point(double x, double y) {
            X = x;
            Y = y;
        }

        public double X { get; set; }
        public double Y { get; set; }
    }
}

namespace System.Windows.Interop {
    public class SilverlightHost {
        public Settings Settings { get; } = new Settings();
    }

    public class Settings {
        public bool EnableFrameRateCounter { get; set; }
    }
}

namespace System.Windows.Threading {
    /// <summary>
    /// Queues the actions of any thread; the host runs them on its one UI thread between commands.
    /// </summary>
    public class Dispatcher {
        private readonly ConcurrentQueue<Action> queue = new ConcurrentQueue<Action>();

        public void BeginInvoke(Action a) {
            queue.Enqueue(a);
        }

        internal void Run() {
            Action a;
            while (queue.TryDequeue(out a)) {
                a();
            }
        }
    }
}
