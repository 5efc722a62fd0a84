/*
 * Checks the snippet store end to end. Init creates the store's database file; the test then
 * empties DS_Snippet_MSTR and saves one row. RefreshSnippets must reload the ID list and the
 * ID-to-text map and raise SnippetListUpdated exactly once.
 */
using MiveRia.Snippets;
using Selbenix.Data.TableProcessor;
using Xunit;

namespace MiveRia.Tests
{
    public class SnippetsTests
    {
        [Fact]
        public void InitOpensTheStoreAndRefreshFillsTheLists()
        {
            DexSnippets snippets = new DexSnippets();
            snippets.Init();
            try
            {
                Assert.True(System.IO.File.Exists(snippets.cCEData.DatabaseFileName));
                snippets.cCEData.Execute("DELETE FROM [DS_Snippet_MSTR]");
                clsTableProcessor<tblSnippet> tp = new clsTableProcessor<tblSnippet>(snippets.cCEData);
                tblSnippet s = new tblSnippet();
                s.SnippetID.Value = "getrec";
                s.SnippetText.Value = "get table %t%;";
                tp.Save(s);

                int updates = 0;
                // Counting starts only after this subscription, so any update raised during Init
                // is not included.
                snippets.SnippetListUpdated += () => updates++;
                snippets.RefreshSnippets();

                Assert.Equal(new[] { "getrec" }, snippets.SnippetsList);
                Assert.Equal("get table %t%;", snippets.SnippetDict["getrec"]);
                Assert.Equal(1, updates);
                // Emptied again so the store is left without the test row; Dispose runs in finally
                // even when an assertion fails.
                snippets.cCEData.Execute("DELETE FROM [DS_Snippet_MSTR]");
            }
            finally
            {
                snippets.Dispose();
            }
        }
    }
}
