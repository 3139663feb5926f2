using System;
using System.IO;
using Android.Runtime;
using com.jalletix.prog;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace JalleTix.Tests
{
    // Powers the stand-in device on with empty storage and app data folders of its own.
    public static class Device
    {
        public static string Storage { get; private set; }

        public static void Boot()
        {
            string root = Path.Combine(Path.GetTempPath(), "jalletix-tests", Guid.NewGuid().ToString("N"));
            Storage = Directory.CreateDirectory(Path.Combine(root, "sdcard")).FullName;
            Environment.SetEnvironmentVariable("EXTERNAL_STORAGE", Storage);
            Environment.SetEnvironmentVariable("ANDROID_DATA", Directory.CreateDirectory(Path.Combine(root, "data")).FullName);
            Phone.Boot(typeof(MainActivity).Assembly);
        }
    }
}
