/*
 * Converts an EpubSharp book into styled HTML pages for a web view. SetHtmlText first flattens the
 * table of contents and turns every image into a base64 img tag. It then walks the book's HTML
 * files in order, and AddPage appends each file's headings, paragraphs and images to a shared
 * StringBuilder. Whenever a file starts a TOC chapter, the text gathered so far is closed and
 * saved as a ContentHtml piece, and a new piece with its own key marker begins. Character counts
 * are kept per piece and as a running total. A script in each page measures the rendered height
 * and reports it to the host.
 */
using System;

using System.Collections.Generic;

using EpubSharp;
using Android.Content;
using Android.Text;
using Android.Widget;
using Java.Interop;
using Xamarin.Forms;
using Android.Preferences;

using Android.Text.Style;
using Android.Graphics;

using Android.Util;



using System.Text.RegularExpressions;
using System.Text;
using System.Globalization;
using System.Threading;

namespace com.jalletix.prog
{
    public class EpubHtml : HtmlWebViewSource
    {
        private EpubBook File { get; set; }
        public string Title { get; set; }
        public string FileName { get; set; }
        public byte[] ImageByte { get; set; }
        public List<Contents> ContentBook { get; set; }
        public List<ContentHtml> ContentText { get; set; }
        public string HtmLString { get; set; }
        public int SizePref { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// This is a multiplier in em units, scaled once by SizePref in SetHtmlText. A second call
        /// scales it again.
        /// </summary>
        private double sizeFont = 1;
        private Android.Content.Context context;
        /// <summary>
        /// Holds the HTML of the piece being built. It is cleared at each chapter start, and
        /// AddPage appends to it.
        /// </summary>
        private StringBuilder txtAll = new StringBuilder();
        private string titleHtmlContent;
        private string endHtml;
        private string keyName;
        private string contentName;
        private StylePage stylePage;
        /// <summary>
        /// The running total of countChar over all saved pieces, stored in each ContentHtml as
        /// CountCharAll.
        /// </summary>
        private int countCharAll;
        /// <summary>
        /// Counts the characters in the current piece. Image tags count at their full base64
        /// length, so pictures weigh far more than text.
        /// </summary>
        private int countChar;
        private List<EpubChapter> chaptersAll;
        private List<ItemArray> imageBit = new List<ItemArray>();

        public EpubHtml(Android.Content.Context contextBase, EpubBook file, StylePage style)
        {
            context = contextBase;
            this.File = file;
            stylePage = style;
        }

        [Obsolete]
        public void SetHtmlText()
        {
            try
            {
                // With the en-US culture, the doubles written into the CSS and script below, such
                // as 1.2 or the display density, use a dot as the decimal separator.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
                var globalPreferences = PreferenceManager.GetDefaultSharedPreferences(context);
                // SizePref is in tenths. For example, SizePref 12 gives 1 * 12 / 10 = 1.2em, and
                // the line height becomes 1.44em.
                sizeFont = (sizeFont * SizePref) / 10;
                Description = "";
                string binaryString = "";

                int i = 0;
                ContentBook = new List<Contents>();
                ContentText = new List<ContentHtml>();
                Title = File.Title;
                chaptersAll = new List<EpubChapter>();
                var toc = File.TableOfContents;
                // Collects the chapters depth-first, parents before their subchapters, so each
                // HTML file can be matched to a TOC entry by file name.
                foreach (EpubChapter chapter in toc)
                {
                    ChaptersInsert(chapter);
                }


                var htmlContent = File.Resources.Html;
                var images = File.Resources.Images;

                foreach (EpubByteFile bf in images)
                {
                    // Each image is stored as a centred img tag with a data URI, keyed by its file
                    // name in the archive. AddPage looks images up by that key.
                    imageBit.Add(new ItemArray { BinaryString = $"<center><img src=\"data:image/png;base64,{Base64.EncodeToString(bf.Content, Base64Flags.Default).Trim()}\"></center>", BinaryKey = bf.FileName });

                    // i only serves to keep the bytes of the first image in ImageByte.
                    if (i == 0)
                    {
                        ImageByte = bf.Content;
                        i++;
                    }
                }

                if (imageBit.Count > 0)
                {
                    binaryString = imageBit[0].BinaryString;
                }


                // Font size and line height follow sizeFont. Font name and colour come from
                // stylePage.
                string styleElement = "img {display: inline-block;  max-width: 300px; } div { text-align: justify; line-height:" + (sizeFont * 1.2) + "em; }  p { display: block; margin-top: 1em; margin-bottom: 0.2em; margin-left: 0.2em; margin-right: 0.2em; font-size: "+sizeFont+"em; font-family: "+stylePage.FontName+"; color: "+stylePage.ColorFont+"; text-indent:  0.2em;}";

                string script = "";
                // showCountRows scrolls to the end and works out how many screens of AvailHeight
                // the block with the id tbl covers. It resizes tbl to that many screens less one
                // line height and then calls the host's Android.RowsStr. For example, with
                // clientHeight 2500, AvailHeight 1000 and density 2: str = ceil(2.5 * 2) = 5, and
                // the height = 1000 * 5 / 2 - lineHeight. AvailHeight is read from default shared
                // preferences and is 0 when it was never stored.
                List<string> stringArray = new List<string>{"<script type = \"text/javascript\" >",
                   @" function showCountRows(nameFile) { var oRows = document.getElementById('tbl') ; document.body.scrollTop = document.body.scrollHeight; document.documentElement.scrollTop = document.documentElement.scrollHeight; var cs = getComputedStyle(oRows, null); var str = Math.ceil((parseFloat(oRows.clientHeight)/" + Convert.ToDecimal(globalPreferences.GetInt("AvailHeight", 0)).ToString() + ")*" + context.Resources.DisplayMetrics.Density + "); var lh = (" + Convert.ToDecimal(globalPreferences.GetInt("AvailHeight", 0)).ToString() + "*parseFloat(str))/" + context.Resources.DisplayMetrics.Density + "-parseFloat(cs.lineHeight); var hpage = " + Convert.ToDecimal(globalPreferences.GetInt("AvailHeight", 0)).ToString() + "; document.getElementById('tbl').style.height = lh + 'px'; Android.RowsStr(parseFloat(oRows.clientHeight), nameFile,document.body.scrollHeight,str,hpage); return true;}",
                "</script>"};

                foreach (string line in stringArray)
                {
                    script += line;
                }
                var string_title = "";
                // This is the key of any text that comes before the first matched chapter.
                keyName = "nnn";
                countCharAll = 0;
                countChar = 0;
                string_title = Title + "\n";
                string onLoadBody = "<body onload=\"showCountRows('" + this.FileName + "')\">";
                // This header is used only for the first piece and adds the book title as a
                // heading. titleHtmlContent starts the later pieces without a title.
                string content = $"<!DOCTYPE html><html xmlns=\"http://www.w3.org/1999/xhtml\"><head><style type=\"text/css\">{styleElement}</style>\n</head>\n{onLoadBody}<center><h2><font color=\"#008000\">{string_title}</font></h2>\n{""}</center>\n<div class=\"blocktext\" id=\"tbl\">";
                titleHtmlContent = $"<!DOCTYPE html><html xmlns=\"http://www.w3.org/1999/xhtml\"><head><style type=\"text/css\">{styleElement}</style></head>{onLoadBody}<center></center><div class=\"blocktext\" id=\"tbl\">";
                // Every piece ends with a marker anchor holding endItemContext in the key colour
                // at a tiny size, followed by the script.
                endHtml = $"<a style=\"color: {stylePage.ColorFoneKey};\"><font size=\"{(sizeFont * 0.05)}em\">endItemContext</font></a></div></body>{script}</html>";

                txtAll.AppendLine(content);
                // Marker anchors like this one, with the text title, keyN key or endItemContext,
                // label the piece boundaries inside the HTML.
                txtAll.AppendLine($"<a style=\"color: {stylePage.ColorFoneKey};\"><font size=\"{(sizeFont * 0.05)}em\">title</font></a>");

                foreach (EpubTextFile htmlFile in htmlContent)
                {

                    // A file starts a new piece only if some TOC entry has the same file name.
                    // Find returns the first such entry.
                    EpubChapter chapter = chaptersAll.Find(obj => obj.FileName == htmlFile.FileName);

                    if (chapter != null)
                    {
                        // A piece with no counted characters is dropped. If the first HTML file is
                        // already a chapter, the title piece is never saved.
                        if (countChar > 0)
                        {
                            txtAll.AppendLine(endHtml);

                            countCharAll += countChar;
                            ContentText.Add(new ContentHtml { HtmlString = txtAll.ToString(), KeyHtml = keyName, Id = ContentText.Count, CountCharAll = countCharAll, CountChar = countChar, ContentName = contentName });
                        }

                        txtAll.Clear();
                        countChar = 0;
                        txtAll.AppendLine(titleHtmlContent);
                        // Keys count chapters from 1, so the first chapter gets key1key, matching
                        // the Key stored in ContentBook.
                        keyName = "key" + (ContentBook.Count + 1) + "key";
                        contentName = chapter.Title.ToString();

                        ContentBook.Add(new Contents()
                        {
                            KeyBook = this.FileName,
                            Key = keyName,
                            Name = chapter.Title.ToString(),
                            Type = chapter.GetType().ToString()
                        });

                        txtAll.AppendLine($"<a style=\"color: {stylePage.ColorFoneKey};\"><font size=\"{(sizeFont * 0.05)}em\">{keyName}</font></a>");
                    }
                    // Every HTML file is appended, chaptered or not. Files without a TOC entry
                    // join the current piece.
                    AddPage(htmlFile);
                }

                txtAll.AppendLine(endHtml);
                countCharAll += countChar;

                // The last piece is saved only if it counted characters, but countCharAll has
                // already added its count.
                if(countChar != 0)
                {
                    ContentText.Add(new ContentHtml { HtmlString = txtAll.ToString(), KeyHtml = keyName, Id = ContentText.Count, CountCharAll = countCharAll, CountChar = countChar, ContentName = contentName });
                }

                // This joins the saved pieces, each a full HTML document, into one string.
                HtmLString = string.Concat(ContentText.ConvertAll(x => x.HtmlString));
            }
            catch (Exception e)
            {
                // Any failure ends the build with a toast, and the lists keep whatever was added
                // up to that point.
                Toast.MakeText(context, e.Message, ToastLength.Short).Show();

            }

        }






        /// <summary>
        /// Visits chapters recursively in pre-order.
        /// </summary>
        private void ChaptersInsert(EpubChapter epubChapter)
        {
            chaptersAll.Add(epubChapter);


            foreach (EpubChapter obj in epubChapter.SubChapters)
            {
                ChaptersInsert(obj);

            }

        }

        private void AddPage(EpubTextFile htmlFile)
        {


            string key = "";
            //элементы страницы по их месту в файле, чтобы вывести их в порядке чтения
            SortedList<int, string> pageItems = new SortedList<int, string>();
            // If an exception occurs, nothing from this file is appended, although countChar keeps
            // what was added before it.
            try
            {

                // Image references are searched only when the file contains an img tag.
                if (htmlFile.TextContent.IndexOf("<img") != -1)
                {

                    // Matches src= up to .jpg. The match starts with src and its quote, 5
                    // characters that Substring(5) removes.
                    Regex r = new Regex("src=[\"']([^\"']*?)\\.jpg", RegexOptions.IgnoreCase);

                    MatchCollection matches = r.Matches(htmlFile.TextContent);

                    if (matches.Count > 0)
                    {
                        foreach (Match match in matches)
                        {
                            // The path is resolved against the HTML file's own location to get the
                            // archive name. For example, ../Images/pic.jpg in Text/ch1.html gives
                            // /Images/pic.jpg, which becomes Images/pic.jpg after the trim and
                            // unescaping.
                            key = Uri.UnescapeDataString(new Uri(new Uri("file:///" + htmlFile.FileName), match.Value.Substring(5, (match.Value.Length - 5))).AbsolutePath.TrimStart('/'));

                            var arrayFiltered = imageBit.Find(obj => obj.BinaryKey == key);

                            if (arrayFiltered != null)
                            {
                                // The entry is keyed by the match offset, so the image appears
                                // where it was referenced. References with no image in imageBit
                                // are skipped.
                                pageItems[match.Index] = "\n" + arrayFiltered.BinaryString.Trim() + "\n";
                                countChar += arrayFiltered.BinaryString.Trim().Length;
                            }

                        }

                    }
                    // The same lookup repeated for .png references. Other image types are not
                    // matched.
                    r = new Regex("src=[\"']([^\"']*?)\\.png", RegexOptions.IgnoreCase);

                    matches = r.Matches(htmlFile.TextContent);

                    if (matches.Count > 0)
                    {
                        foreach (Match match in matches)
                        {
                            key = Uri.UnescapeDataString(new Uri(new Uri("file:///" + htmlFile.FileName), match.Value.Substring(5, (match.Value.Length - 5))).AbsolutePath.TrimStart('/'));

                            var arrayFiltered = imageBit.Find(obj => obj.BinaryKey == key);

                            if (arrayFiltered != null)
                            {
                                pageItems[match.Index] = "\n" + arrayFiltered.BinaryString.Trim() + "\n";
                                countChar += arrayFiltered.BinaryString.Trim().Length;
                            }
                        }
                    }
                }

                // Singleline lets a heading span line breaks. The whole element, tags included, is
                // kept as found.
                Regex rh1 = new Regex("<h1(.*?)>(.*?)</h1>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                MatchCollection matchesh1 = rh1.Matches(htmlFile.TextContent);



                if (matchesh1.Count > 0)
                {
                    foreach (Match match in matchesh1)
                    {
                        pageItems[match.Index] = match.Value;
                        countChar += match.Value.Length;
                    }
                }


                Regex rh2 = new Regex("<h2(.*?)>(.*?)</h2>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                MatchCollection matchesh2 = rh2.Matches(htmlFile.TextContent);



                if (matchesh2.Count > 0)
                {
                    foreach (Match match in matchesh2)
                    {

                        pageItems[match.Index] = match.Value;
                        countChar += match.Value.Length;
                    }
                }


                Regex rh3 = new Regex("<h3(.*?)>(.*?)</h3>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                MatchCollection matchesh3 = rh3.Matches(htmlFile.TextContent);
                if (matchesh3.Count > 0)
                {
                    foreach (Match match in matchesh3)
                    {

                        pageItems[match.Index] = match.Value;
                        countChar += match.Value.Length;
                    }
                }

                // Paragraphs are kept as whole elements, like headings, and are merged with them
                // by source offset.
                Regex rp = new Regex("<p(.*?)>(.*?)</p>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                MatchCollection matchesp = rp.Matches(htmlFile.TextContent);

                if (matchesp.Count > 0)
                {
                    foreach (Match match in matchesp)
                    {

                        pageItems[match.Index] = match.Value;
                        countChar += match.Value.Length;
                    }
                }

                // Writes the collected items in ascending offset order.
                foreach (string item in pageItems.Values)
                {
                    txtAll.AppendLine(item);
                }
            }
            catch (Exception e)
            {

            }
        }



        /// <summary>
        /// An image prepared for the pages: its img tag in BinaryString and its archive file name
        /// in BinaryKey.
        /// </summary>
        private class ItemArray
        {
            public string BinaryString { get; set; }
            public string BinaryKey { get; set; }
        }

    }
}
