// Stand-in for Xamarin.Forms core: bindable properties, and the pages, layouts and views the app uses.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Android.Content;
using Android.OS;

namespace Xamarin.Forms
{
    public enum BindingMode
    {
        TwoWay,
        OneWay,
        OneWayToSource
    }

    public class BindableProperty
    {
        public string PropertyName { get; private set; }
        public object DefaultValue { get; private set; }

        /// <summary>
        /// Keeps only the name and the default. The types and the binding mode are dropped, so
        /// unlike Xamarin.Forms no value is type-checked.
        /// </summary>
        public static BindableProperty Create(string propertyName, Type returnType, Type declaringType, object defaultValue = null, BindingMode defaultBindingMode = BindingMode.OneWay)
        {
            return new BindableProperty { PropertyName = propertyName, DefaultValue = defaultValue };
        }
    }

    public class BindableObject : INotifyPropertyChanged
    {
        readonly Dictionary<BindableProperty, object> values = new Dictionary<BindableProperty, object>();

        public event PropertyChangedEventHandler PropertyChanged;

        public object GetValue(BindableProperty property) => values.TryGetValue(property, out var value) ? value : property.DefaultValue;

        public void SetValue(BindableProperty property, object value)
        {
            if (!Equals(GetValue(property), value))
            {
                values[property] = value;
                OnPropertyChanged(property.PropertyName);
            }
        }

        protected virtual void OnPropertyChanged(string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public class Element : BindableObject
    {
        internal readonly Dictionary<string, object> Names = new Dictionary<string, object>();

        public Element Parent { get; internal set; }

        // The elements inside this one, and the event the renderers follow when one is added.
        internal virtual IEnumerable<Element> LogicalChildren => Enumerable.Empty<Element>();
        internal event Action<Element> ChildAdded;

        internal void OnChildAdded(Element child)
        {
            child.Parent = this;
            ChildAdded?.Invoke(child);
        }
    }

    public static class NameScopeExtensions
    {
        /// <summary>
        /// A name that was never registered throws KeyNotFoundException from the dictionary, where
        /// Xamarin.Forms gives null.
        /// </summary>
        public static T FindByName<T>(this Element element, string name) => (T)element.Names[name];
    }

    public class VisualElement : Element
    {
        public static readonly BindableProperty WidthProperty = BindableProperty.Create("Width", typeof(double), typeof(VisualElement), -1d);
        public static readonly BindableProperty HeightProperty = BindableProperty.Create("Height", typeof(double), typeof(VisualElement), -1d);

        public double Width
        {
            get => (double)GetValue(WidthProperty);
            internal set => SetValue(WidthProperty, value);
        }

        public double Height
        {
            get => (double)GetValue(HeightProperty);
            internal set => SetValue(HeightProperty, value);
        }
    }

    public interface IGestureRecognizer
    {
    }

    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public struct Color
    {
        public Color(double r, double g, double b, double a)
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }

        public double R { get; }
        public double G { get; }
        public double B { get; }
        public double A { get; }

        public static Color Default => new Color(-1, -1, -1, -1);
        public static Color Transparent => new Color(0, 0, 0, 0);
        public static Color Gray => new Color(0.5, 0.5, 0.5, 1);

        /// <summary>
        /// Reads the hex digits as one number and keeps only its low 24 bits as red, green and
        /// blue, with alpha always 1. For example, "#FF8000" gives (1, 128/255, 0, 1).
        /// Xamarin.Forms also takes 3-, 4- and 8-digit forms and reads their alpha.
        /// </summary>
        public static Color FromHex(string hex)
        {
            int value = int.Parse(hex.TrimStart('#'), NumberStyles.HexNumber);
            return new Color((value >> 16 & 255) / 255d, (value >> 8 & 255) / 255d, (value & 255) / 255d, 1);
        }

        public static bool operator ==(Color left, Color right) => left.Equals(right);

        public static bool operator !=(Color left, Color right) => !left.Equals(right);

        public override bool Equals(object obj) => obj is Color other && (other.R, other.G, other.B, other.A) == (R, G, B, A);

        public override int GetHashCode() => HashCode.Combine(R, G, B, A);
    }

    public struct Thickness
    {
        /// <summary>
        /// All four sides are dropped, so every Thickness is the same empty value, whereas
        /// Xamarin.Forms keeps them.
        /// </summary>
        public Thickness(double left, double top, double right, double bottom)
        {
        }
    }

    public struct LayoutOptions
    {
        public static LayoutOptions FillAndExpand => new LayoutOptions();
    }

    public enum GridUnitType
    {
        Absolute,
        Star
    }

    public struct GridLength
    {
        /// <summary>
        /// The unit type is dropped and only Value is kept, unlike Xamarin.Forms, which keeps the
        /// GridUnitType.
        /// </summary>
        public GridLength(double value, GridUnitType type)
        {
            Value = value;
        }

        public double Value { get; }
    }

    public class RowDefinition : BindableObject
    {
        public GridLength Height { get; set; } = new GridLength(1, GridUnitType.Star);
    }

