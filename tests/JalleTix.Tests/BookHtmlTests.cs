/*
 * Turns one sample FB2 file, one FB2 built in code and two EPUB archives written here into the
 * reader's HTML pages through Fb2Html or EpubHtml. The tests then check chapter names, page keys,
 * footnote links, inline images and how a long section is split. Each test calls Device.Boot
 * before any Phone state is read, and sets FileName and SizePref before SetHtmlText; the
 * assertions read ContentBook, ContentText, LinkBook and ImageByte afterwards. The FB2 tests load
 * through Fb2, and the EPUB tests build their archive with Epub in Device.Storage.
 */
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Android.Runtime;
using com.jalletix.prog;
using FB2Library;
using Xunit;

namespace JalleTix.Tests
{
    // FB2 and EPUB books turned into the reader's pages, with the style and size the readers give.
    public class BookHtmlTests
    {
        /// <summary>
        /// Because this is a property, each read builds a fresh StylePage from the current Phone
        /// preferences; every test reads it after Device.Boot.
        /// </summary>
        static StylePage Style => StylePage.FromPreferences(Phone.Application, Phone.Prefs);

        static Fb2Html Fb2(Stream stream)
        {
            // DTDs are ignored rather than processed, and whitespace is preserved when loading.
            // The asynchronous read is waited on through Result.
            var settings = new XmlLoadSettings(new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore }, LoadOptions.PreserveWhitespace);
            // FileName and SizePref are set before SetHtmlText runs. With SizePref 8, the first
            // test expects font-size: 0.8em in a chapter page.
            var html = new Fb2Html(Phone.Application, new FB2Reader().ReadAsync(stream, settings).Result, Style) { FileName = "lantern.fb2", SizePref = 8 };
            html.SetHtmlText();
            return html;
        }

        [Fact]
        public void SampleFb2BecomesTitlePageAndOnePagePerChapter()
        {
            Device.Boot();
            var html = Fb2(File.OpenRead(Device.SampleBook));

            Assert.Equal(new[] { "Chapter One. The Keeper's Lamp", "Chapter Two. The Fog", "Chapter Three. Home" }, html.ContentBook.Select(c => c.Name));
            // ContentText has one page more than ContentBook: the title page keyed nnn comes
            // first, then one page per chapter, so chapter n sits at ContentText[n].
            Assert.Equal(new[] { "nnn", "key1key", "key2key", "key3key" }, html.ContentText.Select(c => c.KeyHtml));
            Assert.Contains("hidden rocks", html.LinkBook.Single(l => l.KeyString == "#n1").LinkText);
            Assert.Equal(81, html.ImageByte.Length);
            Assert.Contains("data:image/png;base64,", html.ContentText[0].HtmlString);
            Assert.Contains("linkContent('\\u0023n1')", html.ContentText[2].HtmlString);
            Assert.Contains("font-size: 0.8em", html.ContentText[1].HtmlString);
            // HtmLString must equal the pages joined in order with nothing between them.
            Assert.Equal(string.Concat(html.ContentText.Select(c => c.HtmlString)), html.HtmLString);
        }

        [Fact]
        public void SectionOf120ParagraphsIsCutIntoNumberedParts()
        {
            Device.Boot();
            string paragraphs = string.Concat(Enumerable.Range(1, 130).Select(i => $"<p>Line {i}</p>"));
            string book = "<FictionBook xmlns=\"http://www.gribuser.ru/xml/fictionbook/2.0\"><description><title-info><book-title>Long</book-title></title-info></description>"
                + $"<body><title><p>Long</p></title><section><title><p>Waves</p></title><epigraph><p>Salt wind</p></epigraph>{paragraphs}</section><section><title><p>Short</p></title><p>End</p></section></body></FictionBook>";
            var html = Fb2(new MemoryStream(Encoding.UTF8.GetBytes(book)));

            // The split section gets a part number after its title, while the short section keeps
            // its plain title.
            Assert.Equal(new[] { "Waves 1", "Waves 2", "Short" }, html.ContentBook.Select(c => c.Name));
            Assert.Contains("Salt wind", html.ContentText[1].HtmlString);
            Assert.Contains("Line 120", html.ContentText[1].HtmlString);
            Assert.DoesNotContain("Line 121", html.ContentText[1].HtmlString);
            Assert.Contains("Line 130", html.ContentText[2].HtmlString);
        }

