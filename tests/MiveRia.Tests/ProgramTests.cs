/*
 * Drives the MiveRia main window end to end: each test writes the client's state and script to a
 * temp file named by DYNAMICS_STANDIN, presses Refresh, fires the hotkey, picks a name and then
 * polls that file for the edited script and caret. xUnit builds a new ProgramTests per test, so
 * the first instance creates the window and keeps it in a static field for the tests that follow.
 * ProgramWindow closes that window when the class is done. Control access goes through Ui.Run, and
 * private handlers are reached by reflection, so no real keystrokes are needed.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DraneBex.Core.Error;
using MiveRia.Dex;
using Selbenix.Data.SQL;
using Selbenix.Data.TableProcessor;
using Xunit;

namespace MiveRia.Tests
{
    /// <summary>
    /// The program's window driving the client stand-in (DYNAMICS_STANDIN) with the user32 stand-in
    /// (USER32_STANDIN) and the error log on the SQL Server stand-in.
    /// </summary>
    /// <summary>Closes the program's window once its tests are done.</summary>
    public class ProgramWindow : IDisposable
    {
        /// <summary>
        /// xUnit calls this once after the last test of the class. Clearing the field lets a later
        /// constructor build a fresh window instead of reusing a closed one.
        /// </summary>
        public void Dispose()
        {
            if (ProgramTests.window != null) Ui.Run(() => ProgramTests.window.Close());
            ProgramTests.window = null;
        }
    }

    /// <summary>
    /// Tests in one xUnit collection run one after another. The shared static window, the
    /// process-wide environment variables and the registry settings depend on this.
    /// </summary>
    [Collection("PribeTor")]
    public class ProgramTests : IDisposable, IClassFixture<ProgramWindow>
    {
        // Dexterity in front, with its Script Editor window found by the window walk.
        const string DexWindows = "100,0,Dexterity - Sample;101,100,Toolbox;102,100,Dexterity - Sample;103,102,Script Editor";
        /// <summary>
        /// Key=value lines that the window reads from the client file. Table values are
        /// logical|physical names, and window and formscript values are name|form; the Refresh test
        /// expects these to come back as separate lists. The opening pair of lines must stay as
        /// written because the GP test replaces that exact text.
        /// </summary>
        const string Header = "sdt=0\neditor=Script_Res\nfocused=1\nselection=0\ndictionary=:C:Dev/Sample/Sample.dic\n" +
            "report=Customer List\nconstant=MAX_LINES\nprocedure=Post_Batch\nfunction=Get_Customer_Name\nfield=Customer Number\nfield=Customer Name\n" +
            "table=RM_Customer_MSTR|RM00101\ntable=RM_Class_MSTR|RM00201\nform=Customer_Maintenance\nwindow=Customer_Maintenance|Customer_Maintenance\n" +
            "window=Customer_Lookup|Customer_Maintenance\nformscript=Save_Customer|Customer_Maintenance\n";

        /// <summary>
        /// Static so that the fixture can close it and one window outlives the per-test instances.
        /// Null means the next constructor creates it.
        /// </summary>
        internal static MiveRia window;
        readonly string sClientFile = Path.GetTempFileName();

        public ProgramTests()
        {
            // Set on every construction because one test replaces the window list, and the next
            // test must start from the Dexterity layout again.
            Environment.SetEnvironmentVariable("USER32_STANDIN", DexWindows);
            Environment.SetEnvironmentVariable("DYNAMICS_STANDIN", sClientFile);
            if (window == null)
            {
                // Written before the window is built. clsData("MiveRia") in the log tests reads
                // the same key, which points at the database "program" on the test SQL server.
                clsRegistry reg = new clsRegistry("MiveRia");
                reg.SetRegString("ServerName", SqlServer.ServerName);
                reg.SetRegString("DBName", "program");
                reg.SetRegString("DBUser", SqlServer.User);
                reg.SetRegString("DBPassword", SqlServer.Password);
                Ui.Run(() => { window = new MiveRia(new string[0]); window.Show(); });
            }
            // A pop-up left open by an earlier test would make PopupNames return stale names, so
            // each test starts with it hidden.
            Ui.Run(() => window.cPopup.Hide());
        }

        public void Dispose()
        {
            File.Delete(sClientFile);
        }

        void Client(string product, string script, string extra = "")
        {
            // The caret is one past the script's last character; for example, "get tab" (7
            // characters) gives caret=8. Any extra lines sit between the product line and the
            // header, and the script runs from the marker to the end of the file.
            File.WriteAllText(sClientFile, "product=" + product + "\n" + extra + Header + "caret=" + (script.Length + 1) + "\n[script]\n" + script);
        }

        string ClientValue(string name)
        {
            return File.ReadAllLines(sClientFile).First(l => l.StartsWith(name + "=")).Substring(name.Length + 1);
        }

        string ClientScript()
        {
            string text = File.ReadAllText(sClientFile);
            // 9 is the length of "[script]" plus its newline, so only the text after the marker is
            // returned.
            return text.Substring(text.IndexOf("[script]\n") + 9);
        }

        static void WaitFor(Func<bool> done)
        {
            // Polls up to 100 times at 100 ms, about ten seconds in all, and the final Assert
            // turns a timeout into a test failure.
            for (int i = 0; i < 100 && !done(); i++) Thread.Sleep(100);
            Assert.True(done());
        }

        static T OnUi<T>(Func<T> read)
        {
            T value = default(T);
            Ui.Run(() => value = read());
            return value;
        }

        static string[] PopupNames()
        {
            // Returns an empty array while the pop-up is hidden, so waiting for a non-empty result
            // means waiting for the pop-up to open.
            return OnUi(() => window.cPopup.Visible ? window.lisNames.Items.Cast<string>().ToArray() : new string[0]);
        }

        static void PressHotKey()
        {
            Ui.Run(() =>
            {
                // Reads the private hotkey object's ID and sends WM_HOTKEY, with that ID as
                // wParam, straight into the private WndProc. This avoids registering or pressing a
                // real global hotkey.
                object hotKey = typeof(MiveRia).GetField("cHotKey", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(window);
                short id = (short)hotKey.GetType().GetField("HotKeyID").GetValue(hotKey);
                Message m = Message.Create(window.Handle, NativeMethods.WM_HOTKEY, (IntPtr)id, IntPtr.Zero);
                typeof(MiveRia).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(window, new object[] { m });
            });
        }

        static void Choose(string name, Keys key)
        {
            Ui.Run(() =>
            {
                // The key handler acts on the selected name, so the selection must be set first.
                // Enter inserts the name; Space inserts it with a trailing space and goes on
                // completing.
                window.lisNames.SelectedItem = name;
                typeof(MiveRia).GetMethod("lisNames_KeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(window, new object[] { window.lisNames, new KeyEventArgs(key) });
            });
        }

        static void Refresh()
        {
            Ui.Run(() => ((Button)window.Controls["cmdRefresh"]).PerformClick());
            // The wait ends only when the button is enabled again and the status reports names
            // loaded, which marks the refresh as finished.
            WaitFor(() => OnUi(() => window.Controls["cmdRefresh"].Enabled && window.Controls["lblStatus"].Text.Contains("names loaded")));
        }

        [Fact]
        public void RefreshInDexterityLoadsTheDictionaryAndTheScriptLocals()
        {
            // Six distinct declarations (local, in, out, inout and a function return value) are
            // expected as locals. The repeated iCount and the indented declaration are not
            // expected.
            string script = "local integer iCount;\nlocal string 'Customer Name';\nin string sNumber;\nout boolean bOK;\ninout long lTotal;\n" +
                "function returns integer iResult;\nlocal integer iCount;\n  local integer iIndented;\n{" + new string('-', 200) + "}\nget table Cus";
            Client("Dexterity", script);
            Refresh();
            ParamHandler h = window.cInterop.cParamHandler;
            Assert.Equal(new[] { "RM_Customer_MSTR", "RM_Class_MSTR" }, h.TableNameList);
            Assert.Equal(new[] { "RM00101", "RM00201" }, h.TablePhysicalNameList);
            Assert.Equal(new[] { "Customer_Maintenance" }, h.FormNameList);
            Assert.Equal(new[] { "Customer_Maintenance of form Customer_Maintenance", "Customer_Lookup of form Customer_Maintenance" }, h.WindowNameList);
            // "returns" is expected here and also in the GP test, whose script has no function
            // header, so it does not come from the script.
            Assert.Equal(new[] { "Get_Customer_Name", "Save_Customer of form Customer_Maintenance", "returns" }, h.FunctionNameList);
            Assert.Equal(new[] { "Post_Batch" }, h.ProcNameList);
            Assert.Equal(new[] { "Customer List" }, h.ReportNameList);
            Assert.Equal(new[] { "Customer Number", "Customer Name" }, h.FieldNameList);
            // Only the first three constants are fixed: the header's MAX_LINES, then true and
            // false. The count of 12 includes nine more that are not in the header.
            Assert.Equal(new[] { "MAX_LINES", "true", "false" }, h.ConstantNameList.Take(3));
            Assert.Equal(12, h.ConstantNameList.Count);
            Assert.Contains("get first table", window.cInterop.InternalCommands);
            // The header's ":C:Dev/Sample/Sample.dic" comes back with the leading colon dropped
            // and the forward slashes turned into backslashes.
            Assert.Equal("C:\\Dev\\Sample\\Sample.dic", window.cInterop.DictionaryPath);
            Assert.StartsWith("C:\\Dev\\Sample\\Sample.dic: ", OnUi(() => window.Controls["lblStatus"].Text));

            WaitFor(() => window.cInterop.LocalNames.Count == 6);
            Assert.Equal(new[] { "iCount", "'Customer Name'", "sNumber", "bOK", "lTotal", "iResult" }, window.cInterop.LocalNames);
        }

        [Fact]
        public void RefreshInDynamicsGPUsesTheSupportDebuggingTool()
        {
            // Only the Runtime Execute window is listed here; the constructor restores the
            // Dexterity list for the next test.
            Environment.SetEnvironmentVariable("USER32_STANDIN", "200,0,Support Debugging Tool - Runtime Execute");
            Client("GP", "get table RM");
            File.WriteAllText(sClientFile, File.ReadAllText(sClientFile).Replace("sdt=0\neditor=Script_Res", "sdt=1\neditor=MBS_Runtime_Execute"));
            Refresh();
            Assert.Equal("Dynamics GP running instance", window.cInterop.DictionaryPath);
            Assert.Equal(new[] { "RM_Customer_MSTR", "RM_Class_MSTR" }, window.cInterop.cParamHandler.TableNameList);
            Assert.Equal(new[] { "Get_Customer_Name", "returns" }, window.cInterop.cParamHandler.FunctionNameList);

            // The hotkey reads the Runtime Execute window's text before the caret.
            PressHotKey();
            WaitFor(() => PopupNames().Length > 0);
            // The pop-up lists names sorted, so RM_Class_MSTR comes before RM_Customer_MSTR even
            // though the handler keeps header order.
            Assert.Equal(new[] { "RM_Class_MSTR", "RM_Customer_MSTR" }, PopupNames().Where(n => n.StartsWith("RM_")));
            Assert.True(window.bScriptWindowOpen);
            Choose("RM_Customer_MSTR", Keys.Enter);
            // The typed prefix RM is replaced by the chosen name rather than appended to.
            WaitFor(() => ClientScript() == "get table RM_Customer_MSTR");
        }

        [Fact]
        public void HotKeyShowsTheNamesStartingWithTheTypedPrefixAndInsertsTheChoice()
        {
            Client("Dexterity", "local integer iCount;\nget table Cus");
            Refresh();
            PressHotKey();
            WaitFor(() => PopupNames().Length > 0);
            Assert.Equal("Cus", window.sCurrentObjectName);
            // Matching ignores case and mixes kinds of names: a form name and a field name both
            // qualify for the prefix Cus.
            Assert.All(PopupNames(), n => Assert.StartsWith("cus", n.ToLower()));
            Assert.Contains("Customer_Maintenance", PopupNames());
            Assert.Contains("Customer Name", PopupNames());
            WaitFor(() => window.bScriptWindowOpen);

            Choose("Customer_Maintenance", Keys.Enter);
            WaitFor(() => ClientScript().EndsWith("get table Customer_Maintenance"));
            Assert.Equal(ClientScript().Length + 1, int.Parse(ClientValue("caret")));

            // The caret text read after the insertion leaves the pop-up closed.
            Thread.Sleep(500);
            Assert.Empty(PopupNames());
        }

        [Fact]
        public void HotKeyReadsTheScriptLocalsOnceAndLogsNoError()
        {
            // Text that arrived twice would run its last line into its first and add a name.
            Client("Dexterity", "x;\nlocal integer iCount;\nlocal string sName");
            Refresh();
            Thread.Sleep(300);
            // Cleared after the refresh has had time to do its own read, so any names that appear
            // next come from the hotkey alone.
            window.cInterop.LocalNames.Clear();
            PressHotKey();
            WaitFor(() => window.cInterop.LocalNames.Contains("iCount"));
            Thread.Sleep(300);
            Assert.Equal(new[] { "iCount" }, window.cInterop.LocalNames);
            clsData cData = new clsData("MiveRia");
            cData.GetConnected();
            Assert.DoesNotContain(new clsTableProcessor<clsErrorLog>(cData).GetList(), r => r.Error.Value.Contains("ScriptSourceExtractCompleted"));
        }

        [Fact]
        public void ASpaceAfterTableListsTheTables()
        {
            Client("Dexterity", "get tab");
            Refresh();
            PressHotKey();
            WaitFor(() => PopupNames().Contains("table"));
            // Space on a keyword inserts it with a trailing space and then lists the tables, with
            // the current prefix reset to empty.
            Choose("table", Keys.Space);
            WaitFor(() => ClientScript() == "get table ");
            WaitFor(() => PopupNames().SequenceEqual(new[] { "RM_Class_MSTR", "RM_Customer_MSTR" }));
            Assert.Equal("", window.sCurrentObjectName);
        }

        [Fact]
        public void InsertTextIntoScriptLeavesAForcedSelection()
        {
            Client("Dexterity", "x = Cus");
            Refresh();
            window.sCurrentObjectName = "Cus";
            // The forced start 5 and length 3 come out as caret 10 and selection 3 in the client
            // file. They are set on the shared window, so the test clears them at the end.
            window.iForceSelectionStart = 5;
            window.iForceSelectionLength = 3;
            // Doubled quotes become single quotes in the script, and the current name Cus is
            // replaced, giving x = warning "x";.
            window.cInterop.InsertTextIntoScript("warning \"\"x\"\";");
            WaitFor(() => ClientScript() == "x = warning \"x\";");
            Assert.Equal("10", ClientValue("caret"));
            Assert.Equal("3", ClientValue("selection"));
            window.iForceSelectionStart = 0;
            window.iForceSelectionLength = 0;
        }

        [Fact]
        public void HandlerNameFormats()
        {
            ParamHandler h = new ParamHandler(window);
            // Table, function and window entries split a name from a second value at a tab. A
            // function without a tab is kept as it is, while a table entry without one throws
            // ArgumentOutOfRangeException.
            h.AddTableName("RM_Customer_MSTR\tRM00101");
            Assert.Equal("RM_Customer_MSTR", h.TableNameList.Single());
            Assert.Equal("RM00101", h.TablePhysicalNameList.Single());
            h.AddFunctionName("Save\tCustomer_Maintenance");
            h.AddFunctionName("Get_Name");
            h.AddWindowName("Lookup\tCustomer_Maintenance");
            Assert.Equal(new[] { "Save of form Customer_Maintenance", "Get_Name" }, h.FunctionNameList);
            Assert.Equal("Lookup of form Customer_Maintenance", h.WindowNameList.Single());
            Assert.Throws<ArgumentOutOfRangeException>(() => h.AddTableName("NoTab"));
        }

        [Fact]
        public void EventLogWritesToTheErrorLogTable()
        {
            window.cEventLog.LogEvent("program test event");
            clsData cData = new clsData("MiveRia");
            cData.GetConnected();
            clsErrorLog filter = new clsErrorLog();
            filter.Error.Value = "program test event";
            clsErrorLog[] rows = new clsTableProcessor<clsErrorLog>(cData).FindByPopulatedCols(filter);
            // Exactly one log row is expected for the event, and its SubSystem must be filled in.
            Assert.Single(rows);
            Assert.NotEqual("", rows[0].SubSystem.Value);
        }
    }
}
