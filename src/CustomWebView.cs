/*
 * Extends the Forms WebView with bindable properties that the Android renderer reads and writes:
 * the document location and type, search text, scroll offset, active screen size and a navigation
 * flag. The delegate properties work the other way, because their default binding modes are
 * OneWayToSource or TwoWay. The renderer fills them for .fb2 documents, and a bound view model can
 * then reload, go back, ask about back history or restore the scroll offset. Taps come back out
 * through FireClick, which raises one of two events depending on whether the touch counted as
 * central.
 */
using System;
using Xamarin.Forms;

namespace com.jalletix.prog
{
    public class CustomWebView : WebView, IGestureRecognizer
    {
        /// <summary>
        /// Document reference. For .pdf the renderer appends it after Path in the viewer's file
        /// query. For .fb2 it is passed as the HTML markup itself.
        /// </summary>
        public string Uri
        {
            get { return (string)GetValue(UriProperty); }
            set { SetValue(UriProperty, value); }
        }
        /// <summary>
        /// Base location. It is prefixed to Uri in the PDF viewer query and used as the base URL
        /// for .fb2 content.
        /// </summary>
        public string Path
        {
            get { return (string)GetValue(PathProperty); }
            set { SetValue(PathProperty, value); }
        }
        /// <summary>
        /// Trimmed and used as the preference key prefix '&lt;FileName&gt;_Hight' for the stored
        /// content height. The untrimmed value forms '&lt;FileName&gt;_Now' on dispose. It must not
        /// be null for .fb2, because Trim is called on it.
        /// </summary>
        public string FileName
        {
            get { return (string)GetValue(FileNameProperty); }
            set { SetValue(FileNameProperty, value); }
        }
        /// <summary>
        /// Each change makes the renderer call FindAllAsync with the new text. Every scroll resets
        /// it to null, so a non-null value raises one more change and passes null to FindAllAsync.
        /// </summary>
        public string FindString
        {
            get { return (string)GetValue(FindStringProperty); }
            set { SetValue(FindStringProperty, value); }
        }
        /// <summary>
        /// Vertical scroll offset in pixels, overwritten on every scroll. FindAllAsyncCommand and
        /// ViewWebViewClient.OnPageFinished write it back to the native ScrollY.
        /// </summary>
        public int FindScrollY
        {
            get { return (int)GetValue(FindScrollYProperty); }
            set { SetValue(FindScrollYProperty, value); }
        }
        /// <summary>
        /// Selects the renderer's loading path, either ".pdf" or ".fb2". For any other value the
        /// renderer loads nothing.
        /// </summary>
        public string UriType
        {
            get { return (string)GetValue(UriTypeProperty); }
            set { SetValue(UriTypeProperty, value); }
        }
        /// <summary>
        /// Screen height in pixels, split into fifths with integer division for the tap zones. For
        /// example, 1003 gives a centre band from 1003/5*2 = 400 to 600, not 401.
        /// </summary>
        public int HeightActive
        {
            get { return (int)GetValue(HeightPropertyActive); }
            set { SetValue(HeightPropertyActive, value); }
        }
        /// <summary>
        /// Screen width in pixels, split into fifths in the same way as HeightActive.
        /// </summary>
        public int WidthActive
        {
            get { return (int)GetValue(WidthPropertyActive); }
            set { SetValue(WidthPropertyActive, value); }
        }
        /// <summary>
        /// Set to 1 by a centre tap and to 0 by a tap outside every zone. Corner taps leave it
        /// unchanged.
        /// </summary>
        public int NavigateVisible
        {
            get { return (int)GetValue(NavigatePropertyVisible); }
            set { SetValue(NavigatePropertyVisible, value); }
        }
        /// <summary>
        /// Receives a delegate that reloads the native view, or does nothing if the view is gone.
        /// </summary>
        public Action RefreshCommand
        {
            get { return (Action)GetValue(RefreshCommandProperty); }
            set { SetValue(RefreshCommandProperty, value); }
        }
        public Action GoBackCommand
        {
            get { return (Action)GetValue(GoBackCommandProperty); }
            set { SetValue(GoBackCommandProperty, value); }
        }
        /// <summary>
        /// The delegate the renderer assigns sets the native scroll to FindScrollY and performs no
        /// search.
        /// </summary>
        public Action FindAllAsyncCommand
        {
            get { return (Action)GetValue(FindAllAsyncCommandProperty); }
            set { SetValue(FindAllAsyncCommandProperty, value); }
        }

