// Stand-in for Xamarin.Forms.Xaml: reads a page's embedded .xaml for just the elements and attributes the app uses.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Xamarin.Forms.Xaml
{
    public static class Extensions
    {
        static readonly XNamespace x = "http://schemas.microsoft.com/winfx/2009/xaml";

        public static TXaml LoadFromXaml<TXaml>(this TXaml view, Type callingType)
        {
            var assembly = callingType.Assembly;
            string name = assembly.GetManifestResourceNames().First(n => n.EndsWith(callingType.Name + ".xaml"));
            using (var stream = assembly.GetManifestResourceStream(name))
            {
                Apply(view, XDocument.Load(stream).Root, (Element)(object)view, callingType);
            }
            return view;
        }

        static Type TypeOf(XName name, Type callingType)
        {
            string ns = name.NamespaceName;
            return ns.StartsWith("clr-namespace:") ? callingType.Assembly.GetType(ns.Substring(14).Split(';')[0] + "." + name.LocalName)
                : typeof(Element).Assembly.GetType("Xamarin.Forms." + name.LocalName);
        }

        static object Create(XElement element, Element root, Type callingType)
        {
            var target = Activator.CreateInstance(TypeOf(element.Name, callingType));
            Apply(target, element, root, callingType);
            return target;
        }

        static void Apply(object target, XElement element, Element root, Type callingType)
        {
            foreach (var attribute in element.Attributes().Where(a => !a.IsNamespaceDeclaration && a.Name != x + "Class"))
            {
                string local = attribute.Name.LocalName;
                if (attribute.Name == x + "Name")
                {
                    root.Names[attribute.Value] = target;
                }
                else if (local.Contains('.'))
                {
                    var method = TypeOf(attribute.Name.Namespace + local.Split('.')[0], callingType).GetMethod("Set" + local.Split('.')[1]);
                    method.Invoke(null, new[] { target, Convert(attribute.Value, method.GetParameters()[1].ParameterType) });
                }
                else if (target.GetType().GetEvent(local) is EventInfo handler)
                {
                    handler.AddEventHandler(target, Delegate.CreateDelegate(handler.EventHandlerType, root, attribute.Value));
                }
                else
                {
                    var property = target.GetType().GetProperty(local);
                    property.SetValue(target, Convert(attribute.Value, property.PropertyType));
                }
            }
            foreach (var child in element.Elements())
            {
                if (child.Name.LocalName.Contains('.'))
                {
                    var list = (IList)target.GetType().GetProperty(child.Name.LocalName.Split('.')[1]).GetValue(target);
                    foreach (var item in child.Elements())
                    {
                        list.Add(Create(item, root, callingType));
                    }
                }
                else if (target is Grid grid)
                {
                    grid.Children.Add((View)Create(child, root, callingType));
                }
                else
                {
                    // Any parent other than a Grid gets its single child through a property named
                    // Content, unlike Xamarin.Forms, which uses the type's ContentProperty, so a
                    // StackLayout's children fail here.
                    target.GetType().GetProperty("Content").SetValue(target, Create(child, root, callingType));
                }
            }
        }

        static object Convert(string text, Type type)
        {
            if (type == typeof(GridLength))
            {
                // Only star and absolute lengths parse, so "Auto" throws, unlike the Xamarin.Forms
                // converter; markup extensions such as {Binding} are not evaluated either.
                return new GridLength(text == "*" ? 1 : double.Parse(text.TrimEnd('*'), CultureInfo.InvariantCulture), text.EndsWith("*") ? GridUnitType.Star : GridUnitType.Absolute);
            }
            return type.IsEnum ? Enum.Parse(type, text) : System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }
}
