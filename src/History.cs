/*
 * SQLite table of opened books, with one row per KeyBook enforced by a unique index and a separate
 * non-unique index on DateOpen. The row also holds the cover bytes and the whole FB2 document as
 * text. ToString gives a short form with only the open date and name.
 */
using System;

using SQLite;

namespace com.jalletix.prog
{
    [Table("History")]
    public class History
    {
        [Column("Id")]
        [AutoIncrement, PrimaryKey]
        public int Id { get; set; }
        /// <summary>
        /// Inserting a second row with an existing KeyBook is rejected by SQLite, so a reopened
        /// book must update its row.
        /// </summary>
        [Indexed(Name = "KeyBook", Order = 1, Unique = true)]
        [Column("KeyBook")]
        public string KeyBook { get; set; }
        [Column("DirName")]
        public string DirName { get; set; }
        [Column("NameBook")]
        public string NameBook { get; set; }
        [Column("Author")]
        public string Author { get; set; }
        [Column("ImageBook")]
        public Byte[] ImageBook { get; set; }
        [Column("XDocumentFb2")]
        public String XDocumentFb2 { get; set; }
        [Indexed(Name = "DateOpen", Order = 1, Unique = false)]
        [Column("DateOpen")]
        public DateTime DateOpen { get; set; }
        [Column("TypeName")]
        public string TypeName { get; set; }
        [Column("BookId")]
        public int BookId { get; set; }
        [Column("Description")]
        public string Description { get; set; }

        /// <summary>
        /// Gives, for a book named "Title", "[History: DateOpen=&lt;date&gt;, NameBook=Title]".
        /// </summary>
        public override string ToString()
        {
            return string.Format("[History: DateOpen={0}, NameBook={1}]", DateOpen, NameBook);
        }
    }
}
