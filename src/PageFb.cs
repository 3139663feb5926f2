/*
 * Reads one book and shows it a chapter at a time in a WebViewMyClass. OnCreate takes the name,
 * path and type from the intent. When the path is "Https", it unzips the server answer saved in
 * history into the cache folder and reads the book from there. EPUB books go through EpubHtml and
 * are copied into an Fb2Html, and any other type is parsed as FB2 straight into an Fb2Html. Books
 * not from the server are saved to history, and then the saved chapter is shown. The contents menu
 * jumps to a chapter, and OnPause stores the scroll position under "{fileName}_Now".
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Preferences;
using Android.Views;
using Android.Widget;
using EpubSharp;
using FB2Library;
using Newtonsoft.Json;

namespace com.jalletix.prog
{
    [Activity(Label = "@string/app_name", Theme = "@style/myDarkActionBar", MainLauncher = false)]
    public class PageFb : Activity
    {
        /// <summary>
        /// Stays null when opening fails, which the contents menu checks before use.
        /// </summary>
        public Fb2Html HtmlSource { get; set; }
        private string fileName;
        private ISharedPreferences prefs;
        private RelativeLayout layout;

        [Obsolete]
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.page_fb);
            layout = FindViewById<RelativeLayout>(Resource.Id.RelLayout);
            prefs = PreferenceManager.GetDefaultSharedPreferences(this);
            fileName = Intent.GetStringExtra("fileName");
            string filePath = Intent.GetStringExtra("filePath");
            string fileType = Intent.GetStringExtra("fileType");
            try
            {
                // The parts are joined with no separator, so filePath must end in one:
                // "/sdcard/Books/" and "a.fb2" give "/sdcard/Books/a.fb2".
                string path = filePath + fileName;
                if (filePath == "Https")
                {
                    //книга библиотеки сервера: ответ сервера сохранён в истории
                    var answer = JsonConvert.DeserializeObject<JsonRead>(new DataWork().database.Table<History>().First(h => h.KeyBook == fileName).XDocumentFb2);
                    // Only the first entry of the first book in the answer is used. Entry names
                    // are decoded with code page 866, and disposing the archive also closes the
                    // memory stream.
                    using (var archive = new ZipArchive(new MemoryStream(answer.Book[0].Content), ZipArchiveMode.Read, false, Encoding.GetEncoding(866)))
                    {
                        // The file goes to the cache folder under the key plus the type, for
                        // example "12" and ".fb2" give "12.fb2", and reopening the book overwrites
                        // it.
                        path = Path.Combine(CacheDir.AbsolutePath, fileName + fileType);
                        archive.Entries[0].ExtractToFile(path, true);
                    }
                }
                StylePage stylePage = StylePage.FromPreferences(this, prefs);
                // The text size is stored as a string with "8" as the default; a value that is not
                // a number throws here and ends in the error toast.
                int sizePref = Convert.ToInt32(prefs.GetString("pref_text_size", "8"));
                if (fileType == ".epub")
                {
                    EpubHtml epubHelp = new EpubHtml(this, EpubReader.Read(path), stylePage) { FileName = fileName, SizePref = sizePref };
                    epubHelp.SetHtmlText();
                    HtmlSource = new Fb2Html()
                    {
                        ContentBook = epubHelp.ContentBook,
                        ContentText = epubHelp.ContentText,
                        FileName = epubHelp.FileName,
                        Title = epubHelp.Title,
                        ImageByte = epubHelp.ImageByte,
                        Description = epubHelp.Title,
                    };
                }
                else
                {
                    using (Stream stream = File.OpenRead(path))
                    {
                        // The DTD is ignored rather than processed, and whitespace text nodes are
                        // kept as they appear in the file.
                        var loadSettings = new XmlLoadSettings(new XmlReaderSettings() { DtdProcessing = DtdProcessing.Ignore }, LoadOptions.PreserveWhitespace);
                        // The read is awaited inside the using block, so the stream stays open
                        // until parsing ends.
                        HtmlSource = new Fb2Html(this, await new FB2Reader().ReadAsync(stream, loadSettings), stylePage) { FileName = fileName, SizePref = sizePref };
                    }
                    HtmlSource.SetHtmlText();
                }

                // Server books are not saved again, because their history row was already found
                // above.
                if (filePath != "Https")
                {
                    new DataWork().SaveItemHistory(new History
                    {
                        DateOpen = DateTime.Now,
                        KeyBook = fileName,
                        DirName = filePath,
                        NameBook = HtmlSource.Title,
                        ImageBook = HtmlSource.ImageByte,
                        TypeName = fileType,
                        Description = HtmlSource.Description,
                    });
                }

                // Opens the chapter last saved for this file, chapter 0 by default, with position
                // 0, which restores the saved scroll.
                ShowChapter(prefs.GetInt($"{fileName}_Chapter", 0), 0);
            }
            catch (Exception)
            {
                // Any failure, whether a missing file, bad XML or a bad preference, ends here, and
                // the layout is then left empty.
                Toast.MakeText(this, GetString(Resource.String.error_book_open), ToastLength.Short).Show();
            }
        }

        //глава книги в новом WebViewMyClass; position 0 - сохранённая прокрутка, 1 - начало главы
        private void ShowChapter(int chapter, int position)
        {
            // A new view is built for each chapter, and RemoveAllViews leaves it as the only
            // child, which OnPause relies on when it reads child 0.
            WebViewMyClass webView = new WebViewMyClass(this, fileName, chapter, position);
            layout.RemoveAllViews();
            layout.AddView(webView);
            // With the asset base URL, relative links inside the chapter HTML resolve against the
            // app's assets.
            webView.LoadDataWithBaseURL("file:///android_asset/", HtmlSource.ContentText[chapter].HtmlString, "text/html", "UTF-8", null);
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.page_fb, menu);
            return true;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Resource.Id.itemContents && HtmlSource != null)
            {
                AlertDialog.Builder alert = new AlertDialog.Builder(this);
                alert.SetTitle(GetString(Resource.String.lbl_Contents) + ":");
                alert.SetItems(HtmlSource.ContentBook.Select(x => x.Name).ToArray(), (sender, e) =>
                {
                    // The tapped entry's Key is matched to a ContentText item by KeyHtml, so the
                    // contents list may differ in order from the chapters. Position 1 opens at the
                    // start of the chapter.
                    ShowChapter(HtmlSource.ContentText.FindIndex(x => x.KeyHtml == HtmlSource.ContentBook[e.Which].Key), 1);
                });
                alert.Show();
            }
            return base.OnOptionsItemSelected(item);
        }

        protected override void OnPause()
        {
            base.OnPause();
            // When opening failed, no WebViewMyClass was added, the pattern does not match, and
            // nothing is saved.
            if (layout?.GetChildAt(0) is WebViewMyClass webView)
            {
                // ScrollY is saved in pixels, per file name, and Commit writes it before the
                // method returns.
                prefs.Edit().PutInt($"{fileName}_Now", webView.ScrollY).Commit();
            }
        }
    }
}
