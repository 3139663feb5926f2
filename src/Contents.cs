/*
 * SQLite table mappings for a book's table-of-contents entries and for stored HTML fragments. Each
 * row is keyed by an auto-increment Id, while the string key columns have no index or uniqueness,
 * so duplicate keys are allowed.
 */
using System;

using SQLite;

namespace com.jalletix.prog
{
    [Table("Contents")]
    public class Contents
    {
        [Column("KeyBook")]
        public string KeyBook { get; set; }
        [Column("Key")]
        public string Key { get; set; }
        [Column("Name")]
        public string Name { get; set; }
        [Column("Type")]
        public string Type { get; set; }
        /// <summary>
        /// sqlite-net assigns Id on insert, so a new object can leave it at 0.
        /// </summary>
        [PrimaryKey, AutoIncrement, Column("Id")]
        public int Id { get; set; }
    }
    [Table("ContentHtml")]
    public class ContentHtml
    {
        [Column("HtmlString")]
        public string HtmlString { get; set; }
        [Column("KeyHtml")]
        public string KeyHtml { get; set; }
        [Column("CountCharAll")]
        public int CountCharAll{ get; set; }
        [Column("CountChar")]
        public int CountChar { get; set; }
        [Column("ContentName")]
        public string ContentName { get; set; }
        [PrimaryKey, AutoIncrement, Column("Id")]
        public int Id { get; set; }
    }
}
