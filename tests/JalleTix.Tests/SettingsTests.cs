/*
 * Checks the preference screen against preset reading state. Start boots a device and stores _Now,
 * _Hight and _Chapter keys for a.fb2 plus a foldersoft value. It also saves one History row,
 * launches the app and opens Settings. The tests confirm that a new text size drops the position
 * and height keys, that deleting history asks first and then clears rows and per-book keys, and
 * that the catalogue reader's HTML uses the chosen size and font.
 */
using System;
using System.Linq;
using Android.Runtime;
using com.jalletix.prog;
using Xunit;

namespace JalleTix.Tests
{
    // The preference screen and what its changes remove.
    public class SettingsTests
    {
        static void Start()
        {
            Device.Boot();
            Phone.Prefs.Edit().PutInt("a.fb2_Now", 5).PutInt("a.fb2_Hight", 7).PutInt("a.fb2_Chapter", 2).PutString("foldersoft", "Books").Commit();
            new DataWork().SaveItemHistory(new History { KeyBook = "a.fb2", NameBook = "A", DirName = "/books/", DateOpen = DateTime.Now });
            Phone.Launch();
            Device.Do("menu Settings");
        }

        [Fact]
        public void NewTextSizeForgetsPagePositions()
        {
            Start();
            Assert.Contains("Text size: 12", Device.Do("tap Text size", "tap 12"));

            Assert.Equal("12", Phone.Prefs.GetString("pref_text_size", null));
            // AvailHeight is left out because launching writes it. Of the a.fb2 keys only _Chapter
            // remains, and foldersoft is kept.
            Assert.Equal(new[] { "a.fb2_Chapter", "foldersoft", "pref_text_size" }, Phone.Prefs.All.Keys.Where(k => k != "AvailHeight").OrderBy(k => k));
        }

        [Fact]
        public void DeletingHistoryAsksFirst()
        {
            Start();
            // Answering No leaves both the History row and the per-book keys as they were.
            Device.Do("tap Delete reading history", "tap No");
            Assert.Single(new DataWork().database.Table<History>());
            Assert.Equal(2, Phone.Prefs.GetInt("a.fb2_Chapter", 0));

            Device.Do("tap Delete reading history", "tap Yes");
            Assert.Empty(new DataWork().database.Table<History>());
            // Answering Yes also removes _Chapter, so of the preset keys only foldersoft remains.
            Assert.Equal(new[] { "foldersoft" }, Phone.Prefs.All.Keys.Where(k => k != "AvailHeight"));
            Assert.Contains("Reading history deleted", Phone.Toasts);
        }

        [Fact]
        public void ReadersTakeSizeAndFontFromTheSettings()
        {
            Start();
            Device.Do("tap Text size", "tap 12", "tap Font", "tap monospace", "back", "menu Catalogue", "tap Lantern");

            string page = System.IO.File.ReadAllText(System.IO.Path.Combine(Phone.DataDir, "webview.html"));
            // A text size of 12 shows up in the HTML as 1.2em.
            Assert.Contains("font-size: 1.2em; font-family: monospace;", page);
        }
    }
}
