/*
 * Checks the History rows kept by DataWork and how they appear on screen. SaveItemHistory replaces
 * a row that has the same KeyBook. RecyclerAdapterHistory gives a reused holder the menu and click
 * handler of the book it is rebound to. The launcher lists history newest first and deletes an
 * entry from the row menu. Each test boots a new device first, so the history table starts empty.
 */
using System;
using System.Linq;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.View.Menu;
using AndroidX.RecyclerView.Widget;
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

            // A second DataWork reads the stored table back.
            var rows = new DataWork().database.Table<History>().ToList();
            // a.fb2 was saved twice and b.fb2 once, so two rows remain, and the a.fb2 row holds
            // the later name.
            Assert.Equal(2, rows.Count);
            Assert.Equal("Again", rows.Single(r => r.KeyBook == "a.fb2").NameBook);
        }

        [Fact]
        public void ReboundRowTakesTheMenuTitleAndClickOfItsNewBook()
        {
            Device.Boot();
            // An AccUser name is stored before launch, and the menu check below is made with it
            // set.
            Phone.Prefs.Edit().PutString("AccUser", "reader").Commit();
            var dataWork = new DataWork();
            dataWork.SaveItemHistory(new History { KeyBook = "a.pdf", NameBook = "Paper", TypeName = ".pdf", DirName = "/books/", ImageBook = new byte[] { 1 }, DateOpen = DateTime.Now });
            dataWork.SaveItemHistory(new History { KeyBook = "b.fb2", NameBook = "Tale", TypeName = ".fb2", DirName = "/books/", DateOpen = DateTime.Now.AddDays(-1) });
            Phone.Launch();
            var adapter = new RecyclerAdapterHistory(Phone.Top, new LinearLayoutManager(Phone.Top, LinearLayoutManager.Horizontal, false));
            int clicks = 0;
            adapter.ClickItem += (sender, e) => clicks++;

            // The same holder is bound to position 0 and then to position 1, as a recycled row
            // would be, so the checks below see only what the second binding left.
            var holder = (RecyclerAdapterHistory.MyViewHolder)adapter.OnCreateViewHolder(new LinearLayout(Phone.Top), 0);
            adapter.OnBindViewHolder(holder, 0);
            adapter.OnBindViewHolder(holder, 1);
            holder.imageView.PerformClick();

            // After rebinding, only Devices and Delete are visible in the popup menu.
            Assert.Equal(new[] { "Devices", "Delete" }, ((MenuBuilder)holder.popupMenu.Menu).VisibleItems.Select(i => i.Title));
            Assert.Equal(ViewStates.Visible, holder.txtTitle.Visibility);
            // One click gives one ClickItem event, so binding the holder twice does not leave two
            // handlers on the image.
            Assert.Equal(1, clicks);
        }

        [Fact]
        public void LauncherListsTheHistoryNewestFirstAndDeletesAnEntryFromItsMenu()
        {
            Device.Boot();
            var dataWork = new DataWork();
            dataWork.SaveItemHistory(new History { KeyBook = "old.fb2", NameBook = "Old Book", DirName = "/books/", DateOpen = DateTime.Now.AddDays(-1) });
            dataWork.SaveItemHistory(new History { KeyBook = "new.fb2", NameBook = "New Book", DirName = "/books/", DateOpen = DateTime.Now });
            Phone.Launch();

            // With no commands, Device.Do returns the launcher screen as it is. Launching has
            // already stored an AvailHeight of 1280.
            string screen = Device.Do();
            Assert.True(screen.IndexOf("New Book") < screen.IndexOf("Old Book"));
            Assert.Equal(1280, Phone.Prefs.GetInt("AvailHeight", 0));

            // The first ⋮ belongs to the newest row, so New Book is the one deleted, and only
            // old.fb2 is left in the table.
            screen = Device.Do("tap ⋮", "tap Delete");
            Assert.DoesNotContain("New Book", screen);
            Assert.Contains("Old Book", screen);
            Assert.Equal("old.fb2", new DataWork().database.Table<History>().Single().KeyBook);
        }
    }
}
