/*
 * WebView client that keeps link navigation inside the same view. When a page finishes, it shows a
 * toast and restores the element's saved scroll offset. Element and Context must be assigned
 * before any page finishes, because OnPageFinished uses both. The constructor only enables
 * JavaScript on the view it is given.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Webkit;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Net;
using System.IO;
using Android.Views;
using Android.Preferences;
using static Android.Preferences.PreferenceActivity;
using static Android.Provider.Settings;
using static Android.Webkit.WebView;
using AWebView = Android.Webkit.WebView;

namespace com.jalletix.prog
{
    public class ViewWebViewClient : WebViewClient, IValueCallback
    {
        public CustomWebView Element { get; set; }
        public Context Context { get; set; }
        public string Path { get; set; }
        public ViewWebViewClient(AWebView view)
        {
     
            view.Settings.JavaScriptEnabled = true;
        }
        public void OnReceiveValue(Java.Lang.Object value)
        {
            
        }
        /// <summary>
        /// Loads every URL in this view and returns true, so the system does not hand the link to
        /// another app.
        /// </summary>
        [System.Obsolete("OldMethod")]
        public override bool ShouldOverrideUrlLoading(AWebView view, string url)
        {
            view.LoadUrl(url);
            return true;
        }
        public override void OnPageCommitVisible(AWebView view, string url)
        {
           
            base.OnPageCommitVisible(view, url);
        }
        public override void OnLoadResource(AWebView view, string url)
        {
            base.OnLoadResource(view, url);
        }
        public override void OnPageStarted(AWebView view, string url, Android.Graphics.Bitmap favicon)
        {
            base.OnPageStarted(view, url, favicon);
        }
        public override void OnPageFinished(AWebView view, string url)
        {
            base.OnPageFinished(view, url);
            Toast.MakeText(Context, "OnPageFinished", ToastLength.Short).Show();
            // Uses the offset the renderer's scroll handler last stored in FindScrollY.
            view.ScrollY = Element.FindScrollY;
        }
        public override WebResourceResponse ShouldInterceptRequest(AWebView view, IWebResourceRequest request)
        {
            return base.ShouldInterceptRequest(view, request);
        }
        public override void DoUpdateVisitedHistory(AWebView view, string url, bool isReload)
        {
            base.DoUpdateVisitedHistory(view, url, isReload);
        }
    }
}
