// Stand-in for the phone itself: one UI thread (the main looper), the activity stack, the app's resources, storage and preferences.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.Content;

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Assembly)]
    public class ResourceDesignerAttribute : Attribute
    {
        public ResourceDesignerAttribute(string fullName)
        {
            FullName = fullName;
        }

        public string FullName { get; }
        public bool IsApplication { get; set; }
    }

    public static partial class Phone
    {
        class Looper : SynchronizationContext
        {
            public readonly BlockingCollection<(SendOrPostCallback, object)> Queue = new BlockingCollection<(SendOrPostCallback, object)>();
            public int Operations;

            public override void Post(SendOrPostCallback d, object state) => Queue.Add((d, state));

            public override void Send(SendOrPostCallback d, object state) => d(state);

            public override void OperationStarted() => Interlocked.Increment(ref Operations);

            public override void OperationCompleted() => Interlocked.Decrement(ref Operations);

            public override SynchronizationContext CreateCopy() => this;
        }

        static Looper looper = new Looper();
        static long clockOffset;
        static readonly Dictionary<string, string> strings = new Dictionary<string, string>();
        static readonly Dictionary<string, string[]> arrays = new Dictionary<string, string[]>();

        public static Assembly App { get; private set; }
        public static Type ResourceClass { get; private set; }
        public static string BaseDir => AppContext.BaseDirectory;
        public static string DataDir { get; private set; }
        public static string StorageDir { get; private set; }
        public static string PackageName { get; private set; }
        public static Application Application { get; private set; }
        public static SharedPreferences Prefs { get; private set; }
        public static List<Activity> Activities { get; } = new List<Activity>();
        public static Activity Top => Activities.LastOrDefault();
        public static List<Dialog> Dialogs { get; } = new List<Dialog>();
        public static List<string> Toasts { get; } = new List<string>();
        public static List<string> Errors { get; } = new List<string>();
        public static AndroidX.AppCompat.Widget.PopupMenu Popup { get; set; }
        public static long Now => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + clockOffset;

        // Work the device does once the UI thread is idle, such as a layout pass.
        public static event Action Idle;

        public static void Log(string line) => Console.WriteLine(line);

        // Powers the phone on with the app installed: storage from EXTERNAL_STORAGE, the app's data folder from ANDROID_DATA.
        public static void Boot(Assembly app)
        {
            App = app;
            var designer = app.GetCustomAttribute<ResourceDesignerAttribute>();
            ResourceClass = app.GetType(designer.FullName);
            PackageName = XDocument.Load(Path.Combine(BaseDir, "Properties", "AndroidManifest.xml")).Root.Attribute("package").Value;
            StorageDir = Folder("EXTERNAL_STORAGE", "sdcard");
            Directory.CreateDirectory(Path.Combine(StorageDir, "Download"));
            DataDir = Folder("ANDROID_DATA", "data");
            System.Environment.SetEnvironmentVariable("HOME", DataDir);
            Directory.CreateDirectory(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal, System.Environment.SpecialFolderOption.DoNotVerify));
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            LoadValues();
            Activities.Clear();
            Dialogs.Clear();
            Toasts.Clear();
            Errors.Clear();
            Popup = null;
            Idle = null;
            looper = new Looper();
            Prefs = new SharedPreferences(Path.Combine(DataDir, "shared_prefs.xml"));
            Application = new Application();
        }

        static string Folder(string variable, string fallback)
        {
            string path = System.Environment.GetEnvironmentVariable(variable) ?? Path.Combine(Path.GetTempPath(), "jalletix", fallback);
            Directory.CreateDirectory(path);
            return Path.GetFullPath(path);
        }

        // Starts the [Activity(MainLauncher = true)] class, as the home screen does.
        public static void Launch()
        {
            var launcher = App.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            Run(() => StartActivity(new Intent(Application, launcher)));
        }

        // Runs an action on the UI thread, then everything it posts, until the thread is idle.
        public static void Run(Action action)
        {
            var previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(looper);
            try
            {
                Safe(action);
                var deadline = DateTime.Now.AddSeconds(60);
                for (int round = 0; round < 5; round++)
                {
                    // Unlike Android's main looper, which runs for the app's whole life, this loop
                    // stops once the queue is empty and no async operation is pending, waits at
                    // most 60 seconds for pending ones, and runs Idle at most five times.
                    while (looper.Queue.TryTake(out var item, looper.Operations > 0 && DateTime.Now < deadline ? 20 : 0) || (looper.Operations > 0 && DateTime.Now < deadline))
                    {
                        if (item.Item1 != null)
                        {
                            Safe(() => item.Item1(item.Item2));
                        }
                        item = default;
                    }
                    if (Idle == null)
                    {
                        break;
                    }
                    Safe(() => Idle());
                    if (looper.Queue.Count == 0)
                    {
                        break;
                    }
                }
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        static void Safe(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                // Exceptions are logged and kept in Errors, and the phone goes on; on Android an
                // uncaught exception on the main thread ends the app's process.
                var inner = ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex;
                Errors.Add(inner.ToString());
                Log("FATAL EXCEPTION: " + inner);
            }
        }

        /// <summary>
        /// Moves only the clock forward; nothing sleeps and no posted work runs because of it.
        /// </summary>
        public static void Wait(long milliseconds) => clockOffset += milliseconds;

        public static void Post(Action action) => looper.Post(_ => action(), null);

        public static bool OnUiThread => SynchronizationContext.Current == looper;

        // Views and windows may be touched only on the UI thread, as on Android.
        public static void CheckUiThread(string message)
        {
            if (!OnUiThread)
            {
                // Android throws CalledFromWrongThreadException here; this stub throws a plain
                // Java.Lang.Exception with the given message.
                throw new Java.Lang.Exception(message);
            }
        }

        public static void StartActivity(Intent intent)
        {
            if (intent.Component == null)
            {
                // An intent without a component is only logged; Android resolves it to a matching
                // activity and throws ActivityNotFoundException when none matches.
                Log($"System opens {intent.Action} {intent.Data} {intent.Type}");
                return;
            }
            var below = Top;
            var activity = (Activity)Activator.CreateInstance(intent.Component);
            activity.Intent = intent;
            below?.PerformPause();
            Activities.Add(activity);
            Log("Activity started: " + intent.Component.Name);
            activity.PerformCreate();
            below?.PerformStop();
        }

        public static void Finish(Activity activity)
        {
            int index = Activities.IndexOf(activity);
            if (index < 0)
            {
                return;
            }
            Activities.RemoveAt(index);
            Dialogs.RemoveAll(d => d.Context == activity);
            activity.PerformDestroy();
            Log("Activity finished: " + activity.GetType().Name);
            if (index == Activities.Count && Top != null)
            {
                Top.PerformRestart();
            }
        }

        // Resources: ids of the app's Resource class by type and name, values from Resources/values.
        public static int Id(string type, string name)
        {
            var field = ResourceClass.GetNestedTypes().FirstOrDefault(t => t.Name.ToLowerInvariant() == type)?.GetField(name.Replace('.', '_'));
            return field == null ? 0 : (int)field.GetValue(null);
        }

        public static string Name(int id, out string type)
        {
            foreach (var nested in ResourceClass.GetNestedTypes())
            {
                var field = nested.GetFields().FirstOrDefault(f => f.IsLiteral && (int)f.GetValue(null) == id);
                if (field != null)
                {
                    type = nested.Name.ToLowerInvariant();
                    return field.Name;
                }
            }
            throw new Android.Content.Res.Resources.NotFoundException("Resource ID #0x" + id.ToString("x"));
        }

        public static string ResourceFile(int id)
        {
            string name = Name(id, out string type);
            return Path.Combine(BaseDir, "Resources", type, name + ".xml");
        }

        static void LoadValues()
        {
            strings.Clear();
            arrays.Clear();
            foreach (var file in Directory.GetFiles(Path.Combine(BaseDir, "Resources", "values"), "*.xml"))
            {
                foreach (var element in XDocument.Load(file).Root.Elements())
                {
                    string name = (string)element.Attribute("name");
                    if (element.Name == "string")
                    {
                        strings[name] = System.Environment.GetEnvironmentVariable("ANDROID_STRING_" + name) ?? Unescape(element.Value);
                    }
                    else if (element.Name == "string-array")
                    {
                        arrays[name] = element.Elements("item").Select(i => Value(Unescape(i.Value))).ToArray();
                    }
                }
            }
        }

        static string Unescape(string text) => text.Replace("\\'", "'").Replace("\\\"", "\"").Replace("\\n", "\n");

        // A literal, or a reference such as @string/name.
        public static string Value(string text)
        {
            if (text != null && text.StartsWith("@string/"))
            {
                return strings[text.Substring(8)];
            }
            return text;
        }

        public static string String(int id) => strings[Name(id, out _)];

        public static string[] Array(string reference) => arrays[reference.Substring(reference.IndexOf('/') + 1)];

        public static string[] Array(int id) => arrays[Name(id, out _)];
    }
}
