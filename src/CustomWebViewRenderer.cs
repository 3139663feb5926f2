using System;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using System.ComponentModel;
using System.Net;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Preferences;
using AWebView = Android.Webkit.WebView;
using Android.Content.Res;
using AndroidX.AppCompat.Widget;
using Java.Interop;
using Java.Lang;
using static Android.Preferences.PreferenceActivity;
using Android.App;

[assembly: ExportRenderer(typeof(com.jalletix.prog.CustomWebView), typeof(com.jalletix.prog.CustomWebViewRenderer))]
namespace com.jalletix.prog
{
    /// <summary>
    /// Script bridge. Constructing it shows a progress dialog at once, and the dialog stays up
    /// until page script calls RowsStr.
    /// </summary>
    public class JsObject : Java.Lang.Object, IRunnable
    {
        public Context mContext;
        private ProgressDialog dialogPr;
        public JsObject(Context c)
        {
            mContext = c;
            if (dialogPr == null)
            {
                // The two true arguments make the dialog indeterminate and cancelable, so the user
                // can dismiss it before script reports.
                dialogPr = ProgressDialog.Show(mContext, "", mContext.GetString(Resource.String.Corrig_Wait), true, true);
            }
        }
        public void Run()
        {
        }
        /// <summary>
        /// Shows sizeHight as a short toast; availHeight is not read.
        /// </summary>
        [Export("OnEvent")]
        public void OnEvent(string sizeHight, string availHeight)
        {
            Toast.MakeText(mContext, sizeHight, ToastLength.Short).Show();
        }

        /// <summary>
        /// Dismisses the dialog first, then scales sizeHight by AvailHeight/640 and stores the
        /// result under the trimmed file name plus '_Hight'. For example, sizeHight 3200 with
        /// AvailHeight 1280 stores 3200*1280/640 = 6400. If no AvailHeight is stored, the value
        /// saved is 0.
        /// </summary>
        [Export("RowsStr")]
        [JavascriptInterface]
        [System.Obsolete]
        public void RowsStr(float sizeHight, string file, float height, int str, float hpage)
        {
            dialogPr.Dismiss();
            try
            {
                ISharedPreferences prefs = PreferenceManager.GetDefaultSharedPreferences( mContext);
                ISharedPreferencesEditor editor = prefs.Edit();
                var availH = prefs.GetInt("AvailHeight", 0);
               
                editor.PutInt($"{file.Trim()}_Hight", Convert.ToInt32(sizeHight * availH / 640f)).Commit();
            }
            catch (System.Exception ex)
            {
                // A failure, such as a null file, is shown as a toast instead of propagating into
                // the script call.
                Toast.MakeText(mContext, ex.Message, ToastLength.Short).Show();
            }
        }

    }
    public class CustomWebViewRenderer : WebViewRenderer, IWebViewDelegate
    {
        public CustomWebViewRenderer(Context context) : base(context)
        {
        }
        /// <summary>
        /// Default shared preferences, fetched again on each element change and read by the touch
        /// handler and Dispose.
        /// </summary>
        ISharedPreferences prefs;


