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
        /// <summary>
        /// Each Boot replaces this with a new folder, so read it only after Boot.
        /// </summary>
        public static string Storage { get; private set; }

        public static string SampleBook => Path.Combine(AppContext.BaseDirectory, "Assets", "Content", "Tales", "lantern.fb2");

        public static void Boot()
        {
            // A new GUID folder on every boot keeps each test's storage and database apart from
            // files left by earlier tests.
            string root = Path.Combine(Path.GetTempPath(), "jalletix-tests", Guid.NewGuid().ToString("N"));
            Storage = Directory.CreateDirectory(Path.Combine(root, "sdcard")).FullName;
            Environment.SetEnvironmentVariable("EXTERNAL_STORAGE", Storage);
            Environment.SetEnvironmentVariable("ANDROID_DATA", Directory.CreateDirectory(Path.Combine(root, "data")).FullName);
            Phone.Boot(typeof(MainActivity).Assembly);
        }

        // Runs the user's commands one after another and returns the last screen.
        public static string Do(params string[] commands)
        {
            // With no commands this returns the current screen unchanged. The error check below
            // still runs.
            string screen = Phone.Screen();
            foreach (var command in commands)
            {
                screen = Phone.Command(command);
            }
            // Fails on errors the app recorded even when the returned screen looks right.
            Assert.Empty(Phone.Errors);
            return screen;
        }
    }
}