    public class ColumnDefinition : BindableObject
    {
        public GridLength Width { get; set; } = new GridLength(1, GridUnitType.Star);
    }

    public class ValueChangedEventArgs : EventArgs
    {
        public ValueChangedEventArgs(double newValue)
        {
            NewValue = newValue;
        }

        public double NewValue { get; }
    }

    public class ToolbarItem : Element
    {
        public string Text { get; set; }

        public event EventHandler Clicked;

        internal void Activate() => Clicked?.Invoke(this, EventArgs.Empty);
    }

    public class View : VisualElement
    {
        public LayoutOptions HorizontalOptions { get; set; }
        public LayoutOptions VerticalOptions { get; set; }
    }

    public class ContentView : View
    {
        View content;

        public Thickness Padding { get; set; }

        public View Content
        {
            get => content;
            // Setting null throws here, because OnChildAdded sets the child's Parent, while
            // Xamarin.Forms allows the content to be cleared.
            set
            {
                content = value;
                OnChildAdded(value);
            }
        }

        internal override IEnumerable<Element> LogicalChildren => content == null ? base.LogicalChildren : new[] { content };
    }

    public class Frame : ContentView
    {
        public Color OutlineColor { get; set; }
    }

    public class Slider : View
    {
        double value;

        public double Maximum { get; set; } = 1;

        public double Value
        {
            get => value;
            set
            {
                double old = this.value;
                this.value = Math.Clamp(value, 0, Math.Max(0, Maximum));
                if (old != this.value)
                {
                    ValueChanged?.Invoke(this, new ValueChangedEventArgs(this.value));
                }
            }
        }

        public event EventHandler<ValueChangedEventArgs> ValueChanged;
    }

    public class Grid : View
    {
        class ChildList : Collection<View>
        {
            readonly Grid grid;

            public ChildList(Grid grid)
            {
                this.grid = grid;
            }

            protected override void InsertItem(int index, View item)
            {
                base.InsertItem(index, item);
                grid.OnChildAdded(item);
            }
        }

        static readonly Dictionary<BindableObject, int> rows = new Dictionary<BindableObject, int>();

        public Grid()
        {
            Children = new ChildList(this);
        }

        public IList<View> Children { get; }
        public List<RowDefinition> RowDefinitions { get; } = new List<RowDefinition>();
        public List<ColumnDefinition> ColumnDefinitions { get; } = new List<ColumnDefinition>();

        internal override IEnumerable<Element> LogicalChildren => Children;

        public static int GetRow(BindableObject bindable) => rows.TryGetValue(bindable, out int row) ? row : 0;

        public static void SetRow(BindableObject bindable, int value) => rows[bindable] = value;

        /// <summary>
        /// Does nothing, so the column and span are lost; only rows are kept, in the static table.
        /// </summary>
        public static void SetColumn(BindableObject bindable, int value)
        {
        }

        public static void SetColumnSpan(BindableObject bindable, int value)
        {
        }
    }

    public class WebViewSource : BindableObject
    {
    }

    public class HtmlWebViewSource : WebViewSource
    {
        public string Html { get; set; }
    }

    public class WebView : View
    {
    }

    public class Page : VisualElement
    {
        public string Title { get; set; }
        public Thickness Padding { get; set; }
        public IList<ToolbarItem> ToolbarItems { get; } = new List<ToolbarItem>();

        protected virtual void OnAppearing()
        {
        }

        protected virtual void OnDisappearing()
        {
        }

        internal virtual void SendAppearing() => OnAppearing();
    }

    public class ContentPage : Page
    {
        View content;

        public View Content
        {
            get => content;
            set
            {
                content = value;
                OnChildAdded(value);
            }
        }

        internal override IEnumerable<Element> LogicalChildren => content == null ? base.LogicalChildren : new[] { content };
    }

    public class NavigationPage : Page
    {
        public static readonly BindableProperty HasNavigationBarProperty = BindableProperty.Create("HasNavigationBar", typeof(bool), typeof(Page), true);

        public NavigationPage(Page root)
        {
            CurrentPage = root;
            root.Parent = this;
        }

        public Page CurrentPage { get; }
        public Color BarBackgroundColor { get; set; }

        internal override IEnumerable<Element> LogicalChildren => new[] { CurrentPage };

        internal override void SendAppearing() => CurrentPage.SendAppearing();

        public static bool GetHasNavigationBar(BindableObject page) => (bool)page.GetValue(HasNavigationBarProperty);

        public static void SetHasNavigationBar(BindableObject page, bool value) => page.SetValue(HasNavigationBarProperty, value);
    }

    public class Application : Element
    {
        public static Application Current { get; internal set; }

        public Page MainPage { get; set; }
    }

    public static class Forms
    {
        [Obsolete]
        public static Context Context { get; private set; }

        /// <summary>
        /// Only stores the context, whereas the Xamarin.Forms Init also sets up its platform
        /// services.
        /// </summary>
        public static void Init(Context activity, Bundle bundle)
        {
#pragma warning disable CS0612
            Context = activity;
#pragma warning restore CS0612
        }
    }
}
