// Part of the stand-in for the Windows Runtime: reads a XAML file at run time and builds its
// elements under the component, as Application.LoadComponent does on Windows.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Markup;

namespace Windows.UI.Xaml
{
    internal static class XamlLoader
    {
        private const string Presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        private static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";
        private static readonly string[] presentationNamespaces =
        {
            "Windows.UI.Xaml", "Windows.UI.Xaml.Controls", "Windows.UI.Xaml.Media", "Windows.UI.Xaml.Media.Animation"
        };

        internal static void Load(object component, Uri resourceLocator)
        {
            string file = Path.Combine(AppContext.BaseDirectory, resourceLocator.AbsolutePath.TrimStart('/'));
            Fill(component, XDocument.Load(file).Root, new Dictionary<string, object>(), component, null);
        }

        /// <summary>The type a XAML name stands for, or null where there is none.</summary>
        private static Type Resolve(XNamespace ns, string name)
        {
            // Here the presentation namespace maps to just these four CLR namespaces. On Windows
            // it also covers others, such as Windows.UI.Xaml.Shapes and Windows.UI.Xaml.Documents.
            var candidates = ns == Presentation ? presentationNamespaces.Select(n => n + "." + name)
                : ns.NamespaceName.StartsWith("using:") ? new[] { ns.NamespaceName.Substring(6) + "." + name }
                : Enumerable.Empty<string>();
            return candidates.SelectMany(full => AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(full)))
                .FirstOrDefault(t => t != null);
        }

        private static object Create(XElement element, Dictionary<string, object> scope, object component, FrameworkElement parent)
        {
            Type type = Resolve(element.Name.Namespace, element.Name.LocalName)
                ?? throw new InvalidOperationException("Unknown XAML element " + element.Name);
            object obj = Activator.CreateInstance(type);
            Fill(obj, element, scope, component, parent);
            return obj;
        }

        private static void Fill(object obj, XElement element, Dictionary<string, object> scope, object component, FrameworkElement parent)
        {
            if (obj is FrameworkElement fe)
            {
                fe.Scope = scope;
                fe.Parent = fe.Parent ?? parent;
                parent = fe;
            }
            foreach (var attribute in element.Attributes().Where(a => !a.IsNamespaceDeclaration))
            {
                if (attribute.Name == X + "Name")
                {
                    scope[attribute.Value] = obj;
                    obj.GetType().GetProperty("Name")?.SetValue(obj, attribute.Value);
                }
                else if (attribute.Name.Namespace == XNamespace.None)
                    SetMember(obj, element.Name.Namespace, attribute.Name.LocalName, attribute.Value, component);
            }
            var content = obj.GetType().GetCustomAttribute<ContentPropertyAttribute>(true);
            foreach (var child in element.Elements())
            {
                string[] parts = child.Name.LocalName.Split('.');
                if (parts.Length == 1)
                    Add(obj, obj.GetType().GetProperty(content.Name), null, child, scope, component, parent);
                else
                {
                    // Owner.Property: the element's own property, else an attached collection of Owner's.
                    var property = obj.GetType().GetProperty(parts[1]);
                    var attached = Resolve(child.Name.Namespace, parts[0])?.GetMethod("Get" + parts[1]);
                    if (property != null || attached != null)
                        foreach (var item in child.Elements())
                            Add(obj, property, attached, item, scope, component, parent);
                }
            }
        }

        /// <summary>Adds a child to a list or dictionary property, or sets the property to it.</summary>
        private static void Add(object obj, PropertyInfo property, MethodInfo attached, XElement child,
            Dictionary<string, object> scope, object component, FrameworkElement parent)
        {
            object item = Create(child, scope, component, parent);
            object current = attached != null ? attached.Invoke(null, new[] { obj }) : property.GetValue(obj);
            if (current is IDictionary dictionary)
                dictionary[child.Attribute(X + "Key").Value] = item;
            else if (current is IList list)
                list.Add(item);
            else
                property.SetValue(obj, item);
        }

        private static void SetMember(object obj, XNamespace ns, string name, string value, object component)
        {
            string[] parts = name.Split('.');
            name = parts.Last();
            var evt = obj.GetType().GetEvent(name);
            var property = obj.GetType().GetProperty(name);
            if (evt != null)
            {
                var handler = component.GetType().GetMethod(value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                evt.AddEventHandler(obj, Delegate.CreateDelegate(evt.EventHandlerType, component, handler));
            }
            else if (property != null && value.StartsWith("{Binding"))
            {
                var binding = new Binding
                {
                    Target = (FrameworkElement)obj,
                    TargetProperty = property,
                    Path = value.Substring(8).Trim(' ', '}').Replace("Path=", "")
                };
                binding.Target.Bindings.Add(binding);
                binding.Update();
            }
            else if (property != null && value.StartsWith("{StaticResource "))
            {
                // Only the application's resources are searched in this stub. On Windows a
                // StaticResource is looked up first in the resources of the element and of the
                // elements above it.
                property.SetValue(obj, Application.Current.Resources[value.Substring(16).Trim(' ', '}')]);
            }
            else if (property != null && property.CanWrite)
                property.SetValue(obj, Convert(value, property.PropertyType));
            else if (parts.Length == 2)
                Resolve(ns, parts[0])?.GetMethod("Set" + name)?.Invoke(null, new object[] { obj, value });
        }

        /// <summary>A XAML text as a value of the type: string, bool, number or enum.</summary>
        internal static object Convert(object value, Type type)
        {
            if (!(value is string text) || type == typeof(string) || type == typeof(object)) return value;
            return type.IsEnum ? Enum.Parse(type, text) : global::System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }
}
