// Stands in for the phone: images, hit testing and the end of a drag in Silverlight for Windows
// Phone. An image only holds its Uri; hit testing uses the elements' Canvas places and sizes.
using System.Collections.Generic;
using System.Linq;

namespace System.Windows.Media {
    public abstract class ImageSource { }

    public class GeneralTransform {
        private readonly double offsetX;
        private readonly double offsetY;

        internal GeneralTransform(double offsetX, double offsetY) {
            this.offsetX = offsetX;
            this.offsetY = offsetY;
        }

        public Point Transform(Point point) {
            return new Point(point.X + offsetX, point.Y + offsetY);
        }
    }

    public static class VisualTreeHelper {
        /// <summary>
        /// The visible elements of the subtree whose rectangle holds the point, top-most first.
        /// </summary>
        public static IEnumerable<UIElement> FindElementsInHostCoordinates(Point intersectingPoint, UIElement subtree) {
            if (subtree.Visibility != Visibility.Visible) {
                return Enumerable.Empty<UIElement>();
            }
            Point at = UIElement.Position(subtree);
            var element = subtree as FrameworkElement;
            bool hit = intersectingPoint.X >= at.X && intersectingPoint.X < at.X + element.Width
                && intersectingPoint.Y >= at.Y && intersectingPoint.Y < at.Y + element.Height;
            return subtree.LogicalChildren.Reverse().SelectMany(child => FindElementsInHostCoordinates(intersectingPoint, child))
                .Concat(Enumerable.Repeat(subtree, hit ? 1 : 0)).ToList();
        }
    }
}

namespace System.Windows.Media.Imaging {
    public class BitmapImage : ImageSource {
        public BitmapImage(Uri uriSource) {
            UriSource = uriSource;
        }

        public Uri UriSource { get; private set; }
    }
}

namespace System.Windows.Input {
    public class ManipulationCompletedEventArgs : EventArgs {
        internal ManipulationCompletedEventArgs(UIElement container, Point origin, Point translation) {
            ManipulationContainer = container;
            ManipulationOrigin = origin;
            TotalManipulation = new ManipulationDelta { Translation = translation };
        }

        public UIElement ManipulationContainer { get; private set; }
        public Point ManipulationOrigin { get; private set; }
        public ManipulationDelta TotalManipulation { get; private set; }
    }

    public class ManipulationDelta {
        public Point Translation { get; internal set; }
    }
}
