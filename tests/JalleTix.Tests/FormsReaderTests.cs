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
            Assert.Contains("The Lantern on Gull Rock", File.ReadAllText(Path.Combine(Phone.DataDir, "webview.html")));

            screen = Device.Do("js RowsStr 3000 Tales/lantern.fb2 3000 3 1280", "touch 360 640");
            Assert.Contains("== The Lantern on Gull Rock / A tale in three chapters ==", screen);

            screen = Device.Do("back", "tap Lantern");
            Assert.IsType<StartApp>(Phone.Top);
            Assert.Equal("file:///android_asset/Content/", new DataWork().database.Table<History>().Single().DirName);
        }

        [Fact]
        public void TouchesShowTheNavigationRowAndTurnPages()
        {
            OpenFromCatalogue();
            Assert.DoesNotContain("<slider", Device.Do("touch 360 640"));

            string screen = Device.Do("js RowsStr 3000 Tales/lantern.fb2 3000 3 1280", "touch 360 640");
            Assert.Equal(6000, Phone.Prefs.GetInt("Tales/lantern.fb2_Hight", 0));
            Assert.Contains("<slider 0/6000>", screen);
            Assert.Contains("1/5", screen);

            Assert.Contains("scrollY=1280", Device.Do("touch 700 1200"));
            Assert.Contains("scrollY=0", Device.Do("touch 10 10"));
            Assert.Contains("scrollY=0", Device.Do("touch 10 10"));

            Device.Do("touch 700 1200", "back");
            Assert.Equal(1280, Phone.Prefs.GetInt("Tales/lantern.fb2_Now", 0));
        }

        [Fact]
        public void SearchAndContentsFindTheirTextInTheBook()
        {
            OpenFromCatalogue();
            Assert.Contains("found \"fog\" 3x", Device.Do("menu Search", "type fog", "tap OK"));
            Assert.Contains("found \"key3key\" 1x", Device.Do("menu Contents", "tap Home"));
        }

        [Fact]
        public void PdfOpensInThePdfJsViewer()
        {
            Device.Boot();
            Phone.Launch();
            Phone.Run(() =>
            {
                var intent = new Intent(Phone.Top, typeof(StartApp));
                intent.PutExtra("fileName", "paper.pdf");
                intent.PutExtra("filePath", Device.Storage + "/");
                Phone.Top.StartActivity(intent);
            });

            string url = "file:///android_asset/pdfjs/web/viewer.html?file=" + WebUtility.UrlEncode(Device.Storage + "/") + "paper.pdf";
            Assert.Contains("<web: " + url, Device.Do());
            Assert.True(File.Exists(Path.Combine(Phone.BaseDir, "Assets", "pdfjs", "web", "viewer.html")));
        }
    }
}
