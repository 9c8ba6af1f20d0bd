// Stands in for the phone's XAML parser: builds a view's elements onto its component from the XAML
// embedded in the app, for what the app's views use: element types, literal attributes, attached
// Grid and Canvas properties, events wired by name, children, x:Name and {Binding Path}.
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Xml.Linq;

namespace System.Windows {
    internal static class XamlLoader {
        internal static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";

        /// <summary>
        /// The XAML is the app's embedded resource named as the Uri's last part.
        /// </summary>
        internal static XElement Read(Assembly assembly, Uri uri) {
            string name = uri.OriginalString.Substring(uri.OriginalString.LastIndexOf('/') + 1);
            using (Stream stream = assembly.GetManifestResourceStream(name)) {
                return XElement.Load(stream);
            }
        }

        internal static void Load(object component, XElement root) {
            Fill(component, root, component);
            (component as FrameworkElement)?.UpdateBindings();
        }

        private static void Fill(object target, XElement element, object component) {
            foreach (XAttribute attribute in element.Attributes().Where(a => !a.IsNamespaceDeclaration && a.Name != X + "Class")) {
                Set(target, attribute.Name == X + "Name" ? "Name" : attribute.Name.LocalName, attribute.Value, component);
            }
            foreach (XElement child in element.Elements()) {
                string name = child.Name.LocalName;
                if (name.Contains('.')) {
                    var list = target.GetType().GetProperty(name.Substring(name.IndexOf('.') + 1)).GetValue(target) as IList;
                    foreach (XElement item in child.Elements()) {
                        list.Add(Create(item, component));
                    }
                } else if (target is Panel) {
                    (target as Panel).Children.Add(Create(child, component) as UIElement);
                } else if (target is ListBox) {
                    (target as ListBox).Items.Add(Create(child, component));
                } else {
                    target.GetType().GetProperty("Content").SetValue(target, Create(child, component));
                }
            }
        }

        private static object Create(XElement element, object component) {
            object item = Activator.CreateInstance(StandInType(element.Name.LocalName));
            Fill(item, element, component);
            return item;
        }

        private static Type StandInType(string name) {
            return typeof(XamlLoader).Assembly.GetTypes().First(type => type.Name == name);
        }

        /// <summary>
        /// Owner.Property is an attached property, a name of an event is wired to the component's
        /// method, and any other value is converted to the property's type.
        /// </summary>
        private static void Set(object target, string name, string value, object component) {
            if (name.Contains('.')) {
                MethodInfo setter = StandInType(name.Substring(0, name.IndexOf('.'))).GetMethod("Set" + name.Substring(name.IndexOf('.') + 1));
                setter.Invoke(null, new[] { target, Convert(value, setter.GetParameters()[1].ParameterType) });
                return;
            }
            EventInfo e = target.GetType().GetEvent(name);
            if (e != null) {
                MethodInfo handler = component.GetType().GetMethod(value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                e.AddEventHandler(target, Delegate.CreateDelegate(e.EventHandlerType, component, handler));
                return;
            }
            PropertyInfo property = target.GetType().GetProperty(name);
            if (value.StartsWith("{Binding")) {
                (target as FrameworkElement).AddBinding(property, value.Substring(8).TrimEnd('}').Trim().Replace("Path=", ""));
            } else {
                property.SetValue(target, Convert(value, property.PropertyType));
            }
        }

        private static object Convert(string value, Type type) {
            if (type == typeof(object) || type == typeof(string)) {
                return value;
            }
            return TypeDescriptor.GetConverter(type).ConvertFromInvariantString(value);
        }
    }
}
