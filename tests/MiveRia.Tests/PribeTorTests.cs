/*
 * Drives the PribeTor window builder end to end against its PribeTor.sdf catalogue. It covers long
 * texts stored in chunks, components with their sub-components, property and key edits in a
 * component's text, the component editor form worked through its buttons and dialogs, and the
 * builder form whose written file is compared line by line. OpenCatalogue empties the three DWG
 * tables at the start of each test. The Collection attribute keeps xUnit from running these tests
 * in parallel with others of the PribeTor collection, as they all write to the same catalogue.
 * Dialog answers are queued with Ui.Then or Ui.ThenClick before the click that opens the dialog.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using MiveRia.PribeTor;
using Selbenix.Data.TableProcessor;
using Xunit;

namespace MiveRia.Tests
{
    /// <summary>The window builder's catalogue, forms and layout, over its own PribeTor.sdf.</summary>
    [Collection("PribeTor")]
    public class PribeTorTests
    {
        /// <summary>
        /// Init opens the catalogue through cCEData, and the three deletes empty components,
        /// sub-components and texts, so each test starts from the same store whatever earlier tests
        /// saved.
        /// </summary>
        static PribeTor.PribeTor OpenCatalogue()
        {
            PribeTor.PribeTor p = new PribeTor.PribeTor();
            p.Init();
            foreach (string table in new[] { "DWG_Component_MSTR", "DWG_SubComponent_MSTR", "DWG_TextObj_MSTR" })
                p.cCEData.Execute("DELETE FROM [" + table + "]");
            return p;
        }

        /// <summary>
        /// Saves a component without sub-components whose script text is its name in braces, the
        /// form the built window file shows after each object line. The window type defaults to
        /// AllWindowTypes.
        /// </summary>
        static void Add(PribeTor.PribeTor p, string name, colObjectType.enObjectType type, string objectText, colWindowType.enWinType window = colWindowType.enWinType.AllWindowTypes)
        {
            tblComponent c = new tblComponent();
            c.ComponentName.Value = name;
            c.ObjectType.Value = type;
            c.WindowType.Value = window;
            c.ObjectText = objectText;
            c.ScriptText = "{" + name + "}";
            p.SaveComponent(c, new List<tblSubComponent>());
        }

        [Fact]
        public void TextChunksSaveLoadAndDelete()
        {
            PribeTor.PribeTor p = OpenCatalogue();
            clsTableProcessor<tblText> tp = new clsTableProcessor<tblText>(p.cCEData);
            // Three runs of distinct letters, 9000 characters in all, make any misordered chunk
            // visible when LoadText joins the rows back.
            string text = new string('a', 4000) + new string('b', 4000) + new string('c', 1000);

            long id = tblText.SaveText(tp, text);
            Assert.Equal(3, tp.GetRowCount());
            Assert.Equal(text, tblText.LoadText(tp, id));
            // The next id comes straight after the three rows just used, and even an empty text
            // takes a row: it is the one row left once DeleteText has removed the three of id.
            Assert.Equal(id + 3, tblText.SaveText(tp, ""));

            tblText.DeleteText(tp, id);
            Assert.Equal(1, tp.GetRowCount());
            // Loading an id whose rows were deleted gives an empty string rather than an error.
            Assert.Equal("", tblText.LoadText(tp, id));
        }

        [Fact]
        public void ComponentsWithSubComponentsRoundTrip()
        {
            PribeTor.PribeTor p = OpenCatalogue();
            tblComponent c = new tblComponent();
            c.ComponentName.Value = "LOOKUP";
            c.ObjectType.Value = colObjectType.enObjectType.SuperComponent;
            // The long object text and the 4500-character scripts below are read back whole later,
            // checking that a component's texts survive however they are split into rows.
            c.ObjectText = new string('o', 5000);
            c.ScriptText = "script";
            List<tblSubComponent> subs = new List<tblSubComponent>();
            foreach (string id in new[] { "FIELD", "BUTTON" })
            {
                tblSubComponent s = new tblSubComponent();
                s.ComponentName.Value = "LOOKUP";
                s.SubComponentID.Value = id;
                s.ObjectType.Value = colObjectType.enObjectType.Field;
                s.ObjectText = id + " object";
                s.ScriptText = new string('s', 4500);
                subs.Add(s);
            }
            p.SaveComponent(c, subs);
            // Saving again replaces the rows and their texts.
            p.SaveComponent(c, subs);
            // A save whose sub-component texts cannot be written keeps the stored ones.
            p.cCEData.Execute("CREATE TEMP TRIGGER NoSubText BEFORE INSERT ON [DWG_TextObj_MSTR] WHEN NEW.[Text Value] LIKE 'ss%' BEGIN SELECT RAISE(ABORT, 'no room'); END");
            // The SQLite abort comes out as TableProcessorException. The asserts below still read
            // the 4500-character scripts of the second save, so the failed save left the stored
            // texts as they were.
            Assert.Throws<TableProcessorException>(() => p.SaveComponent(c, subs));
            p.cCEData.Execute("DROP TRIGGER NoSubText");

            Assert.True(p.ComponentExists("LOOKUP"));
            Assert.False(p.ComponentExists("NONE"));
            Assert.True(p.SubComponentExists("LOOKUP", "FIELD"));
            Assert.False(p.SubComponentExists("LOOKUP", "NONE"));

            List<tblSubComponent> loadedSubs;
            tblComponent loaded = p.LoadComponent("LOOKUP", out loadedSubs);
            Assert.Equal(c.ObjectText, loaded.ObjectText);
            Assert.Equal(2, loadedSubs.Count);
            Assert.Equal(new string('s', 4500), loadedSubs[0].ScriptText);
            // An unknown name gives null and still sets the out list, to an empty one.
            Assert.Null(p.LoadComponent("NONE", out loadedSubs));
            Assert.Empty(loadedSubs);

            // Unknown names are skipped, so only LOOKUP comes back, with its sub-components
            // attached. Their order is not fixed, hence the sort before comparing.
            List<tblComponent> list = p.LoadComponents(new[] { "NONE", "LOOKUP" });
            Assert.Equal(new[] { "BUTTON object", "FIELD object" }, Assert.Single(list).SubComponents.Select(s => s.ObjectText).OrderBy(s => s));

            p.DeleteComponent(loaded);
            Assert.False(p.ComponentExists("LOOKUP"));
            Assert.False(p.SubComponentExists("LOOKUP", "FIELD"));
            // Deleting the component also removes its sub-components and every text row any of
            // them used, so the text table ends empty.
            Assert.Equal(0, new clsTableProcessor<tblText>(p.cCEData).GetRowCount());
        }

        [Fact]
        public void PropertiesAndKeys()
        {
            tblComponent c = new tblComponent();
            // Properties are name="value" pairs inside the object text. GetProperty gives "" for a
            // missing name, and SetProperty returns false when it changed nothing.
            c.ObjectText = "Button PositionLeft=\"0\" SizeWidth=\"60\"";
            Assert.Equal("60", c.GetProperty("SizeWidth"));
            Assert.Equal("", c.GetProperty("Missing"));
            Assert.True(c.SetProperty("PositionLeft", "144"));
            Assert.False(c.SetProperty("Missing", "1"));
            Assert.Equal("Button PositionLeft=\"144\" SizeWidth=\"60\"", c.ObjectText);
            // A name inside an earlier property's name is not that property.
            c.ObjectText = "Button PromptPositionLeft=\"2\" PositionLeft=\"0\"";
            Assert.Equal("0", c.GetProperty("PositionLeft"));
            Assert.True(c.SetProperty("PositionLeft", "144"));
            Assert.Equal("Button PromptPositionLeft=\"2\" PositionLeft=\"144\"", c.ObjectText);

            // ReplaceKey swaps every %key% occurrence, so a second call with the same key finds
            // none left and returns false.
            c.ScriptText = "get %table%; save %table%;";
            Assert.True(c.ReplaceKey("table", "RM_Customer_MSTR"));
            Assert.Equal("get RM_Customer_MSTR; save RM_Customer_MSTR;", c.ScriptText);
            Assert.False(c.ReplaceKey("table", "x"));
        }

        [Fact]
        public void EditorSavesLoadsAndDeletesThroughItsScreens()
        {
            PribeTor.PribeTor p = OpenCatalogue();
            // All form work runs inside Ui.Run. The store is checked again after it returns.
            Ui.Run(() =>
            {
                frmComponentEditor editor = new frmComponentEditor(p);
                editor.Show();
                TextBox name = Ui.Find<TextBox>(editor, "txtComponentName");
                // A name typed and left loads that component or starts a new one.
                Action<string> enterName = n =>
                {
                    name.Text = n;
                    // The Leave handler is private, so it is called by reflection with the text
                    // box as sender, as focus leaving the box would do.
                    typeof(frmComponentEditor).GetMethod("txtComponentName_Leave", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                        .Invoke(editor, new object[] { name, EventArgs.Empty });
                };
                // The component's own object text, through the detail screen.
                Action<string> enterObjectText = t =>
                {
                    Ui.Then(f =>
                    {
                        Ui.Find<TextBox>(f, "txtObjectText").Text = t;
                        Ui.Click(f, "OK");
                        return true;
                    });
                    Ui.Find<Button>(editor, "cmdObjectText").PerformClick();
                };
                enterName("SUPER");
                Ui.Find<TextBox>(editor, "txtDescription").Text = "a super component";
                // Its own text, entered while it is not yet a SuperComponent.
                enterObjectText("super object");
                Ui.Find<ComboBox>(editor, "cboObjectType").Text = "SuperComponent";

                // A new line through the detail screen, accepted.
                Ui.Then(f =>
                {
                    Ui.Find<TextBox>(f, "txtSubComponentID").Text = "SUB1";
                    Ui.Find<ComboBox>(f, "cboObjectType").Text = "Field";
                    Ui.Find<TextBox>(f, "txtObjectText").Text = "sub object";
                    Ui.Find<TextBox>(f, "txtScriptText").Text = "sub script";
                    Ui.Click(f, "OK");
                    return true;
                });
                // The queued handler fills every field of the detail screen and presses OK, so
                // this click adds exactly one line.
                Ui.Find<Button>(editor, "cmdAddLine").PerformClick();
                // A second line, cancelled, changes nothing.
                Ui.ThenClick("Cancel");
                // Cancel is queued for the dialog this second click opens, and the count of one
                // shows the list kept only the first line.
                Ui.Find<Button>(editor, "cmdAddLine").PerformClick();
                Assert.Equal(1, Ui.Find<ListView>(editor, "lisSubComponents").Items.Count);

                // Saving clears the editor, hence the empty name, and stores the line under SUPER.
                Ui.Find<ToolStrip>(editor, "toolStrip1").Items["cmdSave"].PerformClick();
                Assert.Equal("", name.Text);
                Assert.True(p.SubComponentExists("SUPER", "SUB1"));

                // Load by name through the lookup.
                Action lookup = () =>
                {
                    Ui.Then(f =>
                    {
                        ListBox names = Ui.Find<ListBox>(f, "lisComponents");
                        // False is returned while the lookup list is still empty, so no selection
                        // is tried before the names are there.
                        if (names.Items.Count == 0) return false;
                        names.SelectedItem = "SUPER";
                        Ui.Click(f, "Select");
                        return true;
                    });
                    Ui.Find<Button>(editor, "cmdLookup1").PerformClick();
                };
                lookup();
                Assert.Equal("a super component", Ui.Find<TextBox>(editor, "txtDescription").Text);
                Assert.Equal("SUB1", Ui.Find<ListView>(editor, "lisSubComponents").Items[0].SubItems[1].Text);

                // Saved again unchanged, both texts stay their own.
                Ui.Find<ToolStrip>(editor, "toolStrip1").Items["cmdSave"].PerformClick();
                List<tblSubComponent> subs;
                Assert.Equal("super object", p.LoadComponent("SUPER", out subs).ObjectText);
                Assert.Equal(new[] { "sub object", "sub script" }, new[] { subs[0].ObjectText, subs[0].ScriptText });

                // A line removed (Yes) is an unsaved change that Clear offers to save. While the
                // texts cannot be written, that save fails: the edit stays on screen and the stored
                // record keeps its texts. Once they can, the line is gone from the store.
                lookup();
                Ui.Find<ListView>(editor, "lisSubComponents").Items[0].Selected = true;
                Ui.ThenClick("Yes");
                Ui.Find<Button>(editor, "cmdDeleteLine").PerformClick();
                p.cCEData.Execute("CREATE TEMP TRIGGER NoText BEFORE INSERT ON [DWG_TextObj_MSTR] BEGIN SELECT RAISE(ABORT, 'no room'); END");
                // The first Yes above confirmed removing the line. This Yes agrees to save on
                // Clear, and OK then dismisses the message the failed save raises.
                Ui.ThenClick("Yes");
                Ui.ThenClick("OK");
                Ui.Find<ToolStrip>(editor, "toolStrip1").Items["cmdClear"].PerformClick();
                // The name still shown proves that Clear stopped at the failure instead of
                // discarding the edit.
                Assert.Equal("SUPER", name.Text);
                Assert.Equal("super object", p.LoadComponent("SUPER", out subs).ObjectText);
                p.cCEData.Execute("DROP TRIGGER NoText");
                // With the trigger gone, the same Clear save now succeeds and the line leaves the
                // store.
                Ui.ThenClick("Yes");
                Ui.Find<ToolStrip>(editor, "toolStrip1").Items["cmdClear"].PerformClick();
                Assert.False(p.SubComponentExists("SUPER", "SUB1"));

                // Delete, confirmed.
                lookup();
                // Yes confirms the delete prompt that cmdDelete raises.
                Ui.ThenClick("Yes");
                Ui.Find<ToolStrip>(editor, "toolStrip1").Items["cmdDelete"].PerformClick();

                // The object text of a new component that is no SuperComponent is offered for
                // saving on close.
                enterName("PLAIN");
                enterObjectText("plain object");
                // The answer is queued before Close, because closing raises the save prompt for
                // the unsaved PLAIN component.
                Ui.ThenClick("Yes");
                editor.Close();
            });
            // Checked from the store alone, after the forms are gone.
            Assert.False(p.ComponentExists("SUPER"));
            Assert.False(p.SubComponentExists("SUPER", "SUB1"));
            Assert.Equal("plain object", p.LoadComponent("PLAIN", out _).ObjectText);
        }

        /// <summary>
        /// Works the builder form and returns the lines of the file it wrote. The file name is
        /// unique per call and the file is deleted after reading, so two builds in one test do not
        /// collide. height and width name the radio buttons to check.
        /// </summary>
        static string[] BuildWindow(string windowType, string height, string width, params string[] components)
        {
            string file = Path.Combine(Path.GetTempPath(), "pribetor-" + Guid.NewGuid().ToString("N") + ".txt");
            Ui.Run(() =>
            {
                frmPribeTorerator builder = new frmPribeTorerator();
                builder.Show();
                Ui.Find<ComboBox>(builder, "cboWindowType").Text = windowType;
                Ui.Find<RadioButton>(builder, height).Checked = true;
                Ui.Find<RadioButton>(builder, width).Checked = true;
                ListBox available = Ui.Find<ListBox>(builder, "lisAvailableComponents");
                foreach (string c in components)
                {
                    available.SelectedItem = c;
                    Ui.Find<Button>(builder, "cmdAdd").PerformClick();
                }
                // The save dialog that cmdBuildWindow opens is answered with this path.
                Ui.ThenSaveAs(file);
                Ui.Find<Button>(builder, "cmdBuildWindow").PerformClick();
                builder.Close();
            });
            string[] lines = File.ReadAllLines(file);
            File.Delete(file);
            return lines;
        }

        [Fact]
        public void BuildWindowLaysOutAMasterFileWindow()
        {
            PribeTor.PribeTor p = OpenCatalogue();
            // Empty property values are left for the builder to fill. HELP's preset PositionLeft
            // of 7 comes out as 698 below, so the builder overwrites preset positions.
            Add(p, "SAVE", colObjectType.enObjectType.Button, "Button PositionLeft=\"\" PositionTop=\"\" SizeWidth=\"60\" SizeHeight=\"\" Appearance=\"\" BackColor=\"\"");
            Add(p, "CLEAR", colObjectType.enObjectType.Button, "Button PositionLeft=\"\" PositionTop=\"\" SizeWidth=\"80\" SizeHeight=\"\" Appearance=\"\" BackColor=\"\"");
            // SEPARATOR is never passed to BuildWindow. The builder takes it from the catalogue
            // and writes one after each toolbar button, at the end of the file.
            Add(p, "SEPARATOR", colObjectType.enObjectType.ButtonSeperator, "Separator PositionLeft=\"\"");
            Add(p, "PRINT", colObjectType.enObjectType.WindowPrint, "Print PositionLeft=\"\" PositionTop=\"\" TabStop=\"\" BackColor=\"\"");
            Add(p, "LINE", colObjectType.enObjectType.ToolbarLine, "Line PositionLeft=\"\" PositionTop=\"\" SizeWidth=\"\"");
            Add(p, "NOTE", colObjectType.enObjectType.WindowNote, "Note PositionLeft=\"\" PositionTop=\"\" BackColor=\"\"");
            Add(p, "HELP", colObjectType.enObjectType.WindowHelp, "Help PositionLeft=\"7\" PositionTop=\"\" BackColor=\"\"");
            // HIDDEN is offered only for master-file windows, the type built below.
            Add(p, "HIDDEN", colObjectType.enObjectType.HiddenField, "Hidden BackColor=\"\" PositionLeft=\"\" PositionTop=\"\"", colWindowType.enWinType.MasterfileWindows);

            tblComponent group = new tblComponent();
            group.ComponentName.Value = "GROUP";
            group.ObjectType.Value = colObjectType.enObjectType.SuperComponent;
            group.WindowType.Value = colWindowType.enWinType.AllWindowTypes;
            tblSubComponent sub = new tblSubComponent();
            sub.ComponentName.Value = "GROUP";
            sub.SubComponentID.Value = "NOTE1";
            sub.ObjectText = "Note1 object";
            sub.ScriptText = "{NOTE1}";
            // GROUP has neither object nor script text, so the output shows two empty lines for
            // it, then its sub-component's object and script text.
            p.SaveComponent(group, new List<tblSubComponent> { sub });

            string[] lines = BuildWindow("MasterfileWindows", "rbHeightSmall", "rbWidthLarge", "SAVE", "CLEAR", "PRINT", "LINE", "HELP", "NOTE", "HIDDEN", "GROUP");

            // Worked layout for small height and large width. Buttons run left to right with a
            // 2-pixel gap (0, then 60 + 2 = 62), and separators sit at each button's right edge
            // (60 and 62 + 80 = 142). The line spans 722, PRINT sits at 697, HELP and NOTE share
            // top 266, 24 apart at 698 and 674, and HIDDEN goes to 4, 299.
            Assert.Equal(new[]
            {
                "Button PositionLeft=\"0\" PositionTop=\"0\" SizeWidth=\"60\" SizeHeight=\"24\" Appearance=\"3D Highlight\" BackColor=\"System - Toolbar\"", "{SAVE}",
                "Button PositionLeft=\"62\" PositionTop=\"0\" SizeWidth=\"80\" SizeHeight=\"24\" Appearance=\"3D Highlight\" BackColor=\"System - Toolbar\"", "{CLEAR}",
                "Print PositionLeft=\"697\" PositionTop=\"0\" TabStop=\"false\" BackColor=\"System - Toolbar\"", "{PRINT}",
                "Line PositionLeft=\"0\" PositionTop=\"24\" SizeWidth=\"722\"", "{LINE}",
                "Help PositionLeft=\"698\" PositionTop=\"266\" BackColor=\"System - Button Face\"", "{HELP}",
                "Note PositionLeft=\"674\" PositionTop=\"266\" BackColor=\"System - Button Face\"", "{NOTE}",
                "Hidden BackColor=\"Light Yellow\" PositionLeft=\"4\" PositionTop=\"299\"", "{HIDDEN}",
                "", "", "Note1 object", "{NOTE1}",
                "Separator PositionLeft=\"60\"", "{SEPARATOR}",
                "Separator PositionLeft=\"142\"", "{SEPARATOR}",
            }, lines);
        }

        [Fact]
        public void BuildWindowLaysOutASecondaryWindowsFooter()
        {
            PribeTor.PribeTor p = OpenCatalogue();
            Add(p, "OK", colObjectType.enObjectType.Button, "Button PositionLeft=\"\" PositionTop=\"\" SizeWidth=\"75\" SizeHeight=\"\" Appearance=\"\" BackColor=\"\"");
            Add(p, "CANCEL", colObjectType.enObjectType.Button, "Button PositionLeft=\"\" PositionTop=\"\" SizeWidth=\"75\" SizeHeight=\"\" Appearance=\"\" BackColor=\"\"");

            string[] lines = BuildWindow("SecondaryWindows", "rbHeightMedium", "rbWidthMedium", "OK", "CANCEL");

            // A secondary window puts the buttons in a footer at top 300, right to left in the
            // order given: OK at 383, then CANCEL 75 + 8 = 83 further left at 300. Appearance and
            // back colour differ from the master-file toolbar.
            Assert.Equal(new[]
            {
                "Button PositionLeft=\"383\" PositionTop=\"300\" SizeWidth=\"75\" SizeHeight=\"24\" Appearance=\"3D Border\" BackColor=\"System - Button Face\"", "{OK}",
                "Button PositionLeft=\"300\" PositionTop=\"300\" SizeWidth=\"75\" SizeHeight=\"24\" Appearance=\"3D Border\" BackColor=\"System - Button Face\"", "{CANCEL}",
            }, lines);

            // With no SEPARATOR in the catalogue, a master-file toolbar gets no separators.
            Assert.Equal(new[] { "{OK}", "{CANCEL}" }, BuildWindow("MasterfileWindows", "rbHeightMedium", "rbWidthMedium", "OK", "CANCEL").Where(l => l.StartsWith("{")));
        }
    }
}
