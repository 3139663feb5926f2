// Stand-in for Android.Preferences of Mono.Android: the preference screen is read from the app's XML and shown as a list of rows.
using System;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android.Preferences
{
    public static class PreferenceManager
    {
        /// <summary>
        /// Ignores the context and returns one shared Phone.Prefs store, unlike Android, which
        /// returns the default preferences file of the context's package.
        /// </summary>
        public static ISharedPreferences GetDefaultSharedPreferences(Context context) => Phone.Prefs;
    }

    public class PreferenceActivity : Activity
    {
    }

    public class Preference : Java.Lang.Object
    {
        public class PreferenceClickEventArgs : EventArgs
        {
        }

        internal XElement Element;
        internal TextView Row;

        public string Key => LayoutInflater.Attr(Element, "key");
        public string Title => Phone.Value(LayoutInflater.Attr(Element, "title"));

        public event EventHandler<PreferenceClickEventArgs> PreferenceClick;

        // The row shows the title and, for a value preference, the value stored (as its entry).
        internal void Refresh()
        {
            string value = Phone.Prefs.GetString(Key, LayoutInflater.Attr(Element, "defaultValue"));
            string entries = LayoutInflater.Attr(Element, "entries");
            if (entries != null && value != null)
            {
                int index = System.Array.IndexOf(Phone.Array(LayoutInflater.Attr(Element, "entryValues")), value);
                value = index >= 0 ? Phone.Array(entries)[index] : value;
            }
            Row.Text = Element.Name.LocalName == "Preference" ? Title : $"{Title}: {value}";
        }

        internal void Click()
        {
            var builder = new AlertDialog.Builder(Row.Context).SetTitle(Title);
            switch (Element.Name.LocalName)
            {
                case "ListPreference":
                    var values = Phone.Array(LayoutInflater.Attr(Element, "entryValues"));
                    builder.SetItems(Phone.Array(LayoutInflater.Attr(Element, "entries")), (s, e) => Store(values[e.Which]));
                    builder.Show();
                    break;
                case "EditTextPreference":
                    var edit = new EditText(Row.Context) { Text = Phone.Prefs.GetString(Key, LayoutInflater.Attr(Element, "defaultValue")) };
                    builder.SetView(edit).SetPositiveButton("OK", (s, e) => Store(edit.Text)).Show();
                    break;
                default:
                    PreferenceClick?.Invoke(this, new PreferenceClickEventArgs());
                    break;
            }
        }

        void Store(string value)
        {
            Phone.Prefs.Edit().PutString(Key, value).Commit();
            Refresh();
        }
    }

    public class PreferenceFragment : Fragment
    {
        LinearLayout list;

        public override View View => list;

        public void AddPreferencesFromResource(int preferencesResId)
        {
            list = new LinearLayout(Activity);
            // Only the root's direct children become rows, so a nested PreferenceCategory shows as
            // a single row, unlike Android, which inflates the preferences nested inside it.
            foreach (var element in XDocument.Load(Phone.ResourceFile(preferencesResId)).Root.Elements())
            {
                var preference = new Preference { Element = element, Row = new TextView(Activity) { Tag = new PreferenceTag() } };
                ((PreferenceTag)preference.Row.Tag).Preference = preference;
                preference.Row.Click += (s, e) => preference.Click();
                preference.Refresh();
                list.AddView(preference.Row);
            }
        }

        public Preference FindPreference(string key) => list.Shown.Select(v => ((PreferenceTag)v.Tag).Preference).FirstOrDefault(p => p.Key == key);

        class PreferenceTag : Java.Lang.Object
        {
            public Preference Preference;
        }
    }
}
