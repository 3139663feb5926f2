// Stand-in for Xamarin.Forms.Platform.Android: renderers turn the app's elements into stand-in Android views.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public class ExportRendererAttribute : Attribute
    {
        public ExportRendererAttribute(Type handler, Type target)
        {
            Handler = handler;
            Target = target;
        }

        public Type Handler { get; }
        public Type Target { get; }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public interface IWebViewDelegate
    {
    }

    public static class ColorExtensions
    {
        public static global::Android.Graphics.Color ToAndroid(this Color self) =>
            global::Android.Graphics.Color.Argb((int)(self.A * 255), (int)(self.R * 255), (int)(self.G * 255), (int)(self.B * 255));
    }

    public class ElementChangedEventArgs<TElement> : EventArgs
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    // The base of every renderer: a view group holding the renderers of the element's children.
    public abstract class Renderer : global::Android.Views.ViewGroup
    {
        protected Renderer(Context context) : base(context)
        {
        }

        internal VisualElement VisualElement { get; set; }

        internal abstract void SetElement(VisualElement element);

        internal void Realize(Element element)
        {
            foreach (var child in element.LogicalChildren)
            {
                AddChild(child);
            }
            element.ChildAdded += AddChild;
        }

        void AddChild(Element child)
        {
            if (child is VisualElement visual)
            {
                AddView(FormsApplicationActivity.CreateRenderer(visual, Context));
            }
        }

        // A child is hidden when it sits in a grid row of no height.
        public override ViewStates Visibility
        {
            get
            {
                // Reports Gone for a child placed in a zero-height grid row, whereas Xamarin.Forms
                // hides such a child through the row's height rather than through the native
                // view's visibility.
                bool hidden = VisualElement?.Parent is Grid grid && grid.RowDefinitions.Count > Grid.GetRow(VisualElement)
                    && grid.RowDefinitions[Grid.GetRow(VisualElement)].Height.Value == 0;
                return hidden ? ViewStates.Gone : base.Visibility;
            }
            set => base.Visibility = value;
        }

        internal void DisposeTree()
        {
            foreach (var child in Shown.OfType<Renderer>())
            {
                child.DisposeTree();
            }
            Dispose();
        }

        protected override string Describe() => VisualElement is Slider slider ? $"<slider {slider.Value:0}/{slider.Maximum:0}>" : null;
    }

    public class VisualElementRenderer<TElement> : Renderer where TElement : VisualElement
    {
        public VisualElementRenderer(Context context) : base(context)
        {
        }

        public TElement Element { get; private set; }

        internal override void SetElement(VisualElement element)
        {
            Element = (TElement)element;
            VisualElement = element;
            // The old element is always null and the PropertyChanged handler is never detached,
            // so, unlike Xamarin.Forms, setting a second element would leave the first one still
            // wired to this renderer.
            OnElementChanged(new ElementChangedEventArgs<TElement>(null, Element));
            element.PropertyChanged += (sender, e) => OnElementPropertyChanged(sender, e);
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e)
        {
            Realize(e.NewElement);
        }

        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }
    }

    public class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : View where TNativeView : global::Android.Views.View
    {
        public ViewRenderer(Context context) : base(context)
        {
        }

        public TNativeView Control { get; private set; }

        protected void SetNativeControl(TNativeView control)
        {
            Control = control;
            AddView(control);
        }
    }

    public class WebViewRenderer : ViewRenderer<WebView, global::Android.Webkit.WebView>, IWebViewDelegate
    {
        public WebViewRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<WebView> e)
        {
            if (Control == null)
            {
                SetNativeControl(new global::Android.Webkit.WebView(Context));
            }
            base.OnElementChanged(e);
        }
    }

    public class NavigationRenderer : VisualElementRenderer<NavigationPage>
    {
        public NavigationRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<NavigationPage> e)
        {
            base.OnElementChanged(e);
            var actionBar = ((Activity)Context).ActionBar;
            // Only the page that is current at this moment is watched for HasNavigationBar; unlike
            // Xamarin.Forms, a page that becomes current later does not toggle the action bar.
            e.NewElement.CurrentPage.PropertyChanged += (sender, args) =>
            {
                if (args.PropertyName == NavigationPage.HasNavigationBarProperty.PropertyName)
                {
                    if (NavigationPage.GetHasNavigationBar(e.NewElement.CurrentPage))
                    {
                        actionBar.Show();
                    }
                    else
                    {
                        actionBar.Hide();
                    }
                }
            };
        }
    }

    public class FormsApplicationActivity : Activity
    {
        class ToolbarClick : Java.Lang.Object, IMenuItemOnMenuItemClickListener
        {
            public ToolbarItem Item;

            public bool OnMenuItemClick(IMenuItem item)
            {
                Item.Activate();
                return true;
            }
        }

        static readonly Dictionary<Type, Type> renderers = new Dictionary<Type, Type>();
        Renderer root;

        public static global::Android.Views.View CreateRenderer(VisualElement element, Context context)
        {
            var type = element.GetType();
            while (!renderers.ContainsKey(type) && type != typeof(WebView) && type != typeof(NavigationPage) && type != typeof(object))
            {
                type = type.BaseType;
            }
            // An element type with no exported renderer, other than WebView and NavigationPage,
            // gets the generic VisualElementRenderer, which shows only its children, unlike
            // Xamarin.Forms, which has built-in renderers such as a label's.
            var rendererType = renderers.TryGetValue(type, out var registered) ? registered
                : type == typeof(WebView) ? typeof(WebViewRenderer) : type == typeof(NavigationPage) ? typeof(NavigationRenderer) : typeof(VisualElementRenderer<VisualElement>);
            var renderer = (Renderer)Activator.CreateInstance(rendererType, context);
            renderer.SetElement(element);
            return renderer;
        }

        protected void LoadApplication(Application application)
        {
            Application.Current = application;
            foreach (var export in application.GetType().Assembly.GetCustomAttributes<ExportRendererAttribute>())
            {
                renderers[export.Handler] = export.Target;
            }
            var page = application.MainPage;
            root = (Renderer)CreateRenderer(page, this);
            SetContentView(root);
            page.SendAppearing();
            Phone.Idle += () =>
            {
                // The page size is set to the full display in pixels on each idle, unlike
                // Xamarin.Forms, which lays pages out in device-independent units.
                page.Width = Resources.DisplayMetrics.WidthPixels;
                page.Height = Resources.DisplayMetrics.HeightPixels;
            };
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            var page = Application.Current.MainPage is NavigationPage navigation ? navigation.CurrentPage : Application.Current.MainPage;
            foreach (var item in page.ToolbarItems)
            {
                menu.Add(item.Text).SetOnMenuItemClickListener(new ToolbarClick { Item = item });
            }
            return true;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            root?.DisposeTree();
            root = null;
        }
    }
}
