/*
 * Loads text snippets from a local SQL CE database file into an ordered list of IDs and a map from
 * ID to text, and raises an event after each reload. Init must run first: it creates the data
 * folder, connects, makes sure the table exists, builds the table processor and then calls
 * RefreshSnippets. The initialized flag is set only when all of these steps succeed, so calls
 * after a successful Init return at once. RefreshSnippets and Dispose both use the connection and
 * processor that Init creates.
 */
using System;
using System.Collections.Generic;

using System.Windows.Forms;
using System.IO;
using Selbenix.Data;
using Selbenix.Data.SQLCE;
using Selbenix.Data.TableProcessor;

namespace MiveRia.Snippets
{
    #region DexSnippets Object
    public class DexSnippets
    {
        #region Snippet Updated Event Delegate

        public delegate void SnippetListUpdatedEvent();
        public event SnippetListUpdatedEvent SnippetListUpdated;

        /// <summary>
        /// Holds snippet IDs in the order the query returned them, while SnippetDict gives each
        /// ID's text.
        /// </summary>
        public List<string> SnippetsList = new List<string>();
        public Dictionary<string, string> SnippetDict = new Dictionary<string, string>();

        #endregion

        public SQLData cCEData;
        internal clsTableProcessor<tblSnippet> tpSnippet;
        /// <summary>
        /// Set only at the end of a fully successful Init, so a failed Init can be called again.
        /// </summary>
        bool bInitialized = false;

        public void RefreshSnippets()
        {
            try
            {
                // Fresh instances replace the old ones instead of clearing them, so a caller still
                // holding the previous list or dictionary keeps the old contents.
                SnippetsList = new List<string>();
                SnippetDict = new Dictionary<string, string>();
                //# Get snippets
                tblSnippet[] Snippets = tpSnippet.FindByPopulatedCols(new tblSnippet());
                if (Snippets != null)
                {
                    foreach (tblSnippet Snippet in Snippets)
                    {
                        SnippetsList.Add(Snippet.SnippetID.Value);
                        // Dictionary.Add throws on a repeated ID; the catch below then leaves both
                        // collections partly filled and the event is not raised.
                        SnippetDict.Add(Snippet.SnippetID.Value, Snippet.SnippetText.Value);
                    }
                }
                //# Trigger Snippet List Update event
                if (SnippetListUpdated != null) { SnippetListUpdated(); }
            }
            catch
            {
                ;//# Dont want to display error - wont be a big deal
            }
        }

        public void Init()
        {
            if (bInitialized) { return; }
            try
            {
                cCEData = new SQLData();
                // The database folder is created under the user's application data path, named
                // after the product.
                string DBfolder = Application.UserAppDataPath + "\\" + Application.ProductName;
                if (!Directory.Exists(DBfolder)) { Directory.CreateDirectory(DBfolder); }
                //# Connect to database
                cCEData.DatabaseFileName = DBfolder + "\\DexSnippets.sdf";
                clsResult cResult = cCEData.GetConnected();
                // Any result other than success becomes an exception that the outer catch reports
                // as a generic failure message.
                if (cResult.Result != enResult.rSuccess)
                {
                    throw new ApplicationException("Unable to connect to MiveRia Snippets database: " + cResult.Result.ToString() + ": " + cResult.ErrorMessage);
                }
                else
                {
                    //# Connect table processor
                    try
                    {
                        // If this throws, the error is shown and initialization is not marked
                        // done, so a later Init tries again.
                        clsTableProcessor<tblSnippet>.EnsureTableExists(cCEData);
                        tpSnippet = new clsTableProcessor<tblSnippet>(cCEData);
                    }
                    catch (Exception E)
                    {
                        MessageBox.Show("Error: " + E.ToString(), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        cCEData.Dispose();
                        return;
                    }
                }
                // Runs only after the table processor exists, because RefreshSnippets queries
                // through it.
                RefreshSnippets();
                bInitialized = true;
            }
            catch (Exception)
            {
                MessageBox.Show("Snippets Init failed");
            }
        }
        public void Dispose()
        {
            cCEData.Dispose();
        }
    }
    #endregion

}
