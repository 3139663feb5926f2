// Stands in for FB2Library (NuGet): FB2Reader reads FictionBook 2 XML into an FB2File.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using FB2Library.Elements;
using FB2Library.Elements.Poem;

namespace FB2Library
{
    public class XmlLoadSettings
    {
        public XmlLoadSettings(XmlReaderSettings readerSettings, LoadOptions options)
        {
            ReaderSettings = readerSettings;
            Options = options;
        }

        internal XmlReaderSettings ReaderSettings { get; }
        internal LoadOptions Options { get; }
    }

    public class TitleInfoItem
    {
        public AnnotationItem Annotation { get; set; }
    }

    public class FB2File
    {
        public TitleInfoItem TitleInfo { get; } = new TitleInfoItem();
        public BodyItem MainBody { get; set; }
        public List<BodyItem> Bodies { get; } = new List<BodyItem>();
        public Dictionary<string, BinaryItem> Images { get; } = new Dictionary<string, BinaryItem>();
    }

    public class FB2Reader
    {
        static readonly XNamespace Fb = "http://www.gribuser.ru/xml/fictionbook/2.0";
        static readonly XNamespace XLink = "http://www.w3.org/1999/xlink";

        public async Task<FB2File> ReadAsync(Stream stream, XmlLoadSettings settings)
        {
            XmlReaderSettings readerSettings = settings.ReaderSettings.Clone();
            readerSettings.Async = true;
            XElement root;
            using (XmlReader reader = XmlReader.Create(stream, readerSettings))
            {
                root = (await XDocument.LoadAsync(reader, settings.Options, CancellationToken.None)).Root;
            }

            FB2File file = new FB2File();
            // Only the annotation is taken from the description here, while FB2Library also fills
            // the book title, authors, genres and the other description fields.
            XElement annotation = root.Element(Fb + "description")?.Element(Fb + "title-info")?.Element(Fb + "annotation");
            if (annotation != null)
            {
                file.TitleInfo.Annotation = (AnnotationItem)Item(annotation);
            }
            foreach (XElement body in root.Elements(Fb + "body"))
            {
                List<IFb2TextItem> items = Items(body);
                BodyItem item = new BodyItem
                {
                    Title = items.OfType<TitleItem>().FirstOrDefault(),
                    Epigraphs = items.OfType<EpigraphItem>().ToList(),
                    Sections = items.OfType<SectionItem>().ToList()
                };
                file.Bodies.Add(item);
                if (file.MainBody == null && (string)body.Attribute("name") != "notes")
                {
                    file.MainBody = item;
                }
            }
            foreach (XElement binary in root.Elements(Fb + "binary"))
            {
                string id = (string)binary.Attribute("id");
                file.Images[id] = new BinaryItem { Id = id, BinaryData = Convert.FromBase64String(binary.Value) };
            }
            return file;
        }

        static List<IFb2TextItem> Items(XElement e)
        {
            return e.Elements().Select(Item).Where(i => i != null).ToList();
        }

        static IFb2TextItem Item(XElement e)
        {
            switch (e.Name.LocalName)
            {
                case "p":
                case "text-author":
                    return Paragraph(new ParagraphItem(), e);
                case "subtitle":
                    return Paragraph(new SubTitleItem(), e);
                case "v":
                    return Paragraph(new VPoemParagraph(), e);
                case "empty-line":
                    return new EmptyLineItem();
                case "image":
                    return new ImageItem { HRef = (string)e.Attribute(XLink + "href") };
                case "title":
                    return new TitleItem { TitleData = Items(e) };
                case "epigraph":
                    return new EpigraphItem { EpigraphData = Items(e) };
                case "cite":
                    return new CiteItem { CiteData = Items(e) };
                case "annotation":
                    return new AnnotationItem { Content = Items(e) };
                case "poem":
                    return new PoemItem { Content = Items(e) };
                case "stanza":
                    return new StanzaItem { Lines = Items(e) };
                case "section":
                    List<IFb2TextItem> items = Items(e);
                    return new SectionItem
                    {
                        ID = (string)e.Attribute("id"),
                        Title = items.OfType<TitleItem>().FirstOrDefault(),
                        Epigraphs = items.OfType<EpigraphItem>().ToList(),
                        Content = items.Where(i => !(i is TitleItem || i is EpigraphItem)).ToList()
                    };
            }
            return null;
        }

        /// <summary>
        /// Inline markup other than links and images is flattened to plain text, so emphasis,
        /// strong and similar styles, which FB2Library keeps as styled items, are lost; for example
        /// a p holding "a &lt;emphasis&gt;b&lt;/emphasis&gt;" gives two SimpleText items, "a " and
        /// "b".
        /// </summary>
        static ParagraphItem Paragraph(ParagraphItem paragraph, XElement e)
        {
            foreach (XNode node in e.Nodes())
            {
                if (node is XText text)
                {
                    paragraph.ParagraphData.Add(new SimpleText { Text = text.Value });
                }
                else if (node is XElement x && x.Name.LocalName == "a")
                {
                    paragraph.ParagraphData.Add(new InternalLinkItem { HRef = (string)x.Attribute(XLink + "href"), LinkText = new SimpleText { Text = x.Value } });
                }
                else if (node is XElement image && image.Name.LocalName == "image")
                {
                    paragraph.ParagraphData.Add(new InlineImageItem { HRef = (string)image.Attribute(XLink + "href") });
                }
                else if (node is XElement inline)
                {
                    paragraph.ParagraphData.Add(new SimpleText { Text = inline.Value });
                }
            }
            return paragraph;
        }
    }
}
