using System;
using System.Linq;
using Android.Runtime;
using com.jalletix.prog;
using Xunit;

namespace JalleTix.Tests
{
    public class HistoryTests
    {
        [Fact]
        public void SavingTheSameBookAgainReplacesItsRow()
        {
            Device.Boot();
            var dataWork = new DataWork();
            dataWork.SaveItemHistory(new History { KeyBook = "a.fb2", NameBook = "First", DateOpen = DateTime.Now });
            dataWork.SaveItemHistory(new History { KeyBook = "b.fb2", NameBook = "Other", DateOpen = DateTime.Now });
            dataWork.SaveItemHistory(new History { KeyBook = "a.fb2", NameBook = "Again", DateOpen = DateTime.Now });

            var rows = new DataWork().database.Table<History>().ToList();
            Assert.Equal(2, rows.Count);
            Assert.Equal("Again", rows.Single(r => r.KeyBook == "a.fb2").NameBook);
        }

        [Fact]
        public void LauncherListsTheHistoryNewestFirstAndDeletesAnEntryFromItsMenu()
        {
            Device.Boot();
            var dataWork = new DataWork();
            dataWork.SaveItemHistory(new History { KeyBook = "old.fb2", NameBook = "Old Book", DirName = "/books/", DateOpen = DateTime.Now.AddDays(-1) });
            dataWork.SaveItemHistory(new History { KeyBook = "new.fb2", NameBook = "New Book", DirName = "/books/", DateOpen = DateTime.Now });
            Phone.Launch();

            string screen = Device.Do();
            Assert.True(screen.IndexOf("New Book") < screen.IndexOf("Old Book"));
            Assert.Equal(1280, Phone.Prefs.GetInt("AvailHeight", 0));

            screen = Device.Do("tap ⋮", "tap Delete");
            Assert.DoesNotContain("New Book", screen);
            Assert.Contains("Old Book", screen);
            Assert.Equal("old.fb2", new DataWork().database.Table<History>().Single().KeyBook);
        }
    }
}
