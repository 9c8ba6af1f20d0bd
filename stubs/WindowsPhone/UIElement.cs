// Stands in for the phone: the elements of Silverlight, with their names, sizes, data contexts and
// bindings, placed by their Canvas offsets. Nothing is drawn.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace System.Windows {
    public abstract class UIElement {
        internal readonly Dictionary<string, object> Attached = new Dictionary<string, object>();
        internal FrameworkElement Parent;

        public Visibility Visibility { get; set; }

        public event EventHandler<ManipulationCompletedEventArgs> ManipulationCompleted;

        internal virtual IEnumerable<UIElement> LogicalChildren {
            get { return Enumerable.Empty<UIElement>(); }
        }

        internal void OnManipulationCompleted(ManipulationCompletedEventArgs e) {
            ManipulationCompleted?.Invoke(this, e);
        }

        /// <summary>
        /// Null stands for the host: the transform adds this element's place in it.
        /// </summary>
        public GeneralTransform TransformToVisual(UIElement visual) {
            Point from = Position(this);
            Point to = visual == null ? new Point() : Position(visual);
            return new GeneralTransform(from.X - to.X, from.Y - to.Y);
        }

        /// <summary>
        /// The Canvas offsets of the element and all its parents added up.
        /// </summary>
        internal static Point Position(UIElement element) {
            var at = new Point();
            for (; element != null; element = element.Parent) {
                at.X += Canvas.GetLeft(element);
                at.Y += Canvas.GetTop(element);
            }
            return at;
        }

        internal T GetAttached<T>(string name) {
            object value;
            return Attached.TryGetValue(name, out value) ? (T)value : default(T);
        }
    }

    public class FrameworkElement : UIElement {
        private object dataContext;
        private readonly List<Binding> bindings = new List<Binding>();

        public string Name { get; set; }
        public double Width { get; set; } = double.NaN;
        public double Height { get; set; } = double.NaN;
        public HorizontalAlignment HorizontalAlignment { get; set; }
        public VerticalAlignment VerticalAlignment { get; set; }

        /// <summary>
        /// Inherited from the parent unless set here; setting it updates the bindings below.
        /// </summary>
        public object DataContext {
            get { return dataContext ?? Parent?.DataContext; }
            set {
                dataContext = value;
                UpdateBindings();
            }
        }

        public object FindName(string name) {
            if (Name == name) {
                return this;
            }
            return LogicalChildren.Select(child => (child as FrameworkElement)?.FindName(name)).FirstOrDefault(found => found != null);
        }

        internal void AddBinding(PropertyInfo property, string path) {
            bindings.Add(new Binding { Property = property, Path = path.Split('.') });
        }

        /// <summary>
        /// A DataContext binding reads the parent's context, the others this element's. As with a
        /// one-way binding, the element takes a value only when the source's value has changed, so
        /// a choice made on the screen stays until then.
        /// </summary>
        internal void UpdateBindings() {
            foreach (Binding binding in bindings.OrderBy(b => b.Property.Name != "DataContext")) {
                bool isContext = binding.Property.Name == "DataContext";
                object value = isContext ? Parent?.DataContext : DataContext;
                foreach (string part in binding.Path) {
                    value = value?.GetType().GetProperty(part)?.GetValue(value);
                }
                if (binding.IsSet && Equals(value, binding.Value)) {
                    continue;
                }
                binding.IsSet = true;
                binding.Value = value;
                if (isContext) {
                    dataContext = value;
                } else {
                    binding.Property.SetValue(this, binding.Property.PropertyType == typeof(string) ? value?.ToString() : value);
                }
            }
            foreach (FrameworkElement child in LogicalChildren.OfType<FrameworkElement>()) {
                child.UpdateBindings();
            }
        }

        private class Binding {
            public PropertyInfo Property;
            public string[] Path;
            public object Value;
            public bool IsSet;
        }
    }
}
