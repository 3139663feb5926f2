/*
 * Loads a compiled XML resource from the app package by name and parses it with XmlDocument.
 * ReaderBooksXml picks the OrderId-th 'theme' under the first 'data' element and builds a
 * ThemaBooks from it. ReaderXml takes the OrderId-th 'data' element, sets each item's 'name' text
 * to a fixed string and writes the whole document to console output. Res, PackageName and FileXml
 * must be set before either call.
 */
using System;
using System.IO;
using System.Xml;
using Android.Content.Res;
using static System.Net.Mime.MediaTypeNames;
using static Android.Webkit.WebSettings;
using Android.OS;
using Android.Webkit;
using Android.Content.PM;
using CharSequence = Java.Lang.ICharSequence;
using AndroidX.RecyclerView.Widget;
using Java.Lang;
using Android.Views;
using Android.Graphics;
using Android.Content;
using Android.Preferences;
using AndroidX.AppCompat.Widget;
using Xamarin.Forms;
using Android.Widget;
using Android.App;

namespace com.jalletix.prog
{
    public class ReadXml
    {
        public string FileXml { get; set; }
        public int OrderId { get; set; }
        public Android.Content.Res.Resources Res { get; set; }
        public string PackageName { get; set; }
        public ThemaBooks ReaderBooksXml()
        {
            try
            {
                // GetIdentifier returns 0 when the package has no xml resource with that name.
                int myResource = Res.GetIdentifier(FileXml, "xml", PackageName);
                using XmlReader reader = Res.GetXml(myResource);
                var xmlDoc = new XmlDocument();
                xmlDoc.Load(reader);
                // The index is zero-based. Only XmlException and IOException are turned into a
                // null result; other exceptions propagate to the caller.
                var theme = xmlDoc.SelectSingleNode("//data").SelectNodes("theme")[OrderId];
                return new ThemaBooks(theme);
            }
            catch (XmlException e)
            {
                e.Message.ToString();
                return null;
            }
            catch (IOException e)
            {
                e.Message.ToString();
                return null;
            }
        }
        public void ReaderXml()
        {
            try
            {
                int myResource = Res.GetIdentifier(FileXml, "xml", PackageName);
                using XmlReader reader = Res.GetXml(myResource);
                var xmlDoc = new XmlDocument();
                xmlDoc.Load(reader);
                // Here OrderId selects among the 'data' elements themselves, not among the themes.
                var nodes = xmlDoc.SelectNodes("//data")[OrderId].SelectNodes("item");
                foreach (XmlElement xnode in nodes)
                {
                    XmlNode name = xnode.SelectSingleNode("name");
                    name.InnerText = "Android 2";
                }
                // The changed document only goes to standard output and is not written back to the
                // resource.
                XmlWriter writer = XmlWriter.Create(System.Console.Out);
                xmlDoc.WriteTo(writer);
                writer.Flush();
                
            }
            catch (XmlException e)
            {
                e.Message.ToString();
            }
            catch (IOException e)
            {
                e.Message.ToString();
            }
        }
    }
}
