/*
 * Data types for the book catalogue read from XML. ThemaBooks reads one theme node's name, folder,
 * icon and id, and turns each books/book child into a Book. Extensions.ToByteArray reads a whole
 * stream into a buffer sized by the stream's Length.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Xml.Linq;
using System.Xml;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json.Linq;
using Java.Lang;
using Android.Content;
using Android.Preferences;
using System.Net.Mail;
using Java.IO;
using System.IO;
using SQLite;
using Android.Views.Animations;
using System.Xml.Schema;
using System.Net.Mime;


namespace com.jalletix.prog
{
	public class ThemaBooks
	{
		public string Name { get; set; }
		public int Id { get; set; }
		public string NameFolder { get; set; }
		public string Icon { get; set; }
		public Book[] books;
        /// <summary>
        /// Each value comes from the first matching child. A missing element makes the indexer
        /// return null and InnerText throw, so every listed child must be present.
        /// </summary>
        public ThemaBooks(XmlNode them)
		{
			Name = them.SelectNodes("name")[0].InnerText;
			NameFolder = them.SelectNodes("namefolder")[0].InnerText;
			Icon = them.SelectNodes("icon")[0].InnerText;
			// Convert.ToInt16 throws FormatException on non-numeric text and OverflowException
			// above 32767.
			Id = Convert.ToInt16(them.SelectNodes("id")[0].InnerText);
			var booksIEnumerable = from XmlNode bookstable in them.SelectNodes("books/book")
								   select new Book
								   {
									   NumberId = Convert.ToInt16(bookstable.SelectNodes("numberId")[0].InnerText),
									   NameBook = bookstable.SelectNodes("nameBook")[0].InnerText,
									   NameFile = bookstable.SelectNodes("nameFile")[0].InnerText,
									   Lang = bookstable.SelectNodes("lang")[0].InnerText,
									   Description = bookstable.SelectNodes("description")[0].InnerText,
									   ImageFile = bookstable.SelectNodes("image")[0].InnerText
								   };
			// ToArray runs the query once, so all books are parsed during construction.
			books = booksIEnumerable.ToArray();
		}
	}

	public class MenuNavigation
	{
		public string Name { get; set; }
		public int Id { get; set; }
		public string NameFolder { get; set; }
		public string Icon { get; set; }
	}
	public class Book
	{
		public int NumberId { get; set; }
		public string NameBook { get; set; }
		public string NameFile { get; set; }
		public string Lang { get; set; }
		public string Description { get; set; }
		public string ImageFile { get; set; } // обложка
		public string GetTitle()
		{
			return this.NameBook;
		}

		public void SetTitle(string title)
		{
			this.NameBook = title;
		}

		public string GetDescription()
		{
			return this.Description;
		}

		public void SetDescription(string description)
		{
			this.Description = description;
		}

	}
	public static class Extensions
	{
		/// <summary>
		/// The stream must be seekable for Length. Read may return fewer bytes than requested, so
		/// the loop repeats until the buffer is full or Read returns 0. In the second case the rest
		/// of the buffer stays zero-filled.
		/// </summary>
		public static byte[] ToByteArray(Stream stream)
		{
			byte[] buffer = new byte[stream.Length];
			int offset = 0;
			int bytesRead;
			while (offset < buffer.Length && (bytesRead = stream.Read(buffer, offset, buffer.Length - offset)) > 0)
			{
				offset += bytesRead;
			}

			return buffer;
		}
	}
}
