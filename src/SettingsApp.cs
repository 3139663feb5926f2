/*
 * Settings screen that shows preferences loaded from an XML resource in a fragment. The activity
 * listens for preference changes while it is in the foreground: it registers in OnCreate and
 * OnResume and unregisters in OnPause. Changing "pref_text_size" removes stored keys containing
 * "_Now" or "_Hight". Tapping the "pref_del" item in the fragment asks for confirmation, then
 * drops the History table and removes keys containing "_Now", "_Hight" or "_Chapter".
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Preferences;
using Java.IO;
using System.Linq;

namespace com.jalletix.prog
{
    [Activity(Label = "@string/interface_preferences", Theme = "@style/Seting.Base", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize, ScreenOrientation = ScreenOrientation.Portrait)]
    [System.Obsolete]
    public class SettingsApp : PreferenceActivity, ISharedPreferencesOnSharedPreferenceChangeListener
    {
        [System.Obsolete]
        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            PreferenceManager.GetDefaultSharedPreferences(this).RegisterOnSharedPreferenceChangeListener(this);

            //Добавим из файла с настройками
            var transaction = FragmentManager.BeginTransaction();
            // Fills the activity's root content view with the preference fragment.
            transaction.Replace(Android.Resource.Id.Content, new MyPreferenceFragment());
            transaction.Commit();
        }

        [System.Obsolete]
        protected override void OnResume()
        {
            base.OnResume();

            PreferenceManager.GetDefaultSharedPreferences(this).RegisterOnSharedPreferenceChangeListener(this);
        }

        [System.Obsolete]
        protected override void OnPause()
        {
            base.OnPause();
            // Paired with the registration in OnResume, so no callbacks arrive while the screen is
            // paused.
            PreferenceManager.GetDefaultSharedPreferences(this).UnregisterOnSharedPreferenceChangeListener(this);
        }

        [System.Obsolete]
        public void OnSharedPreferenceChanged(ISharedPreferences sharedPreferences, string key)
        {
            var prefs = PreferenceManager.GetDefaultSharedPreferences(this);
            var editor = prefs.Edit();

            switch (key)
            {
                case "pref_text_size":
                    // Matches the substring anywhere in a key. Each Remove is committed on its own
                    // and fires this listener again with the removed key, and that key never
                    // equals "pref_text_size", so the loop does not repeat.
                    var items = prefs.All.Where(arg => arg.Key.Contains("_Now") || arg.Key.Contains("_Hight"));
                    foreach (var item in items)
                    {
                        editor.Remove(item.Key).Commit();
                    }

                    break;
                // The delete action is handled by the fragment's click handler, not by a value
                // change.
                case "pref_del":

                    break;
            }
        }

        public class MyPreferenceFragment : PreferenceFragment
        {
            [System.Obsolete]
            public override void OnCreate(Android.OS.Bundle savedInstanceState)
            {
                base.OnCreate(savedInstanceState);
                // Загрузим ресурс настроек на фрагменте
                AddPreferencesFromResource(Resource.Xml.UserPreferences);

                //Получаем ссылку из файла ресурса по ключу.
                Preference roles = FindPreference("pref_del");
                //Устанавливаем слушатель щелчка
                roles.PreferenceClick += PrefOnClick;
            }

            [System.Obsolete]
            void PrefOnClick(object sender, Preference.PreferenceClickEventArgs e)
            {
                //Основные настройки
                var prefs = PreferenceManager.GetDefaultSharedPreferences(Activity);
                var editor = prefs.Edit();
                AlertDialog.Builder alert = new AlertDialog.Builder(Activity);
                alert.SetTitle(GetString(Resource.String.delete_user_off));
                alert.SetCancelable(true);
                alert.SetNegativeButton(GetString(Resource.String.no), (senderAlert, eAlert) =>
                {
                    // Closes the dialog and changes nothing.
                    return;
                });
                alert.SetPositiveButton(GetString(Resource.String.yes), (senderAlert, eAlert) =>
                {
                    // The constructor creates History if it is missing, and DropBase then drops
                    // it; the next DataWork created builds an empty table. Contents rows are not
                    // touched.
                    var dataWork = new DataWork();
                    dataWork.DropBase();
                    // Also clears "_Chapter" keys, which a text size change leaves in place.
                    var items = prefs.All.Where(arg => arg.Key.Contains("_Now") || arg.Key.Contains("_Hight") || arg.Key.Contains("_Chapter"));
                    foreach (var item in items)
                    {
                        editor.Remove(item.Key).Commit();
                    }

                    Android.Widget.Toast.MakeText(Activity, GetString(Resource.String.del_history), Android.Widget.ToastLength.Short).Show();
                });

                alert.Show();
            }
        }
    }
}