        // An EPUB made here: two chapters, the first with a sub-chapter, and a png and a jpg image in the first page.
        public static string Epub(string folder, bool withImage)
        {
            // ZipArchiveMode.Create opens the file as new, so the call throws if an archive
            // already exists at this path; the two variants use different names.
            string path = Path.Combine(folder, withImage ? "harbour.epub" : "plain.epub");
            using (var zip = ZipFile.Open(path, ZipArchiveMode.Create))
            {
                void Add(string name, string text)
                {
                    // Each entry's stream is closed before the next entry is created, which a
                    // ZipArchive in Create mode requires.
                    using (var writer = new StreamWriter(zip.CreateEntry(name).Open()))
                    {
                        writer.Write(text);
                    }
                }

                Add("mimetype", "application/epub+zip");
                Add("META-INF/container.xml", "<container version=\"1.0\" xmlns=\"urn:oasis:names:tc:opendocument:xmlns:container\"><rootfiles><rootfile full-path=\"OEBPS/content.opf\" media-type=\"application/oebps-package+xml\"/></rootfiles></container>");
                Add("OEBPS/content.opf", "<package xmlns=\"http://www.idpf.org/2007/opf\" version=\"2.0\" unique-identifier=\"id\"><metadata xmlns:dc=\"http://purl.org/dc/elements/1.1/\"><dc:title>Harbour Notes</dc:title><dc:identifier id=\"id\">h1</dc:identifier><dc:language>en</dc:language></metadata>"
                    + "<manifest><item id=\"ncx\" href=\"toc.ncx\" media-type=\"application/x-dtbncx+xml\"/><item id=\"c1\" href=\"Text/ch1.xhtml\" media-type=\"application/xhtml+xml\"/><item id=\"c2\" href=\"Text/ch2.xhtml\" media-type=\"application/xhtml+xml\"/><item id=\"c3\" href=\"Text/ch3.xhtml\" media-type=\"application/xhtml+xml\"/>"
                    + (withImage ? "<item id=\"img\" href=\"Images/pic.png\" media-type=\"image/png\"/><item id=\"jpg\" href=\"Images/gull.jpg\" media-type=\"image/jpeg\"/>" : "") + "</manifest><spine toc=\"ncx\"><itemref idref=\"c1\"/><itemref idref=\"c2\"/><itemref idref=\"c3\"/></spine></package>");
                // Nets is a navPoint nested inside Morning Tide, yet the EPUB test expects the
                // three names as one flat list in play order.
                Add("OEBPS/toc.ncx", "<ncx xmlns=\"http://www.daisy.org/z3986/2005/ncx/\" version=\"2005-1\"><head/><docTitle><text>Harbour Notes</text></docTitle><navMap>"
                    + "<navPoint id=\"n1\" playOrder=\"1\"><navLabel><text>Morning Tide</text></navLabel><content src=\"Text/ch1.xhtml\"/><navPoint id=\"n2\" playOrder=\"2\"><navLabel><text>Nets</text></navLabel><content src=\"Text/ch2.xhtml\"/></navPoint></navPoint>"
                    + "<navPoint id=\"n3\" playOrder=\"3\"><navLabel><text>Evening Lights</text></navLabel><content src=\"Text/ch3.xhtml\"/></navPoint></navMap></ncx>");
                Add("OEBPS/Text/ch1.xhtml", "<html xmlns=\"http://www.w3.org/1999/xhtml\"><body><h1>Morning Tide</h1>" + (withImage ? "<img src=\"../Images/pic.png\"/>" : "")
                    + "<p>The boats went out before dawn.</p><p class=\"gulls\">Gulls followed\nthe boats.</p>" + (withImage ? "<img src=\"../Images/gull.jpg\"/>" : "") + "</body></html>");
                Add("OEBPS/Text/ch2.xhtml", "<html xmlns=\"http://www.w3.org/1999/xhtml\"><body><h2>Nets</h2><p>Nets dried on the wall.</p></body></html>");
                Add("OEBPS/Text/ch3.xhtml", "<html xmlns=\"http://www.w3.org/1999/xhtml\"><body><h1>Evening Lights</h1><p>The lamps came on along the quay.</p></body></html>");
                // Image entries are written only under withImage, matching the manifest items and
                // img tags added above under the same flag.
                if (withImage)
                {
                    using (var png = zip.CreateEntry("OEBPS/Images/pic.png").Open())
                    {
                        png.Write(System.Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg=="));
                    }
                    using (var jpg = zip.CreateEntry("OEBPS/Images/gull.jpg").Open())
                    {
                        jpg.Write(new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 });
                    }
                }
            }
            return path;
        }

        [Fact]
        public void EpubBecomesOnePagePerChapterWithItsImageInline()
        {
            Device.Boot();
            var html = new EpubHtml(Phone.Application, EpubSharp.EpubReader.Read(Epub(Device.Storage, true)), Style) { FileName = "harbour.epub", SizePref = 8 };
            html.SetHtmlText();

            Assert.Equal("Harbour Notes", html.Title);
            Assert.Equal(new[] { "Morning Tide", "Nets", "Evening Lights" }, html.ContentBook.Select(c => c.Name));
            Assert.Contains("The boats went out before dawn.", html.ContentText[0].HtmlString);
            Assert.Contains("Nets dried on the wall.", html.ContentText[1].HtmlString);
            Assert.Equal(70, html.ImageByte.Length);
            // the page keeps the file's reading order, with both images and the paragraph written over two lines
            string page = html.ContentText[0].HtmlString;
            // Finds the position of each marker in the first page. None may be missing, and the
            // positions must rise, so the heading, the png, both paragraphs and the base64-encoded
            // jpg appear in their ch1.xhtml order, and the line break inside the second paragraph
            // survives.
            var at = new[] { "<h1>Morning Tide", "data:image/png;base64,iVBORw0KGgo", "before dawn.", "Gulls followed\nthe boats.", "base64,/9j/2Q==" }.Select(x => page.IndexOf(x)).ToArray();
            Assert.DoesNotContain(-1, at);
            Assert.Equal(at.OrderBy(i => i), at);
        }

        [Fact]
        public void EpubWithoutImageStillConverts()
        {
            Device.Boot();
            var html = new EpubHtml(Phone.Application, EpubSharp.EpubReader.Read(Epub(Device.Storage, false)), Style) { FileName = "plain.epub", SizePref = 8 };
            html.SetHtmlText();

            // Without images, ImageByte stays null rather than empty. Three pages means one per
            // chapter with no title page, and Phone.Toasts must stay empty.
            Assert.Null(html.ImageByte);
            Assert.Equal(3, html.ContentText.Count);
            Assert.Empty(Phone.Toasts);
        }
    }
}
