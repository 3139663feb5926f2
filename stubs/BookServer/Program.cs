// Stands in for the app's book server: `BookServer FOLDER [URL]` serves FOLDER at URL, by default the string UrlAddress.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;

namespace BookServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.WriteLine("usage: BookServer FOLDER [URL]");
                return;
            }
            string url = args.Length > 1 ? args[1] : XDocument.Load(Path.Combine(AppContext.BaseDirectory, "strings.xml")).Root
                .Elements("string").First(e => (string)e.Attribute("name") == "UrlAddress").Value;
            Server.Start(args[0], url);
            Console.WriteLine($"Serving {Path.GetFullPath(args[0])} at {url}");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
