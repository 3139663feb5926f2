/*
 * Opens books through OpenBook and checks the native PageFb reader. The checks cover the page in
 * its WebViewMyClass view, the History row it writes, the chapter and scroll position restored on
 * reopening, and the errors for an unreadable book or an unknown file. Open runs OpenBook on the
 * UI thread through Phone.Run. NativePage reads the first child of the reader's RelLayout, so it
 * is valid only while a page is shown.
 */
using System.IO;
using System.Linq;
using System.Net;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Widget;
using com.jalletix.prog;
using Xunit;

namespace JalleTix.Tests
{
    // The native reader (PageFb) and the Forms reader (StartApp, Fb2Page, the renderers).
    public class ReaderTests
    {
        static void Open(string fileName, string filePath, string fileType)
        {
            Phone.Run(() => new OpenBook(Phone.Top, fileName, filePath, fileType).Run());
        }

        static WebViewMyClass NativePage => (WebViewMyClass)Phone.Top.FindViewById<RelativeLayout>(Resource.Id.RelLayout).GetChildAt(0);

        [Fact]
        public void NativeReaderShowsTheFirstPageSavesTheHistoryAndShowsFootnotes()
        {
            Device.Boot();
            File.Copy(Device.SampleBook, Path.Combine(Device.Storage, "lantern.fb2"));
            Phone.Launch();
            Open("lantern.fb2", Device.Storage + "/", ".fb2");

            Assert.IsType<PageFb>(Phone.Top);
            Assert.Contains("The Lantern on Gull Rock", NativePage.Data);
            var row = new DataWork().database.Table<History>().Single();
            // NameBook joins the book title and subtitle with a space.
            Assert.Equal(("lantern.fb2", Device.Storage + "/", ".fb2", "The Lantern on Gull Rock A tale in three chapters"), (row.KeyBook, row.DirName, row.TypeName, row.NameBook));

            // RowsStr reporting 400 stores 800 here. This is the same doubling as 3000 to 6000 in
            // the Forms reader at the launcher's AvailHeight of 1280. The LinkContent call shows
            // the footnote text for #n1.
            string screen = Device.Do("js RowsStr 400 lantern.fb2 400 1 1280", "js LinkContent #n1");
            Assert.Contains("hidden rocks east of the harbour", screen);
            Assert.Equal(800, Phone.Prefs.GetInt("lantern.fb2_Hight", 0));
        }

        [Fact]
        public void NativeReaderReturnsToTheSavedChapter()
        {
            Device.Boot();
            BookHtmlTests.Epub(Device.Storage, true);
            Phone.Launch();
            Open("harbour.epub", Device.Storage + "/", ".epub");
            // Choosing Evening in the contents and then leaving saves that chapter, which is
            // restored on the second Open.
            Device.Do("menu Contents", "tap Evening", "js RowsStr 400 harbour.epub 400 1 1280", "back");

            Open("harbour.epub", Device.Storage + "/", ".epub");
            Assert.Contains("The lamps came on along the quay.", NativePage.Data);
            Assert.Equal(2, Phone.Prefs.GetInt("harbour.epub_Chapter", 0));
            // A stored _Now of 640 is applied as the scroll offset once RowsStr reports the page
            // size.
            Phone.Prefs.Edit().PutInt("harbour.epub_Now", 640).Commit();
            Assert.Contains("scrollY=640", Device.Do("js RowsStr 400 harbour.epub 400 2 1280"));
        }

        [Fact]
        public void UnreadableBookShowsTheErrorInsteadOfAPage()
        {
            Device.Boot();
            File.WriteAllText(Path.Combine(Device.Storage, "broken.fb2"), "not a book");
            Phone.Launch();
            Open("broken.fb2", Device.Storage + "/", ".fb2");

            Assert.Contains("Cannot open the book", Phone.Toasts);
            // On failure, no page view is added to RelLayout.
            Assert.Equal(0, Phone.Top.FindViewById<RelativeLayout>(Resource.Id.RelLayout).ChildCount);

            // A .txt file with the "Https" folder is not opened; a toast names the file instead.
            Open("notes", "Https", ".txt");
            Assert.Contains("Cannot open: notes", Phone.Toasts);
        }
    }
}
