/*
 * Flat record for one file-system entry: its path, its parent's path, whether it is a file, its
 * name and its length. NodeBuildObject links these into a tree by matching Parent to Path.
 */
using Android.Views;
using Android.Widget;

namespace com.jalletix.prog
{
    public class TextViewTreeFiles
    {
        public TextViewTreeFiles(string path, string parent, bool isFile, string name, long lenght)
        {
            Path = path;
            Name = name;
            Parent = parent;
            IsFile = isFile;
            // The length is stored as given, with no check.
            Lenght = lenght;
        }
        public string Name { get; set; }
        public string Path { get; set; }
        public string Parent { get; set; }
        public bool IsFile { get; set; }
        public long Lenght { get; set; }
    }
}
