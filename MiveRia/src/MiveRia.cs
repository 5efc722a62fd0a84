using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using DraneBex.Core.Error;
using MiveRia.Dex;
using MiveRia.Snippets;
using Selbenix.Data;
using Selbenix.Data.SQL;
using Selbenix.Data.TableProcessor;

namespace MiveRia {
    /// <summary>
    /// The main window. It connects to the client through Interop, opens the snippet store, listens
    /// for the Alt+I hotkey and shows the intellisense pop-up for the name being typed.
    /// </summary>
    public partial class MiveRia : Form {
        #region User32 PInvoke
        [DllImport("user32.dll")]
        public static extern IntPtr GetForegroundWindow();
        [DllImport("user32.dll")]
        public static extern int GetWindowText(int hWnd, StringBuilder lpString, int nMaxCount);
        [DllImport("user32.dll")]
        public static extern IntPtr GetWindow(int hWnd, uint uCmd);
        #endregion

        public clsLogging cEventLog;
        public string sCurrentObjectName = "";     // Identifier being typed before the caret
        public int iForceSelectionStart;           // Selection left in inserted text, 0 for none
        public int iForceSelectionLength;
        public bool bScriptWindowOpen;             // Whether a script editor is open and focused
        public bool LastKeyWasASpace;              // Set when the pop-up inserted a name and a space

        internal Interop cInterop;
        internal DexSnippets cSnippets;
        internal SuperIntellisenseForm cPopup;
        internal ListBox lisNames;
        private GlobalHotKey cHotKey;
        private string sKeyBuffer = "";
        private int iSpaceRetries;
        private volatile bool bHotKeyPressed;      // Only the Alt+I read opens the pop-up

        public MiveRia(string[] sParams) {
            InitializeComponent();

            // The error log writes through the program's SQL Server settings when they connect.
            clsData cData = new clsData("MiveRia");
            if (cData.GetConnected().Result == enResult.rSuccess) {
                clsTableProcessor<clsErrorLog>.EnsureTableExists(cData);
            }
            cEventLog = new clsLogging(cData);

            cInterop = new Interop(this);
            cInterop.RefreshResourcesCompleted += () => BeginInvoke((MethodInvoker)ShowStatus);
            cSnippets = new DexSnippets();
            cSnippets.Init();

            cPopup = new SuperIntellisenseForm();
            lisNames = new ListBox();
            lisNames.Dock = DockStyle.Fill;
            lisNames.KeyDown += lisNames_KeyDown;
            lisNames.DoubleClick += (s, e) => InsertChosenName(false);
            cPopup.Controls.Add(lisNames);
        }

        private void MiveRia_Load(object sender, EventArgs e) {
            cHotKey = new GlobalHotKey();
            cHotKey.RegisterHotKey(this.Handle);
        }

        private void MiveRia_FormClosed(object sender, FormClosedEventArgs e) {
            cHotKey.Dispose();
            cSnippets.Dispose();
            try {
                cInterop.DisposeDexComObject();
            } catch (ArgumentException) {
                // Only a real COM object can be released; the client stand-in under Mono is not one.
            }
        }

        protected override void WndProc(ref Message m) {
            if (m.Msg == NativeMethods.WM_HOTKEY && cHotKey != null && (int)m.WParam == cHotKey.HotKeyID) {
                bHotKeyPressed = true;
                cInterop.GetCharsBeforeCaret();
                cInterop.RefreshScriptSourceFromDex();
            }
            base.WndProc(ref m);
        }

