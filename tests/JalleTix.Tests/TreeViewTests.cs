/*
 * Exercises the file browser on a Books folder that Start creates in the device storage. Books
 * holds an Inner folder with one text file, plus four files, of which notes.txt is not a book
 * type. The tests use tap and hold commands to list and enter folders, copy, delete, refuse to
 * paste a folder into itself, show a delete error, survive storage that cannot be listed, and
 * refuse an empty folder name. Books is static and reset by every Start, which relies on the
 * assembly-wide setting that turns off parallel tests.
 */
using System.IO;
using System.Linq;
using Android.Runtime;
using Xunit;

namespace JalleTix.Tests
{
    // The file browser, started from the launcher's Files item on a storage folder of the test's own.
    public class TreeViewTests
    {
        static string Books;

        static void Start()
        {
            Device.Boot();
            Books = Directory.CreateDirectory(Path.Combine(Device.Storage, "Books")).FullName;
            Directory.CreateDirectory(Path.Combine(Books, "Inner"));
            File.WriteAllText(Path.Combine(Books, "Inner", "note.txt"), "x");
            foreach (var name in new[] { "tale.fb2", "paper.pdf", "notes.txt", "harbour.epub" })
            {
                File.WriteAllText(Path.Combine(Books, name), "x");
            }
            Phone.Launch();
            Device.Do("menu Files");
        }

        [Fact]
        public void ListsFoldersAndBooksAndEntersAFolder()
        {
            Start();
            string screen = Device.Do("tap Books");

            Assert.Contains("Inner", screen);
            Assert.Contains("tale.fb2", screen);
            Assert.Contains("paper.pdf", screen);
            Assert.Contains("harbour.epub", screen);
            // Folders and fb2, pdf and epub files are listed, but the txt file is not.
            Assert.DoesNotContain("notes.txt", screen);

            // Tapping Books again closes it, so its files disappear from the screen.
            screen = Device.Do("tap Books");
            Assert.DoesNotContain("tale.fb2", screen);
        }

        [Fact]
        public void CopiedFileIsPastedIntoAnotherFolder()
        {
            Start();
            // The file is pasted into Inner by holding Inner, and the original stays in Books.
            string screen = Device.Do("tap Books", "hold tale.fb2", "tap Copy", "tap Inner", "hold Inner", "tap Paste", "tap OK");

            Assert.True(File.Exists(Path.Combine(Books, "Inner", "tale.fb2")));
            Assert.True(File.Exists(Path.Combine(Books, "tale.fb2")));
            Assert.Contains("tale.fb2", screen);
        }

        [Fact]
        public void DeletedFolderGoesWithItsContent()
        {
            Start();
            string screen = Device.Do("tap Books", "hold Inner", "tap Delete", "tap OK");

            Assert.False(Directory.Exists(Path.Combine(Books, "Inner")));
            Assert.DoesNotContain("Inner", screen);
        }

        [Fact]
        public void FolderIsNotPastedIntoItselfAndAFailedDeleteShowsTheError()
        {
            Start();
            // Moving Inner into Books, its current parent, and then pasting it into Inner itself
            // leaves Inner holding only note.txt, with no copy of itself inside.
            Device.Do("tap Books", "hold Inner", "tap Move", "hold Books", "tap Paste", "tap OK");
            Device.Do("tap Inner", "hold Inner", "tap Paste", "tap OK", "tap Inner");
            Assert.Equal(new[] { "note.txt" }, Directory.GetFileSystemEntries(Path.Combine(Books, "Inner")).Select(Path.GetFileName));

            // Removing the folder from disk between the Delete menu and the OK makes the delete
            // fail. The error is shown as a toast starting with Error:Could not find.
            Device.Do("hold Inner", "tap Delete");
            Directory.Delete(Path.Combine(Books, "Inner"), true);
            Device.Do("tap OK");
            Assert.Contains(Phone.Toasts, t => t.StartsWith("Error:Could not find"));
        }

        [Fact]
        public void StorageThatCannotBeListedStillOpensTheBrowser()
        {
            Device.Boot();
            Phone.Prefs.Edit().PutString("foldersoft", "Download").Commit();
            Phone.Launch();
            // The storage folder is removed after launch. The browser must still open, and two
            // backs return to MainActivity.
            Directory.Delete(Device.Storage, true);
            Device.Do("menu Files", "back", "back");
            Assert.IsType<com.jalletix.prog.MainActivity>(Phone.Top);
        }

        [Fact]
        public void FolderWithEmptyNameIsRefused()
        {
            Start();
            // Confirming without typing a name shows a toast, and no new folder is created.
            Device.Do("tap Books", "hold Books", "tap Create", "tap OK");

            Assert.Contains("Enter a folder name", Phone.Toasts);
            Assert.Equal(new[] { "Inner" }, System.Array.ConvertAll(Directory.GetDirectories(Books), Path.GetFileName));
        }
    }
}
