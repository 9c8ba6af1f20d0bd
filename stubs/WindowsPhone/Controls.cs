// Stands in for the phone: the Silverlight controls and panels that the app's views use, holding
// their values; a tap on a button is OnClick. Nothing is drawn.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;
using Microsoft.Phone.Controls;

namespace System.Windows.Controls {
    public class UIElementCollection : Collection<UIElement> {
        private readonly FrameworkElement owner;

        internal UIElementCollection(FrameworkElement owner) {
            this.owner = owner;
        }

        /// <summary>
        /// An element that already has a parent just gets this owner as its Parent, whereas
        /// Silverlight throws when a child is added twice.
        /// </summary>
        protected override void InsertItem(int index, UIElement item) {
            item.Parent = owner;
            base.InsertItem(index, item);
        }
    }

    public class Panel : FrameworkElement {
        public Panel() {
            Children = new UIElementCollection(this);
        }

        public UIElementCollection Children { get; private set; }

        internal override IEnumerable<UIElement> LogicalChildren {
            get { return Children; }
        }
    }

    public class StackPanel : Panel { }

    public class Canvas : Panel {
        public static void SetLeft(UIElement element, double length) {
            element.Attached["Canvas.Left"] = length;
        }

        public static double GetLeft(UIElement element) {
            return element.GetAttached<double>("Canvas.Left");
        }

        public static void SetTop(UIElement element, double length) {
            element.Attached["Canvas.Top"] = length;
        }

        public static double GetTop(UIElement element) {
            return element.GetAttached<double>("Canvas.Top");
        }
    }

    public class Grid : Panel {
        public List<RowDefinition> RowDefinitions { get; } = new List<RowDefinition>();

        public static void SetRow(FrameworkElement element, int value) {
            element.Attached["Grid.Row"] = value;
        }

        public static int GetRow(FrameworkElement element) {
            return element.GetAttached<int>("Grid.Row");
        }
    }

    public class RowDefinition { }

    public class ContentControl : FrameworkElement {
        private object content;

        public object Content {
            get { return content; }
            set {
                content = value;
                if (value is UIElement) {
                    (value as UIElement).Parent = this;
                }
            }
        }

        internal override IEnumerable<UIElement> LogicalChildren {
            get { return Enumerable.Repeat(Content as UIElement, Content is UIElement ? 1 : 0); }
        }
    }

    public abstract class ButtonBase : ContentControl {
        internal abstract void OnClick();
    }

    public class Button : ButtonBase {
        public event EventHandler<RoutedEventArgs> Click;

        internal override void OnClick() {
            Click?.Invoke(this, new RoutedEventArgs());
        }
    }

    public class CheckBox : ButtonBase {
        public bool? IsChecked { get; set; }

        /// <summary>
        /// Flips IsChecked and raises no Click, Checked or Unchecked event, unlike Silverlight's
        /// CheckBox.
        /// </summary>
        internal override void OnClick() {
            IsChecked = IsChecked != true;
        }
    }

    /// <summary>
    /// Opens NavigateUri in the application's frame.
    /// </summary>
    public class HyperlinkButton : ButtonBase {
        public Uri NavigateUri { get; set; }

        internal override void OnClick() {
            (Application.Current.RootVisual as PhoneApplicationFrame).Navigate(NavigateUri);
        }
    }

    /// <summary>
    /// Holds its items, given as children or through ItemsSource, and the index of the selected one.
    /// </summary>
    public class ListBox : FrameworkElement {
        public List<object> Items { get; } = new List<object>();
        /// <summary>
        /// Setting it raises no SelectionChanged event, unlike Silverlight's ListBox.
        /// </summary>
        public int SelectedIndex { get; set; } = -1;

        public IEnumerable ItemsSource {
            // Returns the Items list, never null, whereas Silverlight returns whatever ItemsSource
            // was set to, which is null by default.
            get { return Items; }
            set {
                Items.Clear();
                Items.AddRange((value ?? new object[0]).Cast<object>());
            }
        }

        public object SelectedItem {
            get { return SelectedIndex >= 0 && SelectedIndex < Items.Count ? Items[SelectedIndex] : null; }
            set { SelectedIndex = Items.IndexOf(value); }
        }
    }

    public class ListBoxItem : ContentControl { }

    public class TextBlock : FrameworkElement {
        public string Text { get; set; }
    }

    public class Image : FrameworkElement {
        public ImageSource Source { get; set; }
    }
}
