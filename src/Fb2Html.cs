/*
 * Converts a parsed FB2 book into HTML pages for an Android WebView. SetHtmlText walks the main
 * body, and AddString dispatches each element by its runtime type name to a renderer that appends
 * markup to a shared buffer. The buffer, the current page key and the character counters are
 * fields shared by all renderers, and SectionItem uses them to close the previous page and start a
 * new one whenever a titled section begins. Pages go to ContentText, table-of-contents entries to
 * ContentBook, and note texts from the second body to LinkBook. The generated script reports page
 * measurements and link clicks through a JavaScript object named Android, and SetHtmlText relies
 * on the context, file and style that only the three-argument constructor supplies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using FB2Library;
using FB2Library.Elements;
using FB2Library.Elements.Poem;
using Xamarin.Forms;
using System.Globalization;
using Android.Graphics;
using System.IO;
using Android.Webkit;
using Android.Widget;
using Android.Preferences;

namespace com.jalletix.prog
{
    public class Fb2Html : HtmlWebViewSource
    {
        /// <summary>
        /// Keeps the Android context for preferences, display density and error toasts, the parsed
        /// book, and the style that supplies the font name and colours; nothing is built until
        /// SetHtmlText runs.
        /// </summary>
        public Fb2Html(Android.Content.Context contextBase, FB2File file, StylePage style)
        {
            context = contextBase;
            File = file;
            stylePage = style;
        }

        /// <summary>
        /// Leaves context, file and style unset, so SetHtmlText needs the other constructor.
        /// </summary>
        public Fb2Html() { }

        StylePage stylePage;

        private FB2File File { get; set; }
        public string Title { get; set; }
        public string FileName { get; set; }

        /// <summary>
        /// Table of contents with one entry per titled section, keyed "keyNkey" and tagged with
        /// FileName; an entry is added even when its page is later dropped for having no text.
        /// </summary>
        public List<Contents> ContentBook { get; set; }

        /// <summary>
        /// Note texts keyed by "#" plus a section ID, filled by LinkContent from the second body.
        /// </summary>
        public List<LinkArray> LinkBook { get; set; }

        /// <summary>
        /// Generated pages in order; Id is the list count at insertion, so the intro page gets 0.
        /// </summary>
        public List<ContentHtml> ContentText { get; set; }

        public string HtmLString { get; set; }

        /// <summary>
        /// Head and opening div for every section page; unlike the first page it carries no book
        /// title or cover.
        /// </summary>
        private string titleHtmlContent;
        /// <summary>
        /// Closing fragment for every page: an "endItemContext" text marker, then the closing tags,
        /// with the script placed after the body.
        /// </summary>
        private string endHtml;

        Android.Content.Context context;

        /// <summary>
        /// Font scale in tenths: 10 gives 1em and 15 gives 1.5em once SetHtmlText applies it.
        /// </summary>
        public int SizePref { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// Buffer for the page being built; every renderer appends to it and SectionItem clears it
        /// when a new page starts.
        /// </summary>
        private StringBuilder txtAll = new StringBuilder();
        /// <summary>
        /// Every embedded image as a ready img tag, looked up by binary ID from ImageItem and
        /// InlineImageItem.
        /// </summary>
        List<ItemArray> imageBit = new List<ItemArray>();

        private List<string> annotation = new List<string>();

        /// <summary>
        /// Key of the page in progress: "nnn" until the first titled section, then "keyNkey".
        /// </summary>
        string keyName;
        /// <summary>
        /// Title of the page in progress, copied into ContentName when the page is stored.
        /// </summary>
        string contentName;
        /// <summary>
        /// Running total of countChar over all stored section pages.
        /// </summary>
        int countCharAll = 0;
        /// <summary>
        /// Trimmed text characters counted on the page in progress; reset at each new page.
        /// </summary>
        int countChar = 0;

        /// <summary>
        /// Font size in em, starting at 1 and scaled by SizePref in SetHtmlText.
        /// </summary>
        double sizeFont = 1;
        public byte[] ImageByte { get; set; }

        /// <summary>
        /// Builds all pages in one pass: the intro page (title, cover, annotation, body epigraphs)
        /// is stored first, then each main-body section is rendered with page breaks made in
        /// SectionItem, and the last open page is stored here. Afterwards note texts are collected
        /// and all pages are joined into HtmLString. Any exception is shown as a short toast, and
        /// whatever lists were already filled stay as they are.
        /// </summary>
        [Obsolete]
        public void SetHtmlText()
        {
            try
            {
                if (File.MainBody != null)
                {
                    // The en-US culture makes doubles print with a dot in CSS and JavaScript, for
                    // example 1.2 rather than 1,2 under comma-decimal cultures.
                    System.Threading.Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
                    var prefManager = PreferenceManager.GetDefaultSharedPreferences(context);
                    // Viewport height in pixels read from shared preferences, 0 when missing; the
                    // script uses it as the page height.
                    int sizeAvail = prefManager.GetInt("AvailHeight", 0);

                    // Example: from the starting value 1 with SizePref 12, sizeFont becomes 1.2.
                    sizeFont = (sizeFont * SizePref) / 10;

                    string binaryString = "";
                    Description = "";
                    int itemBinary = 0;

                    ContentBook = new List<Contents>();

                    ContentText = new List<ContentHtml>();

                    LinkBook = new List<LinkArray>();

                    // Each image becomes a centred img tag with a base64 data URI labelled
                    // image/png; the bytes of the first image enumerated are also kept in
                    // ImageByte.
                    foreach (BinaryItem img in File.Images.Values)
                    {
                        imageBit.Add(new ItemArray { BinaryString = String.Format("<center><img src=\"data:image/png;base64,{0}\"></center>",
                        Android.Util.Base64.EncodeToString(img.BinaryData, Android.Util.Base64Flags.Default).Trim()), BinaryKey = img.Id });

                        if (itemBinary == 0)
                        {
                            ImageByte = img.BinaryData;
                            itemBinary = 1;
                        }
                    }

                    // The first encoded image serves as the cover on the first page; with no
                    // images the cover slot stays empty.
                    if (imageBit.Count > 0)
                    {
                        binaryString = imageBit[0].BinaryString;
                    }

                    // Sizes follow sizeFont: with 1.2 the div line height is 1.44em and paragraphs
                    // are 1.2em.
                    string cssStyle = "img {display: inline-block;  max-width: 300px; } div { text-align: justify; line-height:" +
                        (sizeFont * 1.2).ToString() + "em; }  h2  { line-height: 1.5; }  p { display: block; margin-top: 1em; margin-bottom: 0.2em; margin-left: 0.2em; margin-right: 0.2em; " +
                        "font-size: " + sizeFont.ToString() + "em; " + "font-family: " + stylePage.FontName + "; " + "color: " + stylePage.ColorFont + "; text-indent:  0.2em;}";

                    string script = "";

                    // showCountRows scrolls to the bottom, computes a page count str =
                    // ceil(clientHeight / AvailHeight * density), sets the tbl div to that many
                    // pages minus one line height, and passes the measurements to Android.RowsStr.
                    // Example: height 1000, AvailHeight 800, density 2 gives str = ceil(2.5) = 3
                    // and a div height of 800*3/2 minus the line height, so 1200px minus one line.
                    // linkContent forwards an href to Android.LinkContent.
                    var list = new List<string>
                    {
                            @"<script type=""text/javascript"" >",
                            @" function showCountRows(nameFile) { var oRows = document.getElementById('tbl') ; document.body.scrollTop = document.body.scrollHeight; " +
                            @"document.documentElement.scrollTop = document.documentElement.scrollHeight; " +
                            @"var cs = getComputedStyle(oRows, null); var str = Math.ceil((parseFloat(oRows.clientHeight)/" + Convert.ToDecimal(sizeAvail).ToString() +
                            @")*" + context.Resources.DisplayMetrics.Density.ToString() + @"); var lh = (" +
                            Convert.ToDecimal(sizeAvail).ToString() + @"*parseFloat(str))/" + context.Resources.DisplayMetrics.Density.ToString() + @"-parseFloat(cs.lineHeight); var hpage = " + Convert.ToDecimal(sizeAvail).ToString() + @"; " + @"document.getElementById('tbl').style.height = lh + 'px'; " +
                            @"Android.RowsStr(parseFloat(oRows.clientHeight), nameFile,document.body.scrollHeight,str,hpage); return true;}",
                            @" function linkContent(keyLink) { Android.LinkContent(keyLink); return true;}",
                            @"</script>",
                    };

                    foreach (string line in list)
                        script += line;

                    string titleString = "";

                    // The sentinel is three characters long so Substring(0, 3) in SectionItem
                    // works, and it is not "key", so the first titled section does not store the
                    // intro page a second time.
                    keyName = "nnn";
                    countCharAll = 0;
                    countChar = 0;
                    // Appending "" turns a null title into "", making this a null-or-empty check;
                    // the fallback is the file name without ".fb2".
                    if (File.MainBody.Title + "" != "")
                    {
                        Title = File.MainBody.Title.ToString();
                    }
                    else
                    {
                        Title = FileName.Replace(".fb2", "");
                    }

                    titleString = HtmlText(Title) + "\n";

                    // JsString escapes the file name so quotes or other characters in it cannot
                    // end the JavaScript string or the attribute.
                    string bodyTag = @"<body onload=""showCountRows('" + JsString(FileName) + @"')"">";

                    // First page: head, green book title, cover image, then the tbl div that the
                    // script measures.
                    string stringHtmlHeadStartContent =
                    String.Format(@"<!DOCTYPE html><html xmlns=""http://www.w3.org/1999/xhtml""><head><style type=""text/css"">{0}</style>
</head>
{2}<center><h2><font color=""#008000"">{1}</font></h2>
{3}</center>
<div class=""blocktext"" id=""tbl"">", cssStyle, titleString, bodyTag, binaryString);

                    titleHtmlContent =
                    String.Format(@"<!DOCTYPE html><html xmlns=""http://www.w3.org/1999/xhtml""><head><style type=""text/css"">{0}</style></head>{1}" +
                                "<center></center>" + @"<div class=""blocktext"" id=""tbl"">", cssStyle, bodyTag);

                    // The marker's size is sizeFont * 0.05, so 1.2 gives 0.06em.
                    endHtml = String.Format("<a style=\"color: {0};\"><font size=\"{1}em\">endItemContext</font></a></div></body>{2}</html>", stylePage.ColorFoneKey, sizeFont * 0.05, script);

                    txtAll.AppendLine(stringHtmlHeadStartContent);

                    // The "title" marker opens the intro page, as keyName markers open section
                    // pages.
                    txtAll.AppendLine(String.Format("<a style=\"color: {0};\"><font size=\"{1}em\">title</font></a>", stylePage.ColorFoneKey, sizeFont * 0.05));

                    // Annotation paragraphs are passed with the annotation's runtime type name,
                    // which ParagraphItem renders in italics when it matches its annotation case.
                    // Their characters go into countChar, but the first section resets it, so they
                    // never reach countCharAll.
                    if (File.TitleInfo.Annotation != null)
                    {
                        Description = File.TitleInfo.Annotation.ToString();
                        for (int k = 0; k < File.TitleInfo.Annotation.Content.Count; k++)
                        {
                            AddString(File.TitleInfo.Annotation.Content[k], File.TitleInfo.Annotation.GetType().ToString());
                        }
                    }

                    if (File.MainBody.Epigraphs.Count > 0)
                    {
                        for (int i = 0; i < File.MainBody.Epigraphs.Count; i++)
                        {
                            AddString(File.MainBody.Epigraphs[i], File.MainBody.Epigraphs[i].GetType().ToString());
                        }
                    }

                    txtAll.AppendLine(endHtml);

                    // The intro page is stored before any section with zero counts; the buffer is
                    // not cleared here, and the first titled section's Clear discards it.
                    ContentText.Add(new ContentHtml { HtmlString = txtAll.ToString(), KeyHtml = keyName, Id = ContentText.Count, CountCharAll = 0, CountChar = 0, ContentName = "" });

                    for (int i = 0; i < File.MainBody.Sections.Count; i++)
                    {
                        AddString(File.MainBody.Sections[i], File.MainBody.Sections[i].GetType().ToString());
                    }

                    // Stores the last page unless its countChar is 0. CountCharAll is cumulative:
                    // pages with 100 and 250 characters get 100 and 350.
                    txtAll.AppendLine(endHtml);

                    countCharAll = countCharAll + countChar;

                    if (countChar != 0)
                    {
                        ContentText.Add(new ContentHtml { HtmlString = txtAll.ToString(), KeyHtml = keyName, Id = ContentText.Count, CountCharAll = countCharAll, CountChar = countChar, ContentName = contentName });
                    }
                    
                    // Sections of the second body feed LinkBook, each keyed by "#" plus its ID.
                    if (File.Bodies.Count > 1)
                    {
                        for (int j = 0; j < File.Bodies[1].Sections.Count; j++)
                        {
                            LinkContent(File.Bodies[1].Sections[j].Content, "#" + File.Bodies[1].Sections[j].ID);
                        }
                    }

                    // All stored pages joined in their stored order.
                    HtmLString = string.Concat(ContentText.ConvertAll(x => x.HtmlString));
                }
            }
            catch (Exception ex)
            {
                Toast.MakeText(context, ex.Message, ToastLength.Short).Show();
            }
        }

        /// <summary>
        /// For a paragraph, appends its plain and link texts one per line to a buffer shared across
        /// the whole list and stores that buffer under id, replacing any earlier value, so
        /// paragraphs "1" and "Note" leave "1\nNote\n". For a section item only its child sections
        /// are visited, each under its own "#" plus ID. Types are matched by exact full name, so
        /// derived types do not match.
        /// </summary>
        private void LinkContent(List<IFb2TextItem> fb2LinkItems, string id)
        {
            StringBuilder txtLinkContent = new StringBuilder();

            foreach (var item in fb2LinkItems)
            {
                if (item.GetType().ToString() == "FB2Library.Elements.ParagraphItem")
                {
                    foreach (var itemPar in ((ParagraphItem)item).ParagraphData)
                    {
                        if (itemPar.GetType().ToString() == "FB2Library.Elements.SimpleText")
                        {
                            txtLinkContent.AppendLine(((SimpleText)itemPar).Text);
                        }
                        else if (itemPar.GetType().ToString() == "FB2Library.Elements.InternalLinkItem")
                        {
                            txtLinkContent.AppendLine(((InternalLinkItem)itemPar).LinkText.Text);
                        }
                    }

                    if (LinkBook.FindAll(x => x.KeyString == id).Count == 0)
                    {
                        LinkBook.Add(new LinkArray { KeyString = id, LinkText = txtLinkContent.ToString() });
                    }
                    else
                    {
                        LinkBook.Find(x => x.KeyString == id).LinkText = txtLinkContent.ToString();
                    }
                }
                else if (item.GetType().ToString() == "FB2Library.Elements.SectionItem")
                {
                    foreach (var itemLn in ((SectionItem)item).Content)
                    {
                        if (itemLn.GetType().ToString() == "FB2Library.Elements.SectionItem")
                        {
                            LinkContent(((SectionItem)itemLn).Content, "#" + ((SectionItem)itemLn).ID);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Dispatches on the exact runtime type name; typeFb2 is the container's type name carried
        /// down, and only ParagraphItem uses it to choose styling. Unlisted types and empty lines
        /// emit nothing.
        /// </summary>
        private void AddString(Object section, String typeFb2)
        {
            string typeElement = section.GetType().ToString();

            switch (typeElement)
            {
                case "FB2Library.Elements.SectionItem":

                    // Sections with 120 or more items are split into ceil(n/120) parts, each
                    // rendered as its own titled section and so its own page. Example: 250 items
                    // give 3 parts of 120, 120 and 10 items.
                    if (((SectionItem)section).Content.Count >= 120)
                    {
                        int countSection = (int)Math.Ceiling(Convert.ToDecimal(((SectionItem)section).Content.Count) / new decimal(120));

                        for (int j = 0; j < countSection; j++)
                        {

                            SectionItem newSectionItems = new SectionItem();
                            if (j == 0)
                            {
                                // Only the first part keeps the ID and epigraphs, so they appear
                                // once.
                                newSectionItems.ID = ((SectionItem)section).ID;
                                newSectionItems.Epigraphs = ((SectionItem)section).Epigraphs;
                            }

                            // The bounds check keeps the last part short instead of reading past
                            // the content.
                            for (int l = j * 120; l < j * 120 + 120; l++)
                            {
                                if (l < ((SectionItem)section).Content.Count)
                                {
                                    newSectionItems.Content.Add(((SectionItem)section).Content[l]);
                                }
                            }

                            newSectionItems.Title = new TitleItem();

                            ParagraphItem par1 = new ParagraphItem();
                            par1.ParagraphData.Add(new SimpleText { Text = (j + 1).ToString() });

                            // An untitled section's parts are titled with just the part number;
                            // otherwise with the original's first title line followed by the
                            // number.
                            if (((SectionItem)section).Title == null || ((SectionItem)section).Title.TitleData.Count == 0)
                            {
                                newSectionItems.Title.TitleData.Add(par1);
                            }
                            else
                            {
                                newSectionItems.Title.TitleData.Add(((SectionItem)section).Title.TitleData[0]);
                                newSectionItems.Title.TitleData.Add(par1);
                            }

                            SectionItem(newSectionItems);
                        }
                    }
                    else
                    {
                        SectionItem((SectionItem)section);
                    }

                    break;

                case "FB2Library.Elements.IFb2TextItem":

                    Ifb2textItem((IFb2TextItem)section);

                    break;

                case "FB2Library.Elements.ParagraphItem":

                    ParagraphItem((ParagraphItem)section, typeFb2);

                    break;

                case "FB2Library.Elements.SubTitleItem":

                    SubTitleItem((SubTitleItem)section);

                    break;

                case "FB2Library.Elements.ImageItem":

                    ImageItem((ImageItem)section);

                    break;

                case "FB2Library.Elements.InlineImageItem":

                    InlineImageItem((InlineImageItem)section);

                    break;

                case "FB2Library.Elements.TitleItem":

                    TitleItem((TitleItem)section);

                    break;

                case "FB2Library.Elements.EpigraphItem":

                    EpigraphItem((EpigraphItem)section);

                    break;

                case "FB2Library.Elements.CiteItem":

                    EpigraphCiteItem((CiteItem)section);

                    break;

                case "FB2Library.Elements.Poem.PoemItem":

                    EpigraphPoemItem((PoemItem)section);

                    break;

                case "FB2Library.Elements.Poem.StanzaItem":

                    EpigraphPoemStanzaItem((StanzaItem)section);

                    break;

                case "FB2Library.Elements.Poem.VPoemParagraph":

                    ParagraphItem((ParagraphItem)section, typeFb2);
                    break;

                case "FB2Library.Elements.EmptyLineItem":

                    break;
            }
        }

        /// <summary>
        /// An untitled section borrows the body title, changing the section object; if the body has
        /// none either, no page opens and the content joins the current buffer. For a titled
        /// section, an open section page (key starting "key") is closed and stored unless it has no
        /// text, then a new page starts keyed from ContentBook.Count + 1, so the third entry gets
        /// "key3key". Title, epigraphs and content are rendered in that order.
        /// </summary>
        private void SectionItem(SectionItem itemSection)
        {
            if (itemSection.Title == null)
            {
                itemSection.Title = File.MainBody.Title;
            }

            if (itemSection.Title != null)
            {
                if (keyName.Substring(0, 3) == "key")
                {
                    txtAll.AppendLine(endHtml);

                    countCharAll = countCharAll + countChar;

                    if (countChar != 0)
                    {
                        ContentText.Add(new ContentHtml { HtmlString = txtAll.ToString(), KeyHtml = keyName, Id = ContentText.Count, CountCharAll = countCharAll, CountChar = countChar, ContentName = contentName });
                    }

                }

                txtAll.Clear();
                countChar = 0;

                txtAll.AppendLine(titleHtmlContent);
                keyName = "key" + (ContentBook.Count + 1).ToString() + "key";
                contentName = itemSection.Title.ToString();
                ContentBook.Add(new Contents { KeyBook = FileName, Key = keyName, Name = itemSection.Title.ToString(), Type = itemSection.GetType().ToString() });
                // The key marker at the top of the page carries the key text.
                txtAll.AppendLine(String.Format("<a style=\"color: {0};\"><font size=\"{1}em\">{2}</font></a>", stylePage.ColorFoneKey, sizeFont * 0.05, keyName));
                // The title goes through TitleItem, so its paragraphs become centred h2 headings.
                AddString(itemSection.Title, itemSection.GetType().ToString());
            }

            for (int j = 0; j < itemSection.Epigraphs.Count; j++)
            {
                AddString(itemSection.Epigraphs[j], itemSection.GetType().ToString());
            }

            for (int j = 0; j < itemSection.Content.Count; j++)
            {
                AddString(itemSection.Content[j], itemSection.GetType().ToString());
            }
        }

        /// <summary>
        /// Each element is passed with its own type name, so a plain paragraph here gets the
        /// default style.
        /// </summary>
        private void EpigraphItem(EpigraphItem itemEpigraph)
        {
            for (int j = 0; j < itemEpigraph.EpigraphData.Count; j++)
            {
                AddString(itemEpigraph.EpigraphData[j], itemEpigraph.EpigraphData[j].GetType().ToString());
            }
        }

        /// <summary>
        /// Paragraphs get the cite's type name and render as centred italics.
        /// </summary>
        private void EpigraphCiteItem(CiteItem itemEpigraph)
        {
            for (int j = 0; j < itemEpigraph.CiteData.Count; j++)
            {
                AddString(itemEpigraph.CiteData[j], itemEpigraph.GetType().ToString());
            }
        }

        /// <summary>
        /// Content is passed with the poem's type name; stanzas continue to EpigraphPoemStanzaItem.
        /// </summary>
        private void EpigraphPoemItem(PoemItem itemPoem)
        {
            for (int j = 0; j < itemPoem.Content.Count; j++)
            {
                AddString(itemPoem.Content[j], itemPoem.GetType().ToString());
            }
        }

        /// <summary>
        /// Lines are passed with the stanza's type name, so each renders as a centred italic
        /// paragraph.
        /// </summary>
        private void EpigraphPoemStanzaItem(StanzaItem itemPoem)
        {
            for (int j = 0; j < itemPoem.Lines.Count; j++)
            {
                AddString(itemPoem.Lines[j], itemPoem.GetType().ToString());
            }
        }

        /// <summary>
        /// The title's type name makes its paragraphs render as h2 headings without a trailing
        /// closing paragraph tag.
        /// </summary>
        private void TitleItem(TitleItem itemElement)
        {

            for (int j = 0; j < itemElement.TitleData.Count; j++)
            {
                AddString(itemElement.TitleData[j], itemElement.GetType().ToString());
            }
        }

        /// <summary>
        /// Only non-blank plain text runs are written, as bold paragraphs between line breaks; they
        /// are not counted in countChar.
        /// </summary>
        private void SubTitleItem(SubTitleItem itemTitle)
        {

            for (int j = 0; j < itemTitle.ParagraphData.Count; j++)
            {
                if (itemTitle.ParagraphData[j].GetType().ToString() == "FB2Library.Elements.SimpleText" &&
                    itemTitle.ParagraphData[j].ToString().Trim() != "")
                {
                    txtAll.AppendLine("<br><p><b>" + HtmlText(((SimpleText)itemTitle.ParagraphData[j]).Text.Trim()) + "</b></p><br>");
                }
            }
        }

        /// <summary>
        /// The HRef with every '#' removed must equal a binary ID, for example "#cover.jpg" becomes
        /// "cover.jpg"; an unknown image emits nothing.
        /// </summary>
        private void ImageItem(ImageItem itemIm)
        {
            ItemArray item = imageBit.Find(obj => obj.BinaryKey == itemIm.HRef.Replace("#", ""));

            if (item != null)
            {
                txtAll.AppendLine("\n" + item.BinaryString.Trim() + "\n");
            }
        }

        /// <summary>
        /// Same lookup for inline images, also reached from ParagraphItem.
        /// </summary>
        private void InlineImageItem(InlineImageItem itemIm)
        {
            ItemArray item = imageBit.Find(obj => obj.BinaryKey == itemIm.HRef.Replace("#", ""));

            if (item != null)
            {
                txtAll.AppendLine("\n" + item.BinaryString.Trim() + "\n");
            }
        }

        private void Ifb2textItem(IFb2TextItem itemText)
        {
        }

        /// <summary>
        /// Only non-blank plain text is counted, by trimmed length, and typeFb2 selects its markup.
        /// Internal links become javascript:linkContent anchors, inline images are inserted, and
        /// other elements are skipped.
        /// </summary>
        private void ParagraphItem(ParagraphItem itemParagraph, String typeFb2)
        {
            for (int j = 0; j < itemParagraph.ParagraphData.Count; j++)
            {
                if (itemParagraph.ParagraphData[j].GetType().ToString() == "FB2Library.Elements.SimpleText" &&
                    itemParagraph.ParagraphData[j].ToString().Trim() != "")
                {

                    countChar = countChar + ((SimpleText)itemParagraph.ParagraphData[j]).Text.Trim().Length;
                    switch (typeFb2)
                    {
                        case "FB2Library.Elements.EpigraphItem":
                            // Epigraph text is right-aligned italic at sizeFont * 0.8, so 1.2
                            // gives 0.96em.
                            txtAll.AppendLine(String.Format(@"<p align=""right""><i><font size=""{0}em"">{1}</font></i>",
                                sizeFont * 0.8, HtmlText(((SimpleText)itemParagraph.ParagraphData[j]).Text.Trim())));
                            break;
                        case "FB2Library.Elements.CiteItem":
                            txtAll.AppendLine(@"<p align=""center""><i>" + HtmlText(((SimpleText)itemParagraph.ParagraphData[j]).Text.Trim()) + "</i>");
                            break;
                        case "FB2Library.Elements.Poem.StanzaItem":
                            txtAll.AppendLine(@"<p align=""center""><i>" + HtmlText(((SimpleText)itemParagraph.ParagraphData[j]).Text.Trim()) + "</i>");
                            break;
                        case "FB2Library.Elements.AnnotationItem":
                            txtAll.AppendLine(@"<p><i>" + HtmlText(((SimpleText)itemParagraph.ParagraphData[j]).Text.Trim()) + "</i>");
                            break;
                        case "FB2Library.Elements.TitleItem":
                            txtAll.AppendLine(@"<center><h2><p><b>" + HtmlText(((SimpleText)itemParagraph.ParagraphData[j]).Text.Trim()) + "</b></p></h2></center><br>");
                            break;
                        default:
                            // The opening "<p>&nbsp;" is written only for a text run at index 0;
                            // later runs continue the same paragraph, each led by a non-breaking
                            // space.
                            if (j == 0)
                            {
                                txtAll.AppendLine("<p>&nbsp;");
                            }
                            txtAll.AppendLine("&nbsp;" + HtmlText(((SimpleText)itemParagraph.ParagraphData[j]).Text.Trim()));
                            break;
                    }

                }
                else if (itemParagraph.ParagraphData[j].GetType().ToString() == "FB2Library.Elements.InternalLinkItem")
                {
                    // The href is escaped by JsString for the JavaScript string and the link text
                    // is HTML-encoded.
                    txtAll.AppendLine(@"<a href = ""javascript:linkContent('" + JsString(((InternalLinkItem)itemParagraph.ParagraphData[j]).HRef.Trim()) +
                        @"');"">" + HtmlText(((InternalLinkItem)itemParagraph.ParagraphData[j]).LinkText.Text.Trim()) + "</a>");
                }
                else if (itemParagraph.ParagraphData[j].GetType().ToString() == "FB2Library.Elements.InlineImageItem")
                {
                    InlineImageItem((InlineImageItem)itemParagraph.ParagraphData[j]);
                }
            }

            // Title paragraphs already close their own tags, so no closing paragraph tag is added
            // for them.
            if (!(typeFb2 == "FB2Library.Elements.TitleItem" || typeFb2 == "FB2Library.Elements.InternalLinkItem"))
            {
                txtAll.AppendLine("</p>");
            }
        }

        /// <summary>
        /// WebUtility.HtmlEncode escapes &lt;, &gt;, &amp; and quotes, so book text cannot form
        /// markup.
        /// </summary>
        private static string HtmlText(string text)
        {
            return System.Net.WebUtility.HtmlEncode(text);
        }

        private static string JsString(string text)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in text ?? "")
            {
                if (char.IsLetterOrDigit(c))
                {
                    sb.Append(c);
                }
                else
                {
                    sb.AppendFormat("\\u{0:x4}", (int)c);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Pairs an image's ready-to-insert HTML fragment with the binary ID used to find it.
        /// </summary>
        private class ItemArray
        {
            public string BinaryString { get; set; }
            public string BinaryKey { get; set; }
        }
    }
}
