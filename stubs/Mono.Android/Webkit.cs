// Stand-in for Android.Webkit of Mono.Android: no rendering and no JavaScript; the web view keeps what it loads, its scroll and its script interfaces.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Webkit
{
    [AttributeUsage(AttributeTargets.Method)]
    public class JavascriptInterfaceAttribute : Attribute
    {
    }

    // The types of the documents the file browser hands to other apps.
    public class MimeTypeMap : Java.Lang.Object
    {
        static readonly Dictionary<string, string> types = new Dictionary<string, string>
        {
            ["txt"] = "text/plain",
            ["doc"] = "application/msword",
            ["docx"] = "application/vnd.openxmlformats-officedocument.wordprocessingml.document",
            ["xls"] = "application/vnd.ms-excel",
            ["xlsx"] = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet",
        };

        public static MimeTypeMap Singleton { get; } = new MimeTypeMap();

        public string GetMimeTypeFromExtension(string extension) => types.TryGetValue(extension, out var type) ? type : null;
    }

    public enum CacheModes
    {
        NoCache = 2
    }

    public class WebSettings : Java.Lang.Object
    {
        public enum RenderPriority
        {
            High = 1
        }

        public bool JavaScriptEnabled { get; set; }
        public CacheModes CacheMode { get; set; }
        public bool LoadWithOverviewMode { get; set; }
        public bool BuiltInZoomControls { get; set; }
        public bool DisplayZoomControls { get; set; }
        public bool DomStorageEnabled { get; set; }
        public bool AllowUniversalAccessFromFileURLs { get; set; }

        public void SetRenderPriority(RenderPriority priority)
        {
        }
    }

    public interface IValueCallback
    {
        void OnReceiveValue(Java.Lang.Object value);
    }

    public interface IWebResourceRequest
    {
    }

    public class WebResourceResponse : Java.Lang.Object
    {
    }

    public class WebViewClient : Java.Lang.Object
    {
        public virtual bool ShouldOverrideUrlLoading(WebView view, string url) => false;

        public virtual void OnPageCommitVisible(WebView view, string url)
        {
        }

        public virtual void OnLoadResource(WebView view, string url)
        {
        }

        public virtual void OnPageStarted(WebView view, string url, Bitmap favicon)
        {
        }

        public virtual void OnPageFinished(WebView view, string url)
        {
        }

        public virtual WebResourceResponse ShouldInterceptRequest(WebView view, IWebResourceRequest request) => null;

        public virtual void DoUpdateVisitedHistory(WebView view, string url, bool isReload)
        {
        }
    }

    public class WebView : ViewGroup
    {
        public WebView(Context context) : base(context)
        {
        }

        public WebView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public WebView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs)
        {
        }

        public WebView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs)
        {
        }

        public WebSettings Settings { get; } = new WebSettings();
        public string Url { get; private set; }
        public string Data { get; private set; }
        public string FindText { get; private set; }
        public int FindCount { get; private set; }
        public Dictionary<string, Java.Lang.Object> JavascriptInterfaces { get; } = new Dictionary<string, Java.Lang.Object>();

        public void LoadUrl(string url)
        {
            Url = url;
            Data = null;
            const string asset = "file:///android_asset/";
            if (url.StartsWith(asset))
            {
                string file = Path.Combine(Phone.BaseDir, "Assets", url.Substring(asset.Length).Split('?', '#')[0]);
                Phone.Log($"WebView loads {url}: the page {(File.Exists(file) ? "exists" : "does not exist")}");
                Save($"<meta http-equiv=\"refresh\" content=\"0; url=file://{file}{url.Substring(url.IndexOfAny(new[] { '?', '#' }) is int i && i >= 0 ? i : url.Length)}\">");
            }
            else
            {
                Phone.Log("WebView loads " + url);
            }
        }

        public virtual void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl)
        {
            Url = baseUrl;
            Data = data;
            Phone.Log($"WebView loads {data?.Length ?? 0} characters of {mimeType}");
            Save(data);
        }

        static void Save(string page) => File.WriteAllText(Path.Combine(Phone.DataDir, "webview.html"), page ?? "");

        /// <summary>
        /// Counts the non-overlapping, case-insensitive matches at once, in the HTML last given to
        /// LoadDataWithBaseURL. Android searches the rendered page in the background and reports
        /// through its find listener.
        /// </summary>
        public virtual void FindAllAsync(string find)
        {
            FindText = find;
            FindCount = 0;
            if (string.IsNullOrEmpty(find) || Data == null)
            {
                return;
            }
            for (int i = Data.IndexOf(find, StringComparison.OrdinalIgnoreCase); i >= 0; i = Data.IndexOf(find, i + find.Length, StringComparison.OrdinalIgnoreCase))
            {
                FindCount++;
            }
            Phone.Log($"WebView finds \"{find}\": {FindCount} matches");
        }

        public void AddJavascriptInterface(Java.Lang.Object obj, string name) => JavascriptInterfaces[name] = obj;

        public void RemoveJavascriptInterface(string name) => JavascriptInterfaces.Remove(name);

        public void Reload()
        {
        }

        /// <summary>
        /// Always false, since no history is kept, while Android answers from its back-forward
        /// list.
        /// </summary>
        public bool CanGoBack() => false;

        public void GoBack()
        {
        }

        protected internal override string Describe()
        {
            string page = Data != null ? $"html of {Data.Length} characters" : Url;
            return $"<web: {page}, scrollY={ScrollY}{(FindText == null ? "" : $", found \"{FindText}\" {FindCount}x")}>";
        }
    }
}
