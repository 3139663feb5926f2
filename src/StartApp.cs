/*
 * Reader activity that settles the document type and hands the file to the Forms application.
 * fileName, filePath and fileType come from the launching intent, with defaults. Unless filePath
 * is "Https", a name ending in .pdf, .fb2 or .fb2.xml overrides the type passed in. For "Https",
 * the file fileName+fileType in the public folder named by the 'foldersoft' preference is deleted
 * when the activity is destroyed.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Preferences;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using FB2Library;
using FB2Library.Elements;
using Java.Interop;
using Java.Lang;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Android.Provider.Settings;
using System.IO;
using Environment = Android.OS.Environment;
using Android.Webkit;
using EpubSharp;
using System.Drawing;
using static Java.Lang.Thread;
using static Android.Preferences.PreferenceActivity;
using AndroidX.AppCompat.App;
using static System.Collections.Specialized.BitVector32;
using AndroidX.RecyclerView.Widget;


namespace com.jalletix.prog
{
    /// <summary>
    /// Orientation and screen size changes do not recreate the activity, so OnCreate and the
    /// document load are not repeated on rotation.
    /// </summary>
    [Activity(Label = "", MainLauncher = false, Icon = null, Theme = "@style/myXamal", ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class StartApp : Xamarin.Forms.Platform.Android.FormsApplicationActivity
    {
        string fileName;
        string fileType;
        string filePath;

        [System.Obsolete]
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            global::Xamarin.Forms.Forms.Init(this, bundle);
            fileName = Intent.GetStringExtra("fileName") ?? "0";
            filePath= Intent.GetStringExtra("filePath") ?? "file///android_asset/";
            fileType = Intent.GetStringExtra("fileType") ?? ".pdf"; 
            DisplayMetrics dm = Resources.DisplayMetrics;
            if (filePath != "Https" && fileName.Trim().Length >= 4)
            {
                switch (fileName.Substring(fileName.Trim().Length - 4, 4))
                {
                    case ".pdf":      
                                fileType = ".pdf";
                        break;
                    case ".fb2":
                        fileType = ".fb2";
                        break;
                    default:
                        // For example, 'story.fb2.xml' ends in '.xml', so the last eight
                        // characters '.fb2.xml' are checked here and the type becomes .fb2.
                        if (fileName.Trim().Length >= 8 && fileName.Substring(fileName.Trim().Length - 8, 8) == ".fb2.xml")
                            fileType = ".fb2";
                        break;
                }
            }
            // Only .pdf and .fb2 load an application. The .fb2 path also passes the screen height
            // and width in pixels, which feed the tap zones.
            switch (fileType)
            {
                case ".pdf":
                    LoadApplication(new MainApp(fileName, filePath, fileType));
                    break;
                case ".fb2":
                    LoadApplication(new MainApp(fileName, filePath, ".fb2", dm.HeightPixels, dm.WidthPixels));
                    break;
                default:
                    break;
            }
        }
        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
        }

        /// <summary>
        /// Any options item, including the Up button, closes the activity.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            Finish();
            return base.OnOptionsItemSelected(item);
        }
        [System.Obsolete]
        protected override void OnDestroy()
        {
            // Any exception from building the path or deleting the file is swallowed, so
            // destruction always reaches base.OnDestroy.
            try
            {
                if (filePath == "Https")
                {
                    ISharedPreferences prefs = PreferenceManager.GetDefaultSharedPreferences(this);
                    string setPath = prefs.GetString("foldersoft", "");
                    string fullpath = System.IO.Path.Combine(($"{Environment.GetExternalStoragePublicDirectory(setPath)}"), $"{fileName}{fileType}");
                    System.IO.File.Delete(fullpath);
                }
            }
            catch
            {
            }
            base.OnDestroy();
            Finish();

        }
    }
}
