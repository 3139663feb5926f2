// Stand-in for Android.App, Android.Content, Android.OS, Android.Net and Android.Preferences of Mono.Android on the stand-in device.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
            public const string ManageExternalStorage = "android.permission.MANAGE_EXTERNAL_STORAGE";
        }
    }

    public static class Resource
    {
        public static class Id
        {
            public const int Content = 0x01020002;
            public const int Text1 = 0x01020014;
        }

        public static class Layout
        {
            public const int SimpleSpinnerDropDownItem = 0x01090009;
        }
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionManageAppAllFilesAccessPermission = "android.settings.MANAGE_APP_ALL_FILES_ACCESS_PERMISSION";
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string text;

        Uri(string text)
        {
            this.text = text;
        }

        /// <summary>
        /// The parts are joined as given, with none of the encoding of the scheme-specific part
        /// that Android's Uri.fromParts applies.
        /// </summary>
        public static Uri FromParts(string scheme, string ssp, string fragment) => new Uri(scheme + ":" + ssp + (fragment == null ? "" : "#" + fragment));

        public static Uri Parse(string uriString) => new Uri(uriString);

        public override string ToString() => text;
    }
}

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
    }

    public enum BuildVersionCodes
    {
        Q = 29,
        R = 30
    }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>
            /// This always reports R (30), whatever host runs it.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.R;
        }
    }

    public static class Environment
    {
        public const string DirectoryDownloads = "Download";

        public static Java.IO.File ExternalStorageDirectory => new Java.IO.File(Phone.StorageDir);
        public static Java.IO.File StorageDirectory => new Java.IO.File(System.Environment.GetEnvironmentVariable("ANDROID_STORAGE") ?? "/storage");
        public static Java.IO.File RootDirectory => new Java.IO.File("/system");

        public static Java.IO.File GetExternalStoragePublicDirectory(string type) => new Java.IO.File(ExternalStorageDirectory, type);
    }
}

namespace Android.OS.Storage
{
    public class StorageManager : Java.Lang.Object
    {
    }
}

namespace Android.Content.PM
{
    public enum Permission
    {
        Granted = 0
    }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenSize = 0x400
    }

    public enum ScreenOrientation
    {
        Portrait = 1
    }
}

namespace Android.Content.Res
{
    public class AssetManager : Java.Lang.Object
    {
        /// <summary>
        /// Assets are read from an Assets folder under Phone.BaseDir rather than from the app
        /// package.
        /// </summary>
        public Stream Open(string fileName) => File.OpenRead(Path.Combine(Phone.BaseDir, "Assets", fileName));
    }

    public class Resources : Java.Lang.Object
    {
        public class NotFoundException : Java.Lang.Exception
        {
            public NotFoundException(string message) : base(message)
            {
            }
        }

        public AssetManager Assets { get; } = new AssetManager();
        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();

        public string GetString(int id) => Phone.String(id);

        public string[] GetStringArray(int id) => Phone.Array(id);

        public XmlReader GetXml(int id) => XmlReader.Create(Phone.ResourceFile(id));

