/*
 * Drives the app through Phone commands to check that the bundled catalogue opens its sample book
 * in the StartApp web reader, and that the reader saves page height, scroll position and history.
 * It also checks search, contents and cover, the catalogue XML and the PDF viewer. Most tests
 * start from OpenFromCatalogue, which boots a new device, launches the app and taps the Lantern
 * entry. OpenInStartApp instead starts StartApp directly, passing fileName and filePath extras for
 * a file in the device storage. Each test boots its own device, so its storage and data folders
 * are new.
 */
using System.IO;
using System.Linq;
using System.Net;
using Android.Content;
using Android.Runtime;
using com.jalletix.prog;
using Xunit;

namespace JalleTix.Tests
{
    // The bundled catalogue and the Forms reader it opens: StartApp, Fb2Page and their renderers.
    public class FormsReaderTests
    {
        /// <summary>
        /// Checks that the catalogue lists the sample book with a leading star, then taps it and
        /// returns the reader's first screen.
        /// </summary>
        static string OpenFromCatalogue()
        {
            Device.Boot();
            Phone.Launch();
            Assert.Contains("* The Lantern on Gull Rock", Device.Do("menu Catalogue"));
            return Device.Do("tap Lantern");
        }

        [Fact]
        public void CatalogueBookOpensInTheFormsReaderAndStaysInTheHistory()
        {
            string screen = OpenFromCatalogue();
            Assert.IsType<StartApp>(Phone.Top);
            Assert.Contains("<web: html of", screen);
            // The reader's HTML is written to webview.html in the data folder, so the book text is
            // checked in that file rather than on the screen.
            Assert.Contains("The Lantern on Gull Rock", File.ReadAllText(Path.Combine(Phone.DataDir, "webview.html")));

            // The saved height depends on AvailHeight: with 960 the same RowsStr call stores 4500,
            // while the next test, left at the launcher's 1280, stores 6000.
            Phone.Prefs.Edit().PutInt("AvailHeight", 960).Commit();
            screen = Device.Do("js RowsStr 3000 Tales/lantern.fb2 3000 3 1280", "touch 360 640");
            Assert.Contains("== The Lantern on Gull Rock / A tale in three chapters ==", screen);
            Assert.Equal(4500, Phone.Prefs.GetInt("Tales/lantern.fb2_Hight", 0));

            // Reopening the book must not add a second History row, and that row keeps the asset
            // Content folder as its DirName.
            screen = Device.Do("back", "tap Lantern");
            Assert.IsType<StartApp>(Phone.Top);
            Assert.Equal("file:///android_asset/Content/", new DataWork().database.Table<History>().Single().DirName);
        }

        [Fact]
        public void TouchesShowTheNavigationRowAndTurnPages()
        {
            OpenFromCatalogue();
            // Until RowsStr has reported the page sizes, a touch shows no slider.
            Assert.DoesNotContain("<slider", Device.Do("touch 360 640"));

            string screen = Device.Do("js RowsStr 3000 Tales/lantern.fb2 3000 3 1280", "touch 360 640");
            Assert.Equal(6000, Phone.Prefs.GetInt("Tales/lantern.fb2_Hight", 0));
            Assert.Contains("<slider 0/6000>", screen);
            // 6000 divided by a 1280 screen is about 4.7, and the counter shows 5 pages.
            Assert.Contains("1/5", screen);

            // A touch at the lower right scrolls forward one screen height of 1280, and a touch at
            // the top left scrolls back. A second top-left touch stays at 0, so scrolling never
            // goes below the start.
            Assert.Contains("scrollY=1280", Device.Do("touch 700 1200"));
            Assert.Contains("scrollY=0", Device.Do("touch 10 10"));
            Assert.Contains("scrollY=0", Device.Do("touch 10 10"));

            // Leaving the reader stores the current scroll offset under the book's _Now key.
            Device.Do("touch 700 1200", "back");
            Assert.Equal(1280, Phone.Prefs.GetInt("Tales/lantern.fb2_Now", 0));
        }

        [Fact]
        public void SearchAndContentsFindTheirTextInTheBook()
        {
            OpenFromCatalogue();
            Assert.Contains("found \"fog\" 3x", Device.Do("menu Search", "type fog", "tap OK"));
            // Tapping Home in the contents searches for that entry's anchor key, which occurs once
            // in the book.
            Assert.Contains("found \"key3key\" 1x", Device.Do("menu Contents", "tap Home"));
            Assert.Contains("<image bitmap 81 bytes>", Device.Do("menu Cover"));
        }

        /// <summary>
        /// Starts StartApp on the UI thread through Phone.Run. filePath ends with a slash because
        /// the file name is appended to it, as the PDF URL below shows. Device.Do with no commands
        /// only returns the current screen and checks that no errors were raised.
        /// </summary>
        static string OpenInStartApp(string fileName)
        {
            Phone.Run(() =>
            {
                var intent = new Intent(Phone.Top, typeof(StartApp));
                intent.PutExtra("fileName", fileName);
                intent.PutExtra("filePath", Device.Storage + "/");
                Phone.Top.StartActivity(intent);
            });
            return Device.Do();
        }

        [Fact]
        public void BookWithoutBodyTitleShowsItsFileNameAsTitle()
        {
            Device.Boot();
            // The book has a section title but no body title. The heading therefore falls back to
            // the file name without its extension, with an empty part in front of it.
            File.WriteAllText(Path.Combine(Device.Storage, "pier.fb2"), "<FictionBook xmlns=\"http://www.gribuser.ru/xml/fictionbook/2.0\"><description><title-info><book-title>Pier</book-title></title-info></description>"
                + "<body><section><title><p>Quay</p></title><p>Mind the gap.</p></section></body></FictionBook>");
            Phone.Launch();

            Assert.Contains("<web: html of", OpenInStartApp("pier.fb2"));
            Assert.Contains("Mind the gap.", File.ReadAllText(Path.Combine(Phone.DataDir, "webview.html")));
            Assert.Contains("==  pier ==", Device.Do("js RowsStr 400 pier.fb2 400 1 1280", "touch 360 640"));
        }

        [Fact]
        public void CatalogueXmlIsWrittenOut()
        {
            Device.Boot();
            // ReaderXml writes the catalogue to the console, so the output is captured in a
            // StringWriter and the original writer is put back before the assert.
            var output = new StringWriter();
            var console = System.Console.Out;
            System.Console.SetOut(output);
            new ReadXml { FileXml = "catalogue", OrderId = 0, Res = Phone.Application.Resources, PackageName = Phone.PackageName }.ReaderXml();
            System.Console.SetOut(console);

            Assert.Contains("<nameBook>The Lantern on Gull Rock</nameBook>", output.ToString());
        }

        [Fact]
        public void PdfOpensInThePdfJsViewer()
        {
            Device.Boot();
            Phone.Launch();

            // Only the folder part is URL-encoded; the file name is appended after it as it is.
            string url = "file:///android_asset/pdfjs/web/viewer.html?file=" + WebUtility.UrlEncode(Device.Storage + "/") + "paper.pdf";
            Assert.Contains("<web: " + url, OpenInStartApp("paper.pdf"));
            Assert.True(File.Exists(Path.Combine(Phone.BaseDir, "Assets", "pdfjs", "web", "viewer.html")));
        }
    }
}
