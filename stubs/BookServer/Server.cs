// Stands in for the app's book server (behind the string UrlAddress): serves the .fb2/.epub books of a folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace BookServer
{
    public static class Server
    {
        private static readonly string[] Books = { ".fb2", ".epub" };

        public static HttpListener Start(string folder, string url)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(url);
            listener.Start();
            Task.Run(() => Serve(listener, Path.GetFullPath(folder)));
            return listener;
        }

        private static void Serve(HttpListener listener, string folder)
        {
            while (true)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                byte[] body;
                try
                {
                    Dictionary<string, string> query = JsonSerializer.Deserialize<Dictionary<string, string>>(new StreamReader(ctx.Request.InputStream).ReadToEnd());
                    object answer = query["Query"] switch
                    {
                        "Tree" => Tree(folder).Select(e => e.Node).ToList(),
                        "Book" => Book(folder, query["ID"]),
                        _ => throw new ArgumentException("Unknown query " + query["Query"])
                    };
                    body = JsonSerializer.SerializeToUtf8Bytes(answer);
                    ctx.Response.ContentType = "application/json; charset=utf-8";
                }
                catch (Exception e)
                {
                    ctx.Response.StatusCode = 400;
                    body = Encoding.UTF8.GetBytes(e.Message);
                }
                ctx.Response.OutputStream.Write(body);
                ctx.Response.Close();
            }
        }

        // The folder and, depth first, its subfolders and books, folders first, then by name; IDs in that order from 1.
        private static List<(TreeViewBookServer Node, FileSystemInfo Info)> Tree(string folder)
        {
            List<(TreeViewBookServer, FileSystemInfo)> list = new List<(TreeViewBookServer, FileSystemInfo)>();
            Add(list, new DirectoryInfo(folder), -1);
            return list;
        }

        private static void Add(List<(TreeViewBookServer, FileSystemInfo)> list, FileSystemInfo info, int parent)
        {
            string type = info is FileInfo ? info.Extension.ToLowerInvariant() : null;
            TreeViewBookServer node = new TreeViewBookServer
            {
                ParentID = parent,
                ID = list.Count + 1,
                NameContent = info.Name,
                IsFile = type == null ? 0 : 1,
                TypeFile = Array.IndexOf(Books, type) + 1,
                TypeFileName = type,
                Description = type == null ? null : info.LastWriteTime.ToString("yyyy-MM-dd")
            };
            list.Add((node, info));
            if (info is DirectoryInfo dir)
            {
                foreach (FileSystemInfo child in dir.GetFileSystemInfos()
                    .Where(i => i is DirectoryInfo || Books.Contains(i.Extension.ToLowerInvariant()))
                    .OrderBy(i => i is FileInfo).ThenBy(i => i.Name, StringComparer.Ordinal))
                {
                    Add(list, child, node.ID);
                }
            }
        }

        // The answer of a JsonRead: one BookServer whose Content is a zip of the file.
        private static object Book(string folder, string id)
        {
            (TreeViewBookServer node, FileSystemInfo info) = Tree(folder).Find(e => e.Node.IsFile == 1 && e.Node.ID.ToString() == id);
            if (node == null)
            {
                return new { Success = 0, Message = "No book with ID " + id };
            }
            MemoryStream zip = new MemoryStream();
            using (ZipArchive archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
            {
                archive.CreateEntryFromFile(info.FullName, info.Name);
            }
            var book = new
            {
                BookName = Path.GetFileNameWithoutExtension(info.Name),
                DateUpdate = info.LastWriteTime,
                Content = zip.ToArray(),
                Id = node.ID,
                NameType = node.TypeFileName
            };
            return new { Success = 1, Book = new[] { book } };
        }
    }

    internal class TreeViewBookServer
    {
        public int ParentID { get; set; }
        public int ID { get; set; }
        public string NameContent { get; set; }
        public int IsFile { get; set; }
        public int TypeFile { get; set; }
        public string TypeFileName { get; set; }
        public string Description { get; set; }
    }
}
