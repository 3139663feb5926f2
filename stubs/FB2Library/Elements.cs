// Stands in for FB2Library (NuGet): the parsed elements of a FictionBook 2 document.
using System.Collections.Generic;
using System.Linq;

namespace FB2Library.Elements
{
    public interface IFb2TextItem
    {
    }

    public interface StyleType
    {
    }

    public class SimpleText : StyleType
    {
        public string Text { get; set; }

        public override string ToString()
        {
            return Text;
        }
    }

    public class InternalLinkItem : StyleType
    {
        public string HRef { get; set; }
        public SimpleText LinkText { get; set; }

        public override string ToString()
        {
            return LinkText.Text;
        }
    }

    public class InlineImageItem : StyleType
    {
        public string HRef { get; set; }

        public override string ToString()
        {
            return "";
        }
    }

    public class ParagraphItem : IFb2TextItem
    {
        public List<StyleType> ParagraphData { get; } = new List<StyleType>();

        public override string ToString()
        {
            return string.Concat(ParagraphData);
        }

        internal static string Join(List<IFb2TextItem> items)
        {
            return string.Join(" ", items.OfType<ParagraphItem>().Select(p => p.ToString().Trim()));
        }
    }

    public class SubTitleItem : ParagraphItem
    {
    }

    public class EmptyLineItem : IFb2TextItem
    {
    }

    public class ImageItem : IFb2TextItem
    {
        public string HRef { get; set; }
    }

    public class TitleItem : IFb2TextItem
    {
        public List<IFb2TextItem> TitleData { get; set; } = new List<IFb2TextItem>();

        public override string ToString()
        {
            return ParagraphItem.Join(TitleData);
        }
    }

    public class AnnotationItem : IFb2TextItem
    {
        public List<IFb2TextItem> Content { get; set; } = new List<IFb2TextItem>();

        public override string ToString()
        {
            return ParagraphItem.Join(Content);
        }
    }

    public class EpigraphItem : IFb2TextItem
    {
        public List<IFb2TextItem> EpigraphData { get; set; } = new List<IFb2TextItem>();
    }

    public class CiteItem : IFb2TextItem
    {
        public List<IFb2TextItem> CiteData { get; set; } = new List<IFb2TextItem>();
    }

    public class SectionItem : IFb2TextItem
    {
        public string ID { get; set; }
        public TitleItem Title { get; set; }
        public List<EpigraphItem> Epigraphs { get; set; } = new List<EpigraphItem>();
        public List<IFb2TextItem> Content { get; set; } = new List<IFb2TextItem>();
    }

    public class BodyItem
    {
        public TitleItem Title { get; set; }
        public List<EpigraphItem> Epigraphs { get; set; } = new List<EpigraphItem>();
        public List<SectionItem> Sections { get; set; } = new List<SectionItem>();
    }

    public class BinaryItem
    {
        public string Id { get; set; }
        public byte[] BinaryData { get; set; }
    }
}

namespace FB2Library.Elements.Poem
{
    public class PoemItem : IFb2TextItem
    {
        public List<IFb2TextItem> Content { get; set; } = new List<IFb2TextItem>();
    }

    public class StanzaItem : IFb2TextItem
    {
        public List<IFb2TextItem> Lines { get; set; } = new List<IFb2TextItem>();
    }

    public class VPoemParagraph : ParagraphItem
    {
    }
}
