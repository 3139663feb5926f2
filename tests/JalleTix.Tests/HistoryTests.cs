using System;
using System.Linq;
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
    }
}
