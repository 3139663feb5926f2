/*
 * Plain data shapes with public get/set properties and no logic. JsonRead groups a status code, a
 * message and a list of BookServer items. TreeViewBookServer rows point to their parent through
 * ParentID, and ObjectWorkNode links them into a tree.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using System.Net.Http;
using Android.Net;
using Android.Widget;
using Android.Graphics;
using Android.Content;
using System.Xml.Serialization;
using Android.Runtime;

namespace com.jalletix.prog
{
    public class JsonRead
    {
        public int Success { get; set; }
        public string Message { get; set; }
        public List<BookServer> Book { get; set; }
    }
    public class BookServer
    {
        public string BookName { get; set; }
        public DateTime DateUpdate { get; set; }
        /// <summary>
        /// If read through Newtonsoft.Json, a byte array maps to and from a base64 string.
        /// </summary>
        public byte[] Content { get; set; }
        public int TypeId { get; set; }
        public int Id { get; set; }
        public string NameType { get; set; }
        public int Chapter { get; set; }
        public int NowText { get; set; }
    }
    public class TreeViewBookServer
    {
        public int ParentID { get; set; }
        public int ID { get; set; }
        public string NameContent { get; set; }
        /// <summary>
        /// IsFile and DeleteBook are ints, not bools, and ObjectWorkNode copies them unchanged.
        /// </summary>
        public int IsFile { get; set; }
        public int TypeFile { get; set; }
        public string TypeFileName { get; set; }
        public string Description { get; set; }
        public int DeleteBook { get; set; }
    }
    public class DateSpinner
    {
        public DateTime DateUpdate { get; set; }
    }
    public class LinkArray
    {
        public string KeyString { get; set; }
        public string LinkText { get; set; }
    }
}
