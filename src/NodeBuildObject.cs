/*
 * Builds an enumerable tree of file-system entries from a flat list of TextViewTreeFiles, where an
 * entry belongs to the node whose Path equals its Parent. The three-argument constructor collects
 * the direct children of the given entry, ordering directories before files and then by name. It
 * recurses for each child that has its own children and makes a leaf with the two-argument
 * constructor for the rest. Enumerating a node yields only its direct children.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Android.Views;
using Android.Widget;
using Environment = System.Environment;

namespace com.jalletix.prog
{
    public class NodeBuildObject : IEnumerable
    {
        private List<NodeBuildObject> arrayNode = new List<NodeBuildObject>();

        public NodeBuildObject(TextViewTreeFiles textView, int curpos)
        {
            TextViewNode = textView;
            Path = textView.Path;
            Name = textView.Name;
            Parent = textView.Parent;
            IsFile = textView.IsFile;
            Curpos = curpos;
            Lenght = textView.Lenght;

        }
        public NodeBuildObject(TextViewTreeFiles textView, int curpos, List<TextViewTreeFiles> lList)
        {
            TextViewNode = textView;
            Path = textView.Path;
            Name = textView.Name;
            Parent = textView.Parent;
            IsFile = textView.IsFile;
            Curpos = curpos;
            Lenght = textView.Lenght;

            // OrderBy on a bool puts false first, so directories precede files. Each level rescans
            // the whole list, so the cost grows with node count times list size.
            List<TextViewTreeFiles> result = lList.Cast<TextViewTreeFiles>().Where((obj) => obj.Parent == textView.Path)
                    .OrderBy((obj) => obj.IsFile).ThenBy((obj) => obj.Name).ToList();
            // Position among sorted siblings, stored as Curpos; children [dir "a", file "b"] get 0
            // and 1.
            int l = 0;
            for (int i = 0; i < result.Count; i++)
            {
                // This lookup only decides whether to recurse; the recursive call repeats it for
                // its own children.
                List<TextViewTreeFiles> child = lList.Cast<TextViewTreeFiles>().Where((obj) => obj.Parent == result[i].Path)
                    .OrderBy((obj) => obj.IsFile).ThenBy((obj) => obj.Name).ToList();
                if (child.Count != 0)
                {
                    arrayNode.Add(new NodeBuildObject(result[i], l, lList));
                    l = l + 1;
                }
                else if (result[i].Parent == textView.Path)
                {
                    // Entries with no children become leaves, whether files or empty directories.
                    arrayNode.Add(new NodeBuildObject(result[i], l));
                    l = l + 1;
                }
            }
        }

        public IEnumerator GetEnumerator()
        {
            return arrayNode.GetEnumerator();
        }

        public List<NodeBuildObject> ArrayNode
        {
            get { return arrayNode; }
            set { arrayNode = value; }
        }
        public TextViewTreeFiles TextViewNode { get; set; }
        public string Name { get; set; }
        public string Path { get; set; }
        public string Parent { get; set; }
        public bool IsFile { get; set; }
        public int Curpos { get; set; }
        public long Lenght { get; set; }

    }
}
