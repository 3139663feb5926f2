// Stands in for the EpubSharp library (EpubReader, EpubBook, EpubChapter, EpubTextFile, EpubByteFile), handing on to VersOne.Epub.
using System.Collections.Generic;
using System.Linq;
using VersOne.Epub;

namespace EpubSharp
{
    public static class EpubReader
    {
        public static EpubBook Read(string path)
        {
            VersOne.Epub.EpubBook book = VersOne.Epub.EpubReader.ReadBook(path);
            return new EpubBook
            {
                Title = book.Title,
                TableOfContents = Chapters(book.Navigation),
                Resources = new EpubResources
                {
                    Html = book.Content.Html.Local.Select(f => new EpubTextFile { FileName = f.Key, TextContent = f.Content }).ToList(),
                    Images = book.Content.Images.Local.Select(f => new EpubByteFile { FileName = f.Key, Content = f.Content }).ToList()
                }
            };
        }

        private static List<EpubChapter> Chapters(List<EpubNavigationItem> items)
        {
            return (items ?? new List<EpubNavigationItem>()).Select(i => new EpubChapter
            {
                Title = i.Title,
                FileName = i.HtmlContentFile?.Key,
                SubChapters = Chapters(i.NestedItems)
            }).ToList();
        }
    }

    public class EpubBook
    {
        public string Title { get; set; }
        public List<EpubChapter> TableOfContents { get; set; }
        public EpubResources Resources { get; set; }
    }

    public class EpubResources
    {
        public List<EpubTextFile> Html { get; set; }
        public List<EpubByteFile> Images { get; set; }
    }

    public class EpubChapter
    {
        public string Title { get; set; }
        public string FileName { get; set; }
        public List<EpubChapter> SubChapters { get; set; }
    }

    public class EpubTextFile
    {
        public string FileName { get; set; }
        public string TextContent { get; set; }
    }

    public class EpubByteFile
    {
        public string FileName { get; set; }
        public byte[] Content { get; set; }
    }
}
