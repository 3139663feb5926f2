/*
 * Keeps a SQLite file of opened books in the app's personal folder: a History table with one row
 * per book and a Contents table of rows keyed by book. The constructor opens or creates the file
 * and adds columns that older History tables lack. The other methods read and write rows through
 * the one shared `database` connection, and the deletes in DeleteItemContents and DeleteItem hold
 * the static `locker`. ReadFb2Open unpacks a zipped FB2 or EPUB book from a JsonRead answer,
 * renders it to HTML styled from user preferences, and then records the book in History.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SQLite;
using System.IO;
using Android.Content;
using Android.Preferences;
using System.Xml.Linq;
using FB2Library;
using EpubSharp;
using System.Threading.Tasks;
using System.Xml;
using System.Text;
using System.IO.Compression;

namespace com.jalletix.prog
{
    public class DataWork
    {
        /// <summary>
        /// Stays null if opening the file throws in the constructor, because that exception is only
        /// written to the console.
        /// </summary>
        public SQLiteConnection database;

        /// <summary>
        /// Static, so every DataWork instance takes the same lock.
        /// </summary>
        public static object locker = new object();

        public string DatabasePath =>
                Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), databaseName);
        const string databaseName = "DateBookAPI8.db3";

        public string DatabasePathOld =>
            Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "DateBook.db3");

        public DataWork()
        {
            try
            {
                if (!File.Exists(DatabasePath))
                {
                    database = new SQLiteConnection(DatabasePath, false);
                    database.CreateTable<History>();
                }
                else
                {
                    database = new SQLiteConnection(DatabasePath, false);
                    // An empty column list means the table does not exist, for example after
                    // DropBase, so the table is created again instead of being upgraded.
                    if (database.GetTableInfo("History").Count == 0)
                    {
                        database.CreateTable<History>();
                    }
                    else
                    {
                        var notes = database.Table<History>().OrderByDescending(x => x.DateOpen).ToList();

                        // Each block looks up one column by name and runs ALTER TABLE only when
                        // the column is missing, so running this again on an upgraded file changes
                        // nothing; rows that already exist get NULL in the new column.
                        var tableInfo = database.GetTableInfo("History").Find(x => x.Name == "TypeName");
                        if (tableInfo == null)
                        {
                            SQLiteCommand queryAddColumn = database.CreateCommand("ALTER TABLE History ADD COLUMN TypeName VARCHAR(100);");
                            queryAddColumn.ExecuteNonQuery();
                        }

                        tableInfo = database.GetTableInfo("History").Find(x => x.Name == "BookId");
                        if (tableInfo == null)
                        {
                            SQLiteCommand queryAddColumn = database.CreateCommand("ALTER TABLE History ADD COLUMN BookId INT;");
                            queryAddColumn.ExecuteNonQuery();
                        }

                        tableInfo = database.GetTableInfo("History").Find(x => x.Name == "Description");
                        if (tableInfo == null)
                        {
                            SQLiteCommand queryAddColumn = database.CreateCommand("ALTER TABLE History ADD COLUMN Description VARCHAR(2048);");
                            queryAddColumn.ExecuteNonQuery();
                        }

                        tableInfo = database.GetTableInfo("History").Find(x => x.Name == "Author");
                        if (tableInfo == null)
                        {
                            SQLiteCommand queryAddColumn = database.CreateCommand("ALTER TABLE History ADD COLUMN Author VARCHAR(100);");
                            queryAddColumn.ExecuteNonQuery();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged, so the object is still returned to the caller.
                Console.WriteLine(ex.Message, Console.OutputEncoding.CodePage);
            }
        }

        /// <summary>
        /// Replaces the History row for a book: the first row with the same KeyBook is deleted and
        /// the new item is inserted. The method returns Insert's row count. For example, reopening
        /// a book drops its old row and adds one with the current DateOpen, which puts it first in
        /// a list sorted by DateOpen descending.
        /// </summary>
        public int SaveItemHistory(History item)
        {
            var books = database.Table<History>().Where(s => s.KeyBook.Equals(item.KeyBook));
            if (books.Count() > 0)
            {
                database.Delete(books.ElementAt(0));
            }
            return database.Insert(item);
        }

        /// <summary>
        /// Deletes every existing row for the key, then inserts the whole list in one transaction,
        /// so the stored contents always match the last list saved.
        /// </summary>
        public void SaveItemContents(List<Contents> ContentBook, string keyBook)
        {
            DeleteItemContents(keyBook);
            database.InsertAll(ContentBook, true);
        }

        public void DeleteItemContents(string keyBook)
        {
            // The query is lazy: Count() runs it once and the foreach runs it again to get the
            // rows it deletes.
            var contents = database.Table<Contents>().Where(s => s.KeyBook.Equals(keyBook));
            if (contents.Count() > 0)
            {
                lock (locker)
                {
                    foreach (var row in contents)
                    {
                        database.Delete(row);
                    }
                }
            }
        }

        public IEnumerable<History> GetItemsObjectSfera()
        {
            return (from i in database.Table<History>() select i).ToList();
        }

        /// <summary>
        /// sqlite-net's Get throws when no row has this primary key.
        /// </summary>
        public History GetItemObjectSfera(int id)
        {
            return database.Get<History>(id);
        }

        /// <summary>
        /// Returns the number of rows deleted, which is 0 when no row has this id.
        /// </summary>
        public int DeleteItem(int id)
        {
            lock (locker)
            {
                return database.Delete<History>(id);
            }
        }

        /// <summary>
        /// Drops only History, so Contents rows stay. The next DataWork constructor creates an
        /// empty History table.
        /// </summary>
        public void DropBase()
        {
            database.DropTable<History>();
        }

        [Obsolete]
        public async void ReadFb2Open(JsonRead answer, string content,
           Context context, ISharedPreferences prefs)
        {
            // The method is async void, so the caller cannot await it and the History row is
            // written some time after the call returns. Any exception inside this block ends in
            // the toast below.
            try
            {
                Fb2Html Fb2Help = new Fb2Html();
                object FB2File;
                // The preferences store array indices as strings; the defaults "7", "0" and "4"
                // select entries from these resource arrays. An index outside an array throws and
                // shows the error toast.
                string[] colorArray = context.Resources.GetStringArray(Resource.Array.Colour_Background_Page);
                string[] colorTextArray = context.Resources.GetStringArray(Resource.Array.Colour_Text);
                string[] fontArray = context.Resources.GetStringArray(Resource.Array.font_views);
                StylePage stylePage = new StylePage()
                {
                    ColorBackground = colorArray[Convert.ToInt16(prefs.GetString("pref_back", "7"))],
                    ColorFont = colorTextArray[Convert.ToInt16(prefs.GetString("pref_text", "0"))],
                    FontName = fontArray[Convert.ToInt16(prefs.GetString("font_name", "4"))],
                    ColorFoneKey = "transparent",
                    WidthStr = context.Resources.DisplayMetrics.WidthPixels,
                };

                // Only the first book in the answer is used. Its Content bytes are read as a zip
                // archive whose entry names are decoded with code page 866.
                using (Stream inputStream = new MemoryStream(answer.Book[0].Content))
                using (var archive = new ZipArchive(inputStream, ZipArchiveMode.Read, false, Encoding.GetEncoding(866)))
                {
                    foreach (var file in archive.Entries)
                    {
                        // The type comes from the book and not from the entry, so every entry in
                        // the archive is parsed as that type, and the last entry handled sets
                        // Fb2Help.
                        switch (answer.Book[0].NameType)
                        {
                            case ".fb2":
                                using (Stream entryStream = file.Open())
                                {
                                    // Awaited inside the using block, so the entry stream stays
                                    // open until parsing finishes.
                                    FB2File = await ReadFB2FileStreamAsync(entryStream);
                                }
                                //размер чтения
                                Fb2Help = new Fb2Html(context, (FB2Library.FB2File)FB2File, stylePage)
                                {
                                    FileName = answer.Book[0].BookName,
                                    SizePref = 8
                                };
                                // Of the rendered results, only ImageByte and Description are used
                                // later, for the History row.
                                Fb2Help.SetHtmlText();
                                break;
                            case ".epub":
                                // Entries whose path would resolve outside the cache directory get
                                // null and are skipped; break leaves the switch, not the loop.
                                string entryPath = GetCacheEntryPath(context.CacheDir.AbsolutePath, file.FullName);
                                if (entryPath == null)
                                {
                                    break;
                                }

                                // ExtractToFile without an overwrite flag throws if the file
                                // exists, so any leftover copy is removed first.
                                if (File.Exists(entryPath))
                                {
                                    File.Delete(entryPath);
                                }

                                file.ExtractToFile(entryPath);

                                // EpubReader.Read is given a file path, so the entry goes through
                                // a temporary file in the cache that is deleted right after
                                // reading.
                                FB2File = EpubReader.Read(entryPath);
                                File.Delete(entryPath);

                                EpubHtml EpubHelp = new EpubHtml(context,
                                    (EpubSharp.EpubBook)FB2File, stylePage)
                                {
                                    FileName = answer.Book[0].BookName,
                                    SizePref = 8,
                                };
                                EpubHelp.SetHtmlText();

                                // Copies the EPUB results into an Fb2Html so the code after the
                                // loop handles both formats alike; Description is taken from the
                                // title.
                                Fb2Help = new Fb2Html()
                                {
                                    ContentBook = EpubHelp.ContentBook,
                                    ContentText = EpubHelp.ContentText,
                                    FileName = EpubHelp.FileName,
                                    Html = EpubHelp.Html,
                                    HtmLString = EpubHelp.HtmLString,
                                    SizePref = EpubHelp.SizePref,
                                    Title = EpubHelp.Title,
                                    ImageByte = EpubHelp.ImageByte,
                                    Description = EpubHelp.Title,
                                };
                                break;
                            default:
                                break;
                        }

                    }
                }

                // Runs even when no entry matched; Fb2Help is then the empty object from the
                // start, and its default ImageByte and Description are saved. DirName "Https"
                // marks a downloaded book, and the history list uses it to choose popup menu
                // items.
                SaveItemHistory(new History()
                {
                    DateOpen = DateTime.Now,
                    KeyBook = answer.Book[0].BookName,
                    NameBook = answer.Book[0].BookName,
                    DirName = "Https",
                    ImageBook = Fb2Help.ImageByte,
                    XDocumentFb2 = content,
                    TypeName = answer.Book[0].NameType,
                    BookId = answer.Book[0].Id,
                    Description = Fb2Help.Description,
                });
            }
            catch (Exception)
            {
                // Nothing is saved to History when any step fails.
                Android.Widget.Toast.MakeText(context, context.GetString(Resource.String.error_book_open), Android.Widget.ToastLength.Short).Show();
            }
        }

        /// <summary>
        /// Returns the full path of the entry under baseDir, or null if it resolves elsewhere. The
        /// trailing separator makes the prefix test match only inside the directory, not a sibling
        /// such as "/data/cache2". For example, "/data/cache" with "a/b.epub" gives
        /// "/data/cache/a/b.epub", while "../b.epub" resolves to "/data/b.epub" and returns null.
        /// </summary>
        private static string GetCacheEntryPath(string baseDir, string entryName)
        {
            string basePath = Path.GetFullPath(baseDir);
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                basePath += Path.DirectorySeparatorChar;
            }
            string fullPath = Path.GetFullPath(Path.Combine(basePath, entryName));
            return fullPath.StartsWith(basePath, StringComparison.Ordinal) ? fullPath : null;
        }

        Task<FB2File> ReadFB2FileStreamAsync(Stream streamRead)
        {
            // Ignore makes the reader skip a DOCTYPE declaration instead of throwing, which the
            // default Prohibit setting does. PreserveWhitespace keeps whitespace in the text.
            var safeSettings = new XmlReaderSettings() { DtdProcessing = DtdProcessing.Ignore };
            var loadSettings = new XmlLoadSettings(safeSettings, LoadOptions.PreserveWhitespace);
            return new FB2Reader().ReadAsync(streamRead, loadSettings);
        }
    }
}
