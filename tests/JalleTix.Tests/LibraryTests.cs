/*
 * Runs the library screens against a BookServer on loopback. The server shares a temporary Shelf
 * folder that holds the sample fb2 under Tales and an EPUB under Tales/Sea. The constructor picks
 * a free port and points the app's UrlAddress string at it through an environment variable. It
 * then starts the server and boots and launches a device. xUnit creates a new instance for each
 * test, and Dispose closes the server and clears the variable. The tests cover breadcrumb
 * browsing, taking a book into history, the order of child rows, and the error shown when the
 * server is down.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Android.Runtime;
using Android.Widget;
using com.jalletix.prog;
using Xunit;

namespace JalleTix.Tests
{
    // The server library against the book server, started here on a free loopback port.
    public class LibraryTests : IDisposable
    {
        readonly HttpListener server;

        public LibraryTests()
        {
            // Port 0 lets the OS choose a free port. The probe is stopped at once so that
            // HttpListener can bind the same port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
            probe.Stop();
            // The app reads its UrlAddress resource from this variable, so it must be set before
            // the device boots.
            Environment.SetEnvironmentVariable("ANDROID_STRING_UrlAddress", url);
            string folder = Path.Combine(Path.GetTempPath(), "jalletix-tests", Guid.NewGuid().ToString("N"), "Shelf");
            Directory.CreateDirectory(Path.Combine(folder, "Tales", "Sea"));
            File.Copy(Device.SampleBook, Path.Combine(folder, "Tales", "lantern.fb2"));
            // Places harbour.epub in Tales/Sea, where the browsing test expects to find it.
            BookHtmlTests.Epub(Path.Combine(folder, "Tales", "Sea"), true);
            server = BookServer.Server.Start(folder, url);
            Device.Boot();
            Phone.Launch();
        }

        public void Dispose()
        {
            server.Close();
            Environment.SetEnvironmentVariable("ANDROID_STRING_UrlAddress", null);
        }

        [Fact]
        public void BrowsesTheServedTreeWithBreadcrumbButtons()
        {
            string screen = Device.Do("menu Library");
            Assert.Contains("Shelf", screen);
            Assert.Contains("Tales", screen);

            // Each folder entered adds a bracketed breadcrumb button above the list.
            screen = Device.Do("tap Tales", "tap Sea");
            Assert.Contains("[Tales]", screen);
            Assert.Contains("[Sea]", screen);
            Assert.Contains("harbour.epub", screen);

            // Tapping the [Tales] crumb goes back up: the Sea crumb disappears and the Tales files
            // show again.
            screen = Device.Do("tap [Tales]");
            Assert.DoesNotContain("[Sea]", screen);
            Assert.Contains("lantern.fb2", screen);

            // Tapping the root Shelf entry leaves the library and returns to MainActivity.
            Device.Do("tap Tales", "tap Shelf");
            Assert.IsType<MainActivity>(Phone.Top);
        }

        [Fact]
        public void TakenBookGoesIntoTheHistoryAndOpensFromThere()
        {
            Device.Do("menu Library", "tap Tales", "tap lantern.fb2");
            var row = new DataWork().database.Table<History>().Single();
            // A book taken from the server is stored with its name without the extension as
            // KeyBook, with "Https" as DirName, and with its type.
            Assert.Equal(("lantern", "Https", ".fb2"), (row.KeyBook, row.DirName, row.TypeName));

            // Reopening that entry from the launcher opens the native PageFb reader.
            Device.Do("back", "tap lantern");
            Assert.IsType<PageFb>(Phone.Top);
            Assert.Contains("Chapter One", ((PageFb)Phone.Top).HtmlSource.ContentBook[0].Name);
        }

        [Fact]
        public void ChildRowsFollowTheSortedOrderWhateverTheServerSends()
        {
            // The server lists the file before the folder Sub, yet child 0 is the nested folder
            // view and child 1 is the file.
            var list = new List<TreeViewBookServer>
            {
                new TreeViewBookServer { ID = 1, ParentID = -1, NameContent = "Shelf" },
                new TreeViewBookServer { ID = 2, ParentID = 1, NameContent = "a.fb2", IsFile = 1 },
                new TreeViewBookServer { ID = 3, ParentID = 1, NameContent = "Sub" },
            };
            var node = new ObjectWorkNode(1, -1, "Shelf", 0, 0, null, null, list, 0, 1);
            var adapter = new ExpListAdapterServer(Phone.Top, new List<ObjectWorkNode> { node }, new ExpandableListView(Phone.Top), new LinearLayout(Phone.Top), true);

            Assert.IsType<CustExpListViewServer>(adapter.GetChildView(0, 0, false, null, null));
            Assert.Equal("a.fb2", adapter.GetChildView(0, 1, true, null, null).FindViewById<TextView>(Resource.Id.txt).Text);
        }

        [Fact]
        public void LibraryWithoutServerShowsTheError()
        {
            // Closing the server first makes the library request fail, and the error shows as a
            // toast.
            server.Close();
            Device.Do("menu Library");
            Assert.Contains("Cannot open:", Phone.Toasts);
        }
    }
}
