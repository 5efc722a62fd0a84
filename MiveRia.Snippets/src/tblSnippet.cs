/*
 * Maps a snippet record to the DS_Snippet_MSTR table for the table processor library, with one
 * column object per field. Each column is built with its stored name, and string columns also get
 * a length. Timestamps are kept as separate date and time columns.
 */
using Selbenix.Data.TableProcessor;

namespace MiveRia.Snippets
{
    public class tblSnippet : iTableRecord
    {

        #region Table (iTR) implementation
        public string TableName
        {
            get { return "DS_Snippet_MSTR"; }
        }

        /// <summary>
        /// SnippetID is the only column built with 1 as its third argument. Its value is used as
        /// the key in DexSnippets.
        /// </summary>
        public clsColumnString SnippetID = new clsColumnString("Snippet ID", 20, 1, true);
        public clsColumnString Author = new clsColumnString("Author", 30, 0, true);
        public clsColumnString Description = new clsColumnString("Description", 80, 0, true);

        public clsColumnDate CreatedDate = new clsColumnDate("CreatedDate", 0, true);
        public clsColumnTime CreatedTime = new clsColumnTime("CreatedTime", 0, true);

        public clsColumnDate LastChangedDate = new clsColumnDate("LastChangedDate", 0, true);
        /// <summary>
        /// The string is the stored column name. Editing it would point this field at a different
        /// column.
        /// </summary>
        public clsColumnTime LastChangedTime = new clsColumnTime("LastChagnedTime", 0, true);
        public clsColumnString ChangedUser = new clsColumnString("Changed User", 30, 0, true);

        /// <summary>
        /// Holds the snippet body and allows up to 4000 characters. It is the only column whose
        /// last argument is false.
        /// </summary>
        public clsColumnString SnippetText = new clsColumnString("Snippet Text", 4000, 0, false);
        public clsColumnBoolean SystemSnippet = new clsColumnBoolean("System Snippet", 0, true);
        #endregion
    }
}
