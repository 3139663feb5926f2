/*
 * Turns flat TreeViewBookServer rows into a tree of nodes, where a row belongs to the node whose
 * ID equals its ParentID. The ten-argument constructor collects the rows whose ParentID equals the
 * given id. It recurses for each one that has children and makes a leaf with the nine-argument
 * constructor for the rest. Every node keeps a reference to the whole flat list. Enumeration
 * yields direct children in list order.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace com.jalletix.prog
{
    public class ObjectWorkNode : IEnumerable
    {
        /// <summary>
        /// Leaves ArrayNode and ListObject null, so enumerating such a node throws.
        /// </summary>
        public ObjectWorkNode()
        {
        }
        public ObjectWorkNode(int id, int parentid, string nameContent, int isFile, int typeFile, string typeFileName, string description, List<TreeViewBookServer> lList, int deleteBook)
        {
            ParentID = parentid;
            ID = id;
            NameContent = nameContent;
            IsFile = isFile;
            ListObject = lList;
            TypeFile = typeFile;
            TypeFileName = typeFileName;
            Description = description;
            DeleteBook = deleteBook;
            ArrayNode = new List<ObjectWorkNode>();
        }
        /// <summary>
        /// The trailing int only selects this recursive overload.
        /// </summary>
        public ObjectWorkNode(int id, int parentid, string nameContent, int isFile, int typeFile, string typeFileName, string description, List<TreeViewBookServer> lList, int deleteBook, int y)
        {
            ParentID = parentid;
            ID = id;
            NameContent = nameContent;
            IsFile = isFile;
            TypeFile = typeFile;
            TypeFileName = typeFileName;
            Description = description;
            DeleteBook = deleteBook;
            ArrayNode = new List<ObjectWorkNode>();
            ListObject = lList;

            // Children keep their order in lList, with no sorting. For example, rows (1, parent
            // 0), (2, parent 1) and (3, parent 1) built from id 0 give node 1 with children 2 and
            // 3.
            var result = lList.FindAll((obj) => obj.ParentID == id);
            for (int i = 0; i < result.Count; i++)
            {
                // A row that has its own children recurses; otherwise it becomes a leaf with an
                // empty ArrayNode.
                var child = lList.FindAll((obj) => obj.ParentID == result[i].ID);
                if (child.Count != 0)
                {
                    ArrayNode.Add(new ObjectWorkNode(result[i].ID, result[i].ParentID, result[i].NameContent, result[i].IsFile, result[i].TypeFile, result[i].TypeFileName, result[i].Description, lList, result[i].DeleteBook, 1));
                }
                else if (result[i].ParentID == ID)
                {
                    ArrayNode.Add(new ObjectWorkNode(result[i].ID, result[i].ParentID, result[i].NameContent, result[i].IsFile, result[i].TypeFile, result[i].TypeFileName, result[i].Description, lList, result[i].DeleteBook));
                }
            }
        }
        public IEnumerator GetEnumerator()
        {
            return ArrayNode.GetEnumerator();
        }
        /// <summary>
        /// Both constructors with arguments set this to a new List, so it starts empty rather than
        /// null.
        /// </summary>
        public IList<ObjectWorkNode> ArrayNode { get; set; }
        public IList<TreeViewBookServer> ListObject { get; set; }
        public int ParentID { get; set; }
        public int ID { get; set; }
        public String NameContent { get; set; }
        public int IsFile { get; set; }
        public int TypeFile { get; set; }
        public String TypeFileName { get; set; }
        public String Description { get; set; }
        public int DeleteBook { get; set; }
    }
}