        private void cmdRefresh_Click(object sender, EventArgs e) {
            cmdRefresh.Enabled = false;
            lblStatus.Text = "Loading resources...";
            new Thread(() => {
                string sError = null;
                bool bLoaded = false;
                try {
                    bLoaded = cInterop.RefreshResourceLists();
                } catch (Exception ex) {
                    sError = ex.Message;
                }
                BeginInvoke((MethodInvoker)(() => {
                    cmdRefresh.Enabled = true;
                    ShowStatus();
                    if (!bLoaded) {
                        MessageBox.Show(sError ?? "No Dexterity or Dynamics GP client was found.", "MiveRia Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }));
            }) { IsBackground = true }.Start();
        }

        private void cmdCreateGPForm_Click(object sender, EventArgs e) {
            new PribeTor.frmPribeTorerator().Show();
        }

        private void ShowStatus() {
            int iNames = cInterop.InternalFunctionNames.Count + cInterop.InternalCommands.Count + cInterop.InternalDataTypes.Count;
            foreach (List<string> cList in ResourceLists()) {
                iNames += cList.Count;
            }
            lblStatus.Text = cInterop.DictionaryPath + ": " + iNames.ToString() + " names loaded";
        }

        /// <summary>
        /// Copies of the handler's name lists, taken under the locks its callbacks fill them under.
        /// </summary>
        private List<List<string>> ResourceLists() {
            List<List<string>> cLists = new List<List<string>>();
            ParamHandler h = cInterop.cParamHandler;
            if (h == null) {
                return cLists;
            }
            lock (h.FunctionLock) {
                foreach (List<string> cList in new[] { h.TableNameList, h.FormNameList, h.ReportNameList, h.ProcNameList, h.FunctionNameList, h.FieldNameList, h.WindowNameList }) {
                    cLists.Add(new List<string>(cList));
                }
            }
            lock (h.ConstantLock) {
                cLists.Add(new List<string>(h.ConstantNameList));
            }
            return cLists;
        }

        /// <summary>
        /// Called on a worker thread with the text before the caret; shows the names that start
        /// with the identifier being typed.
        /// </summary>
        public void SetKeyBuffer(string sBuffer) {
            sKeyBuffer = sBuffer;
            int i = sBuffer.Length;
            while (i > 0 && (char.IsLetterOrDigit(sBuffer[i - 1]) || sBuffer[i - 1] == '_')) {
                i--;
            }
            string sPrefix = sBuffer.Substring(i);
            sCurrentObjectName = sPrefix;
            // The read that follows an insertion only updates the buffer; a choice closed the pop-up.
            if (!bHotKeyPressed) {
                return;
            }
            bHotKeyPressed = false;

            List<string> cNames = new List<string>();
            if (sPrefix != "") {
                foreach (List<string> cList in ResourceLists()) {
                    cNames.AddRange(cList);
                }
                cNames.AddRange(cInterop.InternalFunctionNames);
                cNames.AddRange(cInterop.InternalCommands);
                cNames.AddRange(cInterop.InternalDataTypes);
                cNames.AddRange(cInterop.LocalNames);
                cNames.AddRange(cSnippets.SnippetsList);
                cNames = cNames.FindAll(n => n.StartsWith(sPrefix, StringComparison.OrdinalIgnoreCase));
            }
            BeginInvoke((MethodInvoker)(() => ShowPopup(cNames)));
        }

        /// <summary>
        /// After a name and a space were inserted, lists the names of the kind the word before the
        /// caret asks for, such as the tables after "table ".
        /// </summary>
        public void ProcessLastKeyPressIfItsASpace() {
            // The caret text can be read before the background insertion lands; then read it again.
            if (!sKeyBuffer.EndsWith(" ") && iSpaceRetries++ < 20) {
                LastKeyWasASpace = true;
                cInterop.GetCharsBeforeCaret();
                return;
            }
            string[] sWords = sKeyBuffer.TrimEnd().Split(' ', '\t', '\r', '\n', '(');
            ParamHandler h = cInterop.cParamHandler;
            List<string> cNames = new List<string>();
            lock (h.FunctionLock) {
                switch (sWords[sWords.Length - 1].ToLower()) {
                    case "table": cNames.AddRange(h.TableNameList); break;
                    case "form": cNames.AddRange(h.FormNameList); break;
                    case "window": cNames.AddRange(h.WindowNameList); break;
                    case "field": cNames.AddRange(h.FieldNameList); break;
                    case "report": cNames.AddRange(h.ReportNameList); break;
                    case "call": cNames.AddRange(h.ProcNameList); break;
                }
            }
            BeginInvoke((MethodInvoker)(() => ShowPopup(cNames)));
        }

        private void ShowPopup(List<string> cNames) {
            if (cNames.Count == 0) {
                cPopup.Hide();
                return;
            }
            lisNames.Items.Clear();
            lisNames.Items.AddRange(cNames.Distinct().OrderBy(n => n, StringComparer.OrdinalIgnoreCase).ToArray<object>());
            lisNames.SelectedIndex = 0;
            cPopup.Show();
            lisNames.Focus();
        }

        private void lisNames_KeyDown(object sender, KeyEventArgs e) {
            if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Space) {
                InsertChosenName(e.KeyCode == Keys.Space);
                e.Handled = true;
            } else if (e.KeyCode == Keys.Escape) {
                cPopup.Hide();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Replaces the typed part with the chosen name, or with a chosen snippet's text.
        /// </summary>
        private void InsertChosenName(bool bSpace) {
            if (lisNames.SelectedItem == null) {
                return;
            }
            string sName = lisNames.SelectedItem.ToString();
            string sText = cSnippets.SnippetDict.ContainsKey(sName) ? cSnippets.SnippetDict[sName] : sName;
            if (bSpace) {
                sText += " ";
                LastKeyWasASpace = true;
                iSpaceRetries = 0;
            }
            iForceSelectionStart = 0;
            iForceSelectionLength = 0;
            cPopup.Hide();
            // The text goes inside a double-quoted sanScript literal.
            cInterop.InsertTextIntoScript(sText.Replace("\"", "\"\""));
        }
    }
}