        /// <summary>
        /// Returns false once the native view is gone, and otherwise its CanGoBack result.
        /// </summary>
        public Func<bool> CanGoBackFunction
        {
            get { return (Func<bool>)GetValue(CanGoBackFunctionProperty); }
            set { SetValue(CanGoBackFunctionProperty, value); }
        }

        public Func<string, System.Threading.Tasks.Task<string>> EvaluateJavascript
        {
            get { return (Func<string, System.Threading.Tasks.Task<string>>)GetValue(EvaluateJavascriptProperty); }
            set { SetValue(EvaluateJavascriptProperty, value); }
        }
        //Событие
        public event EventHandler TappedOrClickEvent;
        public event EventHandler TappedOrClickOther;
        /// <summary>
        /// center picks the event: true raises TappedOrClickEvent and false raises
        /// TappedOrClickOther. With no subscribers nothing happens.
        /// </summary>
        public void FireClick(EventArgs e, bool center)
        {
            if (center) TappedOrClickEvent?.Invoke(this, e);
            else TappedOrClickOther?.Invoke(this, e);
        }
        /// <summary>
        /// Backing registrations: the string properties default to null and the int properties to
        /// 0.
        /// </summary>
        public static readonly BindableProperty UriProperty = BindableProperty.Create(propertyName: "Uri", returnType: typeof(string), declaringType: typeof(CustomWebView), defaultValue: default(string));
        public static readonly BindableProperty PathProperty = BindableProperty.Create(propertyName: "Path", returnType: typeof(string), declaringType: typeof(CustomWebView), defaultValue: default(string));
        public static readonly BindableProperty FileNameProperty = BindableProperty.Create(propertyName: "FileName", returnType: typeof(string), declaringType: typeof(CustomWebView), defaultValue: default(string));
        public static readonly BindableProperty FindStringProperty = BindableProperty.Create(propertyName: "FindString", returnType: typeof(string), declaringType: typeof(CustomWebView), defaultValue: default(string));

        public static readonly BindableProperty FindScrollYProperty = BindableProperty.Create(propertyName: "FindScrollY", returnType: typeof(int), declaringType: typeof(CustomWebView), defaultValue: 0);
        public static readonly BindableProperty UriTypeProperty = BindableProperty.Create(propertyName: "UriType", returnType: typeof(string), declaringType: typeof(CustomWebView), defaultValue: default(string));
        public static readonly BindableProperty HeightPropertyActive = BindableProperty.Create(propertyName: "HeightActive", returnType: typeof(int), declaringType: typeof(CustomWebView), defaultValue: 0);
        public static readonly BindableProperty WidthPropertyActive = BindableProperty.Create(propertyName: "WidthActive", returnType: typeof(int), declaringType: typeof(CustomWebView), defaultValue: 0);
        public static readonly BindableProperty NavigatePropertyVisible = BindableProperty.Create(propertyName: "NavigateVisible", returnType: typeof(int), declaringType: typeof(CustomWebView), defaultValue: 0);
        /// <summary>
        /// The delegate-typed properties default to null, so calling them before the renderer
        /// assigns them throws.
        /// </summary>
        public static BindableProperty RefreshCommandProperty = BindableProperty.Create(
            propertyName: "RefreshCommand",
            returnType: typeof(Action),
            declaringType: typeof(CustomWebView),
            defaultValue: default(Action),
            defaultBindingMode: BindingMode.OneWayToSource);

        public static BindableProperty GoBackCommandProperty = BindableProperty.Create(
            propertyName: "GoBackCommand",
            returnType: typeof(Action),
            declaringType: typeof(CustomWebView),
            defaultValue: default(Action),
            defaultBindingMode: BindingMode.OneWayToSource);

        public static BindableProperty FindAllAsyncCommandProperty = BindableProperty.Create(
            propertyName: "FindAllAsyncCommand",
            returnType: typeof(Action),
            declaringType: typeof(CustomWebView),
            defaultValue: default(Action),
            defaultBindingMode: BindingMode.TwoWay);

        public static BindableProperty CanGoBackFunctionProperty = BindableProperty.Create(
            propertyName: "CanGoBackFunction",
            returnType: typeof(Func<bool>),
            declaringType: typeof(CustomWebView),
            defaultValue: default(Func<bool>),
            defaultBindingMode: BindingMode.OneWayToSource);

        public static BindableProperty EvaluateJavascriptProperty = BindableProperty.Create(
            propertyName: "EvaluateJavascript",
            returnType: typeof(Func<string, System.Threading.Tasks.Task<string>>),
            declaringType: typeof(CustomWebView),
            defaultValue: default(Func<string, System.Threading.Tasks.Task<string>>),
            defaultBindingMode: BindingMode.OneWayToSource);
    }
}