        [System.Obsolete]
        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.WebView> e)
        {
            base.OnElementChanged(e);
            prefs = PreferenceManager.GetDefaultSharedPreferences(Context);
            // Only attaching a new element loads content; when NewElement is null nothing further
            // happens.
            if (e.NewElement != null)
            {
                var customWebView = Element as CustomWebView;
                switch (customWebView.UriType)
                    {
                    case ".pdf":
                        // Lets viewer.html, which is served from assets, fetch the document
                        // through a file URL.
                        Control.Settings.AllowUniversalAccessFromFileURLs = true;
                        // Path and Uri are encoded separately and concatenated, so the viewer's
                        // file parameter is Path followed directly by Uri.
                        string url = $"file:///android_asset/pdfjs/web/viewer.html" + $"?file={WebUtility.UrlEncode(customWebView.Path)}{WebUtility.UrlEncode(customWebView.Uri)}";
                        Control.LoadUrl(url);
                    break;
                    case ".fb2":
                    try
                    {
                        Control.Settings.SetRenderPriority(WebSettings.RenderPriority.High);
                        Control.Settings.CacheMode = Android.Webkit.CacheModes.NoCache;
                        // The view stays hidden while it loads and is configured, and becomes
                        // visible at the end of the try block. An exception before that point
                        // leaves it hidden.
                        Control.Visibility = ViewStates.Gone;
                        Control.LoadDataWithBaseURL(customWebView.Path, customWebView.Uri, "text/html", "UTF-8", null);
                        
                            Control.Settings.JavaScriptEnabled = true;
                        // The bridge, and with it the progress dialog, is added only while no
                        // height is stored for this file name. Once RowsStr has saved one, later
                        // openings skip measuring.
                        if (!prefs.All.ContainsKey(string.Format("{0}_Hight", customWebView.FileName.Trim())))
                        {
                                Control.AddJavascriptInterface(new JsObject(Context), "Android");
                            }
                        //**********TOUCH**************
                        Control.Touch -= Control_Touch;
                        // Removing each handler before adding it keeps a single subscription if
                        // the same native control passes through here again.
                        Control.Touch += Control_Touch;
                    Control.ScrollChange -= Scroll;
                    Control.ScrollChange += Scroll;
                    InitializeCommands((CustomWebView)e.NewElement);
                    Control.Visibility = ViewStates.Visible;
                    }
                    catch (System.Exception ex)
                    {
                        Toast.MakeText(Context, ex.Message, ToastLength.Short).Show();
                    }
                    break;
                    default: break;
                }

            }
        }
        /// <summary>
        /// Records each new offset on the element so FindAllAsyncCommand and OnPageFinished can
        /// restore it, then clears FindString.
        /// </summary>
        private void Scroll(object sender, Android.Views.View.ScrollChangeEventArgs e)
        {
            var customWebView = Element as CustomWebView;
            customWebView.FindScrollY = Control.ScrollY;
            customWebView.FindString = null;
        }
        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            // Only FindString changes reach the native control here.
            if (e.PropertyName == CustomWebView.FindStringProperty.PropertyName)
            {
                Control.FindAllAsync(((CustomWebView)Element).FindString);
            }
        }
        /// <summary>
        /// Only Down events are classified, against raw screen coordinates. A touch in the centre
        /// fifth on both axes shows navigation. A top corner pages up by AvailHeight, clamped at 0.
        /// A bottom corner pages down, clamped at the stored '_Hight' value. Anything else hides
        /// navigation. Example with AvailHeight 1280 and a stored height of 6400: from ScrollY
        /// 6000, a bottom-corner tap gives 7280, which is clamped to 6400.
        /// </summary>
        private void Control_Touch(object sender, Android.Views.View.TouchEventArgs e)
        {
            var customWebView = Element as CustomWebView;
            // A missing key yields 0, which pins paging down at ScrollY 0.
            var MaxRows = prefs.GetInt(string.Format("{0}_Hight", customWebView.FileName.Trim()), 0);
            var AvailHeight = prefs.GetInt("AvailHeight", 0);
            if (customWebView != null)
            {
                switch (e.Event.Action)
                {
                    case MotionEventActions.Down:
                        if (e.Event.RawY > customWebView.HeightActive / 5 * 2 && e.Event.RawY < customWebView.HeightActive / 5 * 3 && e.Event.RawX > customWebView.WidthActive / 5 * 2 && e.Event.RawX < customWebView.WidthActive / 5 * 3)
                        {
                            customWebView.NavigateVisible = 1;
                            customWebView.FireClick(EventArgs.Empty, true);
                        }
                        else if ((e.Event.RawY < customWebView.HeightActive / 5 && e.Event.RawX < customWebView.WidthActive / 5) ||
                                (e.Event.RawY < customWebView.HeightActive / 5 && e.Event.RawX > customWebView.WidthActive / 5 * 4))
                        {
                            // With no AvailHeight stored, corner taps still raise the event but do
                            // not scroll.
                            if (AvailHeight != 0)
                            {
                                //НАЧАЛО
                                var NextValues = Control.ScrollY - AvailHeight;
                                if (NextValues > 0)
                                {
                                    Control.ScrollY = NextValues;
                                }
                                else { Control.ScrollY = 0; }
                            }
                            customWebView.FireClick(EventArgs.Empty, false);
                            // Left unhandled, so the WebView's own touch processing still runs
                            // after the paging.
                            e.Handled = false;
                        }
                        else if ((e.Event.RawY > customWebView.HeightActive / 5 * 4 && e.Event.RawX < customWebView.WidthActive / 5) ||
                                (e.Event.RawY > customWebView.HeightActive / 5 * 4 && e.Event.RawX > customWebView.WidthActive / 5 * 4))
                        {
                            if (AvailHeight != 0)
                            {
                                //В КОНЕЦ
                                var NextValues = Control.ScrollY + AvailHeight;
                                if (NextValues < MaxRows)
                                {
                                    Control.ScrollY = NextValues;
                                }
                                else { Control.ScrollY = MaxRows; }
                            }
                            customWebView.FireClick(EventArgs.Empty, false);
                            e.Handled = false;
                        }
                        else
                        {
                            customWebView.NavigateVisible = 0;
                            customWebView.FireClick(EventArgs.Empty, true);
                            e.Handled = false;
                        }
                        break;
                    default:
                        e.Handled = false;
                        break;
                }
            }
        }
        /// <summary>
        /// Saves the .fb2 reading position before the base dispose releases Control. FileName is
        /// not trimmed for this key, unlike the '_Hight' key.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (Control != null)
            {
                var customWebView = Element as CustomWebView;
                if (customWebView.UriType == ".fb2")
                {
                    ISharedPreferencesEditor editor = prefs.Edit();
                    editor.PutInt($"{customWebView.FileName}_Now", Control.ScrollY).Commit();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Each delegate reads Control when it is invoked rather than when it is created, and
        /// returns without action or with false if Control is null.
        /// </summary>
        private void InitializeCommands(CustomWebView element)
        {
            element.RefreshCommand = new Action(() =>
            {
                Control?.Reload();
            });

            element.GoBackCommand = new Action(() =>
            {
                var webView = Control;
                if (webView == null)
                    return;

                if (webView.CanGoBack())
                    webView.GoBack();
            });

            element.CanGoBackFunction = new Func<bool>(() =>
            {
                var webView = Control;
                if (webView == null)
                    return false;

                return webView.CanGoBack();
            });
            element.FindAllAsyncCommand = new Action(() =>
            {
                var webView = Control;
                if (webView == null)
                    return;
                webView.ScrollY = element.FindScrollY;
            });
        }

    }
}