        public int GetIdentifier(string name, string defType, string defPackage) => Phone.Id(defType, name);
    }
}

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 1,
        ClearTask = 0x8000
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which)
        {
            Which = which;
        }

        public int Which { get; }
    }

    public abstract class Context : Java.Lang.Object
    {
        static readonly Resources resources = new Resources();

        public Resources Resources => resources;
        public AssetManager Assets => resources.Assets;
        public string PackageName => Phone.PackageName;
        public Java.IO.File CacheDir => new Java.IO.File(Directory.CreateDirectory(Path.Combine(Phone.DataDir, "cache")).FullName);
        public LayoutInflater LayoutInflater => LayoutInflater.From(this);

        public string GetString(int resId) => Resources.GetString(resId);

        public virtual void StartActivity(Intent intent) => Phone.StartActivity(intent);

        /// <summary>
        /// Every service name gives null here, where Android returns the named system service, and
        /// every permission check below reports Granted.
        /// </summary>
        public Java.Lang.Object GetSystemService(string name) => null;

        public Permission CheckSelfPermission(string permission) => Permission.Granted;
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";

        readonly Dictionary<string, object> extras = new Dictionary<string, object>();

        public Intent()
        {
        }

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        public Intent(Context packageContext, Type type)
        {
            Component = type;
        }

        public Type Component { get; }
        public string Action { get; }
        public Android.Net.Uri Data { get; private set; }
        public string Type { get; private set; }
        /// <summary>
        /// Both SetFlags and AddFlags ignore the flags.
        /// </summary>
        public Intent SetFlags(ActivityFlags flags) => this;

        public Intent AddFlags(ActivityFlags flags) => this;

        public Intent SetDataAndType(Android.Net.Uri data, string type)
        {
            Data = data;
            Type = type;
            return this;
        }

        public Intent PutExtra(string name, string value)
        {
            extras[name] = value;
            return this;
        }

        public string GetStringExtra(string name) => extras.TryGetValue(name, out var value) ? value as string : null;
    }

    public interface ISharedPreferencesOnSharedPreferenceChangeListener
    {
        void OnSharedPreferenceChanged(ISharedPreferences sharedPreferences, string key);
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutInt(string key, int value);
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor Remove(string key);
        bool Commit();
    }

    public interface ISharedPreferences
    {
        IDictionary<string, object> All { get; }
        int GetInt(string key, int defValue);
        string GetString(string key, string defValue);
        ISharedPreferencesEditor Edit();
        void RegisterOnSharedPreferenceChangeListener(ISharedPreferencesOnSharedPreferenceChangeListener listener);
        void UnregisterOnSharedPreferenceChangeListener(ISharedPreferencesOnSharedPreferenceChangeListener listener);
    }

    // The one preference store of the app, kept in a file of its data folder.
    public class SharedPreferences : Java.Lang.Object, ISharedPreferences
    {
        readonly string file;
        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        readonly List<ISharedPreferencesOnSharedPreferenceChangeListener> listeners = new List<ISharedPreferencesOnSharedPreferenceChangeListener>();

        public SharedPreferences(string file)
        {
            this.file = file;
            if (File.Exists(file))
            {
                foreach (var element in XDocument.Load(file).Root.Elements())
                {
                    string value = (string)element.Attribute("value");
                    values[(string)element.Attribute("name")] = element.Name == "int" ? int.Parse(value) : value;
                }
            }
        }

        public IDictionary<string, object> All => new Dictionary<string, object>(values);

        public int GetInt(string key, int defValue) => values.TryGetValue(key, out var value) ? (int)value : defValue;

        public string GetString(string key, string defValue) => values.TryGetValue(key, out var value) ? (string)value : defValue;

        public ISharedPreferencesEditor Edit() => new Editor(this);

        public void RegisterOnSharedPreferenceChangeListener(ISharedPreferencesOnSharedPreferenceChangeListener listener)
        {
            if (!listeners.Contains(listener))
            {
                listeners.Add(listener);
            }
        }

        public void UnregisterOnSharedPreferenceChangeListener(ISharedPreferencesOnSharedPreferenceChangeListener listener) => listeners.Remove(listener);

        class Editor : ISharedPreferencesEditor
        {
            readonly SharedPreferences owner;
            readonly Dictionary<string, object> changes = new Dictionary<string, object>();

            public Editor(SharedPreferences owner)
            {
                this.owner = owner;
            }

            public ISharedPreferencesEditor PutInt(string key, int value)
            {
                changes[key] = value;
                return this;
            }

            public ISharedPreferencesEditor PutString(string key, string value)
            {
                changes[key] = value;
                return this;
            }

            public ISharedPreferencesEditor Remove(string key)
            {
                changes[key] = null;
                return this;
            }

            public bool Commit()
            {
                var changed = changes.ToList();
                changes.Clear();
                foreach (var change in changed)
                {
                    if (change.Value == null)
                    {
                        owner.values.Remove(change.Key);
                    }
                    else
                    {
                        owner.values[change.Key] = change.Value;
                    }
                }
                // Each commit rewrites the whole file at once, and a failed write throws, rather
                // than making Commit return false as on Android.
                new XDocument(new XElement("map", owner.values.Select(v => new XElement(v.Value is int ? "int" : "string",
                    new XAttribute("name", v.Key), new XAttribute("value", v.Value))))).Save(owner.file);
                foreach (var change in changed)
                {
                    foreach (var listener in owner.listeners.ToList())
                    {
                        listener.OnSharedPreferenceChanged(owner, change.Key);
                    }
                }
                return true;
            }
        }
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
    }

    public enum Result
    {
        Ok = -1
    }

    public class Application : Context
    {
        public static Context Context => Phone.Application;
    }

    public class ActionBar : Java.Lang.Object
    {
        public string Title { get; set; }
        public string Subtitle { get; private set; }
        public bool IsShowing { get; private set; } = true;

        public Java.Lang.ICharSequence TitleFormatted
        {
            set => Title = value.ToString();
        }

        public Java.Lang.ICharSequence SubtitleFormatted
        {
            set => Subtitle = value.ToString();
        }

        public void Show() => IsShowing = true;

        public void Hide() => IsShowing = false;

        public void SetIcon(Drawable icon)
        {
        }

        public void SetDisplayShowTitleEnabled(bool showTitle)
        {
        }

        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp)
        {
        }

        public void SetDisplayShowCustomEnabled(bool showCustom)
        {
        }
    }

    public class Activity : Context
    {
        View contentView;

        public Intent Intent { get; set; }
        public bool IsFinishing { get; private set; }
        public ActionBar ActionBar { get; } = new ActionBar();
        public FragmentManager FragmentManager => new FragmentManager(this);
        public MenuInflater MenuInflater => new MenuInflater();
        public View ContentView => contentView;

        internal void PerformCreate()
        {
            // The title comes from the activity's Label attribute, and OnCreate always gets a null
            // bundle, because OnSaveInstanceState is never called here.
            ActionBar.Title = Phone.Value(GetType().GetCustomAttribute<ActivityAttribute>()?.Label);
            OnCreate(null);
            if (!IsFinishing)
            {
                OnStart();
                OnResume();
            }
        }

        internal void PerformPause() => OnPause();

        internal void PerformStop() => OnStop();

        internal void PerformDestroy()
        {
            OnPause();
            OnStop();
            OnDestroy();
        }

        internal void PerformRestart()
        {
            OnRestart();
            OnStart();
            OnResume();
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        public void RunOnUiThread(Action action)
        {
            if (Phone.OnUiThread)
            {
                action();
            }
            else
            {
                Phone.Post(action);
            }
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnRestart()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        protected virtual void OnSaveInstanceState(Bundle outState)
        {
        }

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }

        public virtual bool OnCreateOptionsMenu(IMenu menu) => false;

        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

        public virtual void OnBackPressed() => Finish();

        public void Finish()
        {
            if (!IsFinishing)
            {
                IsFinishing = true;
                Phone.Finish(this);
            }
        }

        public void SetContentView(int layoutResID) => SetContentView(LayoutInflater.Inflate(layoutResID, null));

        public virtual void SetContentView(View view)
        {
            contentView = view;
        }

        public T FindViewById<T>(int id) where T : View => contentView?.FindViewById<T>(id);

        /// <summary>
        /// The request code is dropped and OnActivityResult is never called, and RequestPermissions
        /// below likewise does nothing and is followed by no result callback.
        /// </summary>
        public void StartActivityForResult(Intent intent, int requestCode) => StartActivity(intent);

        public void RequestPermissions(string[] permissions, int requestCode)
        {
        }
    }

    public class Fragment : Java.Lang.Object
    {
        public Activity Activity { get; internal set; }

        public virtual View View => null;

        public virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        public string GetString(int resId) => Activity.GetString(resId);
    }

    public class FragmentManager : Java.Lang.Object
    {
        readonly Activity activity;

        public FragmentManager(Activity activity)
        {
            this.activity = activity;
        }

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(activity);
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        readonly Activity activity;
        Fragment fragment;

        public FragmentTransaction(Activity activity)
        {
            this.activity = activity;
        }

        public FragmentTransaction Replace(int containerViewId, Fragment fragment)
        {
            this.fragment = fragment;
            return this;
        }

        /// <summary>
        /// Unlike Android, the commit runs at once, ignores the container id and makes the
        /// fragment's View the activity's whole content view.
        /// </summary>
        public int Commit()
        {
            fragment.Activity = activity;
            fragment.OnCreate(null);
            activity.SetContentView(fragment.View);
            return 0;
        }
    }

    public class Window : Java.Lang.Object
    {
        public void SetBackgroundDrawable(Drawable drawable)
        {
        }
    }

    public class Dialog : Java.Lang.Object
    {
        public Dialog(Context context)
        {
            Context = context;
        }

        public Context Context { get; }
        public LayoutInflater LayoutInflater => LayoutInflater.From(Context);
        public Window Window { get; } = new Window();
        public View ContentView { get; protected set; }
        public string Title { get; protected set; }

        public void SetContentView(View view) => ContentView = view;

        public void Show()
        {
            Phone.CheckUiThread("Can't create handler inside thread that has not called Looper.prepare()");
            if (!(Context is Activity))
            {
                // At this point Android raises WindowManager.BadTokenException, while this stub
                // throws a plain Java.Lang.Exception with the same message.
                throw new Java.Lang.Exception("Unable to add window -- token null is not valid; is your activity running?");
            }
            Phone.Dialogs.Remove(this);
            Phone.Dialogs.Add(this);
            Phone.Log("Dialog shown: " + Title);
        }

        public void Dismiss() => Phone.Dialogs.Remove(this);
    }

    public class AlertDialog : Dialog
    {
        public AlertDialog(Context context) : base(context)
        {
        }

        public string Message { get; internal set; }
        public string[] Items { get; internal set; }
        public EventHandler<DialogClickEventArgs> ItemClick { get; internal set; }
        public List<(string Text, int Which, EventHandler<DialogClickEventArgs> Handler)> Buttons { get; } = new List<(string, int, EventHandler<DialogClickEventArgs>)>();

        public class Builder : Java.Lang.Object
        {
            readonly AlertDialog dialog;

            public Builder(Context context)
            {
                dialog = new AlertDialog(context);
            }

            /// <summary>
            /// The theme is ignored, as are SetIcon and SetCancelable below.
            /// </summary>
            public Builder(Context context, int themeResId) : this(context)
            {
            }

            public Builder SetTitle(string title)
            {
                dialog.Title = title;
                return this;
            }

            public Builder SetMessage(string message)
            {
                dialog.Message = message;
                return this;
            }

            public Builder SetIcon(Drawable icon) => this;

            public Builder SetCancelable(bool cancelable) => this;

            public Builder SetView(View view)
            {
                dialog.ContentView = view;
                return this;
            }

            public Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler)
            {
                dialog.Items = items;
                dialog.ItemClick = handler;
                return this;
            }

            public Builder SetItems(Java.Lang.ICharSequence[] items, EventHandler<DialogClickEventArgs> handler) => SetItems(items.Select(i => i.ToString()).ToArray(), handler);

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                dialog.Buttons.Add((text, -1, handler));
                return this;
            }

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                dialog.Buttons.Add((text, -2, handler));
                return this;
            }

            public AlertDialog Create() => dialog;

            public AlertDialog Show()
            {
                dialog.Show();
                return dialog;
            }
        }
    }

    public class ProgressDialog : AlertDialog
    {
        public ProgressDialog(Context context) : base(context)
        {
        }

        /// <summary>
        /// The indeterminate and cancelable arguments are ignored, and only the title and message
        /// are kept.
        /// </summary>
        public static ProgressDialog Show(Context context, string title, string message, bool indeterminate, bool cancelable)
        {
            var dialog = new ProgressDialog(context) { Title = title, Message = message };
            dialog.Show();
            return dialog;
        }
    }
}
