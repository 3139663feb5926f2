/*
 * Shows book content in a WebView subclass and lets page script call back into C# through an
 * object registered as "Android". Creating that bridge opens a loading dialog. RowsStr closes the
 * dialog once the page reports its measurements, then saves the scaled height and the chapter in
 * default shared preferences. It also stores page metrics on the view and sets the scroll
 * position. FindAllAsync reads the chapter back before searching, and LinkContent shows footnote
 * text in a dialog.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Preferences;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Java.Interop;

namespace com.jalletix.prog
{
    public class WebViewMyClass : WebView
    {
        private View.IOnScrollChangeListener onScrollChangeListener;
        public int IdContent { get; set; }
        public float HightContent { get; set; }
        public int StrContent { get; set; }
        public string FileName { get; set; }
        readonly Context conText;

        /// <summary>
        /// The view fills its parent, runs scripts with DOM storage, and allows pinch zoom without
        /// on-screen controls.
        /// </summary>
        public WebViewMyClass(Context context, string fileName, int idContent, int position) : base(context)
        {
            conText = context;
            FileName = fileName;
            IdContent = idContent;

            Settings.CacheMode = Android.Webkit.CacheModes.NoCache;
            Settings.SetRenderPriority(WebSettings.RenderPriority.High);

            Settings.JavaScriptEnabled = true;
            
            Settings.LoadWithOverviewMode = true;

            Settings.BuiltInZoomControls = true;
            Settings.DisplayZoomControls = false;

            Settings.DomStorageEnabled = true;
            LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
            // Removing first leaves exactly one bridge object under this name.
            RemoveJavascriptInterface("Android");
            AddJavascriptInterface(new JsObjectStr(context) { IdContent = IdContent, Position = position }, "Android");
        }

        /// <summary>
        /// These layout constructors skip the setup above, leaving conText and FileName unset and
        /// registering no bridge.
        /// </summary>
        public WebViewMyClass(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public WebViewMyClass(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        public WebViewMyClass(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        public override void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl)
        {
           base.LoadDataWithBaseURL(baseUrl, data , mimeType, encoding, historyUrl);
        }

        //метод переопределяет обычный Find и перед поиском восстанавливает сохранённую текущую главу
        [Obsolete]
        public override void FindAllAsync(string find)
        {
            ISharedPreferences prefs = PreferenceManager.GetDefaultSharedPreferences(conText);
            // The chapter falls back to 0 until RowsStr has saved one for this file.
            IdContent = prefs.GetInt($"{FileName}_Chapter", 0);
            base.FindAllAsync(find);
        }

        //переопределитель для кастомного OnScrollChangeListener
        protected override void OnScrollChanged(int l, int t, int oldl, int oldt)
        {
            // The base handler runs first, and then the stored listener, if any, gets the same
            // offsets.
            base.OnScrollChanged(l, t, oldl, oldt);
            if (onScrollChangeListener != null)
            {
                onScrollChangeListener.OnScrollChange(this, l, t, oldl, oldt);
            }
        }

        public override void SetOnScrollChangeListener(View.IOnScrollChangeListener onScrollChangeListener)
        {
            // The listener is kept only in this field, never handed to the base view, so it is
            // notified solely through OnScrollChanged. Passing null stops notifications.
            this.onScrollChangeListener = onScrollChangeListener;
        }

        public View.IOnScrollChangeListener GetOnScrollChangeListener()
        {
            return this.onScrollChangeListener;
        }
    }

    //класс для JS
    public class JsObjectStr : Java.Lang.Object, Java.Lang.IRunnable
    {
        private readonly Android.App.ProgressDialog dialogPr;
        private readonly Context mContext;

        public int IdContent { get; set; }
        public int Position { get; set; }

        public JsObjectStr(Context c)
        {
            mContext = c;
            if (dialogPr == null)
            {
                // The dialog is indeterminate and cancelable, and it stays up until RowsStr runs
                // or the user dismisses it.
                dialogPr = Android.App.ProgressDialog.Show(mContext, "", mContext.GetString(Resource.String.msgLoading), true, true);
            }
        }

        /// <summary>
        /// Run is empty; it exists to satisfy IRunnable.
        /// </summary>
        [JavascriptInterface]
        [Export]
        public void Run()
        {

        }

        //заполняем Java своими переменными
        [Obsolete]
        [JavascriptInterface]
        [Export]
        public void RowsStr(float sizeHight, string file, float height, int str, float hpage)
        {
            // The dialog is dismissed before the try block, so it closes even if the work below
            // fails.
            dialogPr.Dismiss();
            try
            {
                // The host must be an Activity whose RelLayout holds this view as its first child;
                // any failure is shown as a toast.
                RelativeLayout layout = ((Android.App.Activity)mContext).FindViewById<RelativeLayout>(Resource.Id.RelLayout);
                WebViewMyClass webView = (WebViewMyClass)layout.GetChildAt(0);
                // sizeHight is scaled by AvailHeight/640 in decimal and rounded, so 320 with
                // AvailHeight 1280 gives 640, and a missing AvailHeight gives 0. Page height 333.3
                // at density 1.5 floors to 499.
                ISharedPreferences prefs = PreferenceManager.GetDefaultSharedPreferences(mContext);
                //записали размер полезного экрана
                prefs.Edit().PutInt($"{file.Trim()}_Hight", Convert.ToInt32(Convert.ToDecimal(sizeHight) * Convert.ToDecimal(prefs.GetInt("AvailHeight", 0)) / 640)).Commit();
                //записали текущую главу книги
                prefs.Edit().PutInt($"{file.Trim()}_Chapter", IdContent).Commit();
                //высота страницы в пикселах на устройстве (Math.Floor используем для стабильности)
                webView.HightContent = (float)Math.Floor(height * mContext.Resources.DisplayMetrics.Density);
                webView.StrContent = str;

                // Script calls arrive off the UI thread, so the scroll is posted to it. Position 0
                // restores the saved "_Now" offset (default 0), 1 returns to the top, and any
                // other value leaves the scroll as it is.
                switch (Position)
                {
                    case 0:
                        ((Android.App.Activity)mContext).RunOnUiThread(() => webView.ScrollY = prefs.GetInt($"{file.Trim()}_Now", 0));
                        break;
                    case 1:
                        ((Android.App.Activity)mContext).RunOnUiThread(() => webView.ScrollY = 0);
                        break;
                }
            }
            catch (Exception ex)
            {
                Toast.MakeText(mContext, ex.Message, ToastLength.Short).Show();
            }
        }

        //вывод модального диалога для сносок
        [JavascriptInterface]
        [Export]
        public void LinkContent(string keyLink)
        {
            try
            {
                // The dialog lists the first LinkBook entry whose KeyString matches keyLink, or an
                // empty item if none matches. It needs a PageFb host, and tapping the item does
                // nothing.
                var builder = new Android.App.AlertDialog.Builder(mContext);
                builder.SetItems(new Java.Lang.ICharSequence[] { new Android.Text.SpannableString(((PageFb)mContext).HtmlSource.LinkBook.Find(x => x.KeyString == keyLink)?.LinkText ?? "") },
                    (sender, e) =>
                    {
                    });
                builder.SetCancelable(true);
                ((Android.App.Activity)mContext).RunOnUiThread(() =>
                {
                    // Creating and showing the dialog also has to happen on the UI thread.
                    Android.App.Dialog dialog = builder.Create();
                    dialog.Show();
                });
            }
            catch (Exception ex)
            {
                Toast.MakeText(mContext, ex.Message, ToastLength.Short).Show();
            }
        }
    }
}
