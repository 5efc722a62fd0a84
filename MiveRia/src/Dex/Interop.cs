/*
 * Keeps a COM connection to the running Dexterity or Dynamics GP client and drives it by building
 * sanScript text and running it there. Results do not come back as return values: the scripts call
 * OLE_RunMethod, which reaches the ParamHandler registered in InitializeDexConnection, and that
 * handler's completion events lead back here to parse script locals and raise
 * RefreshResourcesCompleted or RefreshScriptCompleted. Each entry point calls
 * InitializeDexConnection first, then chooses between the Dexterity editor (Script_Res) and the
 * MBS_ runtime windows by test-compiling a probe script. All script execution, connection setup
 * and release are serialized on DynamicsAccessLock, and bBusyLoadingResources keeps caret polling
 * quiet while RefreshResourceLists runs.
 */
using Dynamics;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace MiveRia.Dex
{
    /// <summary>
    /// One instance per MiveRia owner. The constructor only wires the timers; the COM object is
    /// created on first use, so every method that talks to the client connects first and must cope
    /// with cDynamics being null afterwards.
    /// </summary>
    public class Interop
    {
        /// <summary>
        /// The COM application object. It is null until InitializeDexConnection succeeds, and it is
        /// set back to null whenever the client is found hidden or a COM call throws. The connect,
        /// release and execute helpers read and replace it under DynamicsAccessLock.
        /// </summary>
        private Dynamics.Application cDynamics;
        /// <summary>
        /// Owner that supplies the event log, the partly typed object name and the forced selection
        /// values read when text is inserted.
        /// </summary>
        private MiveRia cMiveRia;
        /// <summary>
        /// Receives the OLE_RunMethod calls made by the scripts run here. A new instance is created
        /// on every fresh connection, so its name lists and locks belong to the current COM object
        /// only.
        /// </summary>
        public ParamHandler cParamHandler;
        /// <summary>
        /// True while RefreshResourceLists runs its extraction script. While it is set,
        /// GetCharsBeforeCaretInt and CheckIfScriptWindowOpen return without touching the client.
        /// It is cleared at the end of a refresh, on its error paths, and whenever
        /// InitializeDexConnection drops the connection.
        /// </summary>
        public bool bBusyLoadingResources;

        /// <summary>
        /// Raised after the extraction script reports completion and the built-in constants and the
        /// returns keyword have been added to the handler's lists.
        /// </summary>
        public event RefreshResourcesCompletedEvent RefreshResourcesCompleted;
        /// <summary>
        /// Raised after the streamed script source has been parsed into LocalNames.
        /// </summary>
        public event RefreshScriptCompletedEvent RefreshScriptCompleted;

        /// <summary>
        /// Releases the COM reference inside the same lock the execute helpers hold, so a script
        /// that is already running finishes before the object goes away.
        /// </summary>
        public void DisposeDexComObject()
        {
            // A second call finds the field null and does nothing, so callers may call this
            // repeatedly.
            lock (DynamicsAccessLock)
            {
                if (cDynamics != null)
                {
                    // After the release the field is cleared, so the next InitializeDexConnection
                    // call builds a new object and a new handler.
                    Marshal.ReleaseComObject(cDynamics);
                    cDynamics = null;
                }
            }
        }

        #region Attributes
        /// <summary>
        /// Supplies the active process text that IsAnyScriptEditorFocused matches by suffix.
        /// </summary>
        private CaretPosition cCaretPosition = new CaretPosition();
        /// <summary>
        /// Serializes every use of cDynamics that goes through the execute helpers, connection
        /// setup and disposal. C# locks are re-entrant, so the nested lock in
        /// InitializeDexConnection's catch block does not block on the thread that already holds
        /// it.
        /// </summary>
        private Object DynamicsAccessLock = new Object();
        #endregion

        /// <summary>
        /// Hooks the two one-shot timers to their handlers; no COM work happens here.
        /// </summary>
        public Interop(MiveRia pMiveRia)
        {

            cMiveRia = pMiveRia;
            cSendKeysTimer.Elapsed += cSendKeysTimer_Elapsed;
            cGetCharsBeforeCaretTimer.Elapsed += cGetCharsBeforeCaretTimer_Elapsed;
        }

        /// <summary>
        /// Runs on a thread-pool thread when the 1 ms timer fires and reads sStringToSend at that
        /// moment. A newer InsertTextIntoScript call made before the timer fired therefore replaces
        /// the text.
        /// </summary>
        private void cSendKeysTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            InsertTextIntoScriptInternal(sStringToSend);
        }

        /// <summary>
        /// Set by RefreshResourceLists. It holds either a Windows path derived from the
        /// ResourceExplorer status field or a fixed label when that field has no leading colon.
        /// </summary>
        public string DictionaryPath = "";
        /// <summary>
        /// Replaced with an empty list on every resource refresh; nothing in this class adds names
        /// to it.
        /// </summary>
        public List<string> GlobalNames = new List<string>();
        /// <summary>
        /// This list and the two below are rebuilt from the fixed Get... methods on every
        /// RefreshResourceLists call.
        /// </summary>
        public List<string> InternalFunctionNames = new List<string>();
        public List<string> InternalCommands = new List<string>();
        public List<string> InternalDataTypes = new List<string>();
        /// <summary>
        /// Names of locals and parameters found in the current script. InterpretDexScript clears
        /// and refills it each time the script source arrives.
        /// </summary>
        public List<string> LocalNames = new List<string>();
        /// <summary>
        /// One-shot timer that moves text insertion off the caller's thread. AutoReset is set to
        /// false before every start, so it fires once per request.
        /// </summary>
        private System.Timers.Timer cSendKeysTimer = new System.Timers.Timer(1); // 1ms
        /// <summary>
        /// Text waiting for cSendKeysTimer. InsertTextIntoScript writes it and the timer handler
        /// reads it.
        /// </summary>
        private string sStringToSend = "";
        /// <summary>
        /// One-shot timer whose handler runs GetCharsBeforeCaretInt and then
        /// CheckIfScriptWindowOpen on a thread-pool thread.
        /// </summary>
        private System.Timers.Timer cGetCharsBeforeCaretTimer = new System.Timers.Timer(1); // 1ms

        /// <summary>
        /// Starts true. It is set to false the first time the caret script fails with an unknown
        /// MBS_Runtime_Execute identifier; after that, GetCharsBeforeCaretInt builds no MBS_
        /// branch. Nothing in this class sets it back to true.
        /// </summary>
        public bool bSupportDebuggingToolLoaded = true;


        /// <summary>
        /// Stores the text and starts the 1 ms one-shot timer, then returns before anything reaches
        /// the client. The insertion itself happens in InsertTextIntoScriptInternal.
        /// </summary>
        public void InsertTextIntoScript(string sText)
        {
            sStringToSend = sText;
            // AutoReset false makes the timer fire once; calling Start again before it fires
            // leaves a single pending run that uses the latest text.
            cSendKeysTimer.AutoReset = false;
            cSendKeysTimer.Start();
        }

        /// <summary>
        /// Starts the source extraction. The script text arrives later through AddCode callbacks
        /// and is parsed in cParamHandler_ScriptSourceExtractionCompleted.
        /// </summary>
        public void RefreshScriptSourceFromDex()
        {
            ExtractScriptSourceFromDexterity();
        }

        /// <summary>
        /// Tells the Dexterity editor apart from the runtime client by running a probe script
        /// synchronously. Any nonzero result from ExecuteSanscript gives false, for example a
        /// compile error when Script_Res is not known in the current dictionary. A zero result
        /// gives true even when the script takes its abort branch because the window is closed.
        /// </summary>
        public bool AreWeTalkingToDexterity(Dynamics.IApplication cDynamics)
        {

            string sText = "if not isopen(window Script_Res of form Script_Res) then abort script; end if;";
            string sError = "";

            // The compile error text in sError is not used; only the result code decides.
            if (ExecuteSanscript(sText, out sError) != 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Counts non-overlapping pairs of double quotes, scanning left to right and continuing
        /// after each pair. For a""b"""c the first pair leaves b"""c, a second pair leaves "c, and
        /// the lone quote is not counted, so the result is 2. Empty input gives 0.
        /// </summary>
        private int CountDoubleInvertedCommas(string sString)
        {

            // The counter starts at zero so that text without any pair reports none.
            int
                iCount = 0;

            // Each pass drops everything up to and including the found pair, so the loop ends once
            // the shortened string holds no pair.
            while (sString.Contains("\"\""))
            {
                iCount++;
                sString = sString.Substring(sString.IndexOf("\"\"") + 2);
            }

            return iCount;
        }

        /// <summary>
        /// Builds one sanScript block that replaces the partly typed name before the caret with
        /// sText and moves the caret, runs it in the background, and then refreshes the key buffer.
        /// sText is pasted inside a double-quoted sanScript literal as it stands, so the caller's
        /// text must already be valid inside that literal; the count of doubled quotes corrects the
        /// caret offset.
        /// </summary>
        private void InsertTextIntoScriptInternal(string sText)
        {
            int
                iLength;

            int
                iLengthDoubleInvertedCommas;

            string
                sCode;

            // The code treats each doubled quote as one character of the inserted text, so the
            // caret moves by sText.Length minus this count. For warning ""x""; (14 characters, 2
            // pairs) the caret moves 12 characters.
            iLengthDoubleInvertedCommas = CountDoubleInvertedCommas(sText);
            // Length of the name typed so far. The selection start is moved back by this many
            // characters so the insertion covers that name: with iStartPos at 20 and a 4-character
            // name, the selection call receives 16 and 4.
            iLength = cMiveRia.sCurrentObjectName.Length;

            // A failure while connecting is logged and execution continues; the catch of the next
            // block handles what follows from a missing object.
            try
            {
                InitializeDexConnection();
                // Returns quietly when no client was reached or its window is hidden.
                if (cDynamics == null) { return; }
                if (!cDynamics.Visible) { return; }
            }
            catch (Exception e)
            {
                // Only logged; control falls through to the next try block.
                cMiveRia.cEventLog.LogEvent("InsertTextIntoScriptInternal:DexInit: " + e.ToString());
            }

            try
            {
                // Checked again because the connection may have changed between the two blocks.
                if (cDynamics.Visible)
                {

                    // The locals are declared first because every branch below assigns them.
                    // Statements are concatenated without line breaks and are separated only by
                    // their semicolons.
                    sCode = "local string sText;";
                    sCode = sCode + "local integer iStartPos;";
                    sCode = sCode + "local integer iLength;";
                    // bResult only absorbs the return values of Field_SetSelection and is never
                    // read.
                    sCode = sCode + "local boolean bResult;";

                    // if we are using dex.exe, use the script explorer to edit the script
                    if (AreWeTalkingToDexterity(cDynamics))
                    {
                        // Aborts on the client side if the editor window has been closed since the
                        // probe, so no field outside it is touched.
                        sCode = sCode + "if not isopen(window Script_Res of form Script_Res) then abort script; end if;";
                        // Reads the current selection start into iStartPos; the returned text
                        // itself is not used.
                        sCode = sCode + "sText = Field_GetSelection('Script Source' of window Script_Res of form Script_Res, iStartPos, iLength);";
                        // The number formatted in here is the C# iLength, fixed from
                        // sCurrentObjectName.Length when the text is built. The sanScript local of
                        // the same name was just overwritten by Field_GetSelection and plays no
                        // part.
                        sCode = sCode + "bResult = Field_SetSelection('Script Source' of window Script_Res of form Script_Res, iStartPos - " + iLength.ToString() + ", " + iLength.ToString() + ");";
                        // Replaces the selection with sText; the surrounding double quotes make
                        // sText a string literal in the generated script.
                        sCode = sCode + "Field_InsertStringInText('Script Source' of window Script_Res of form Script_Res, \"" + sText + "\");";
                        // Re-reads the selection start after the insertion; the caret placement
                        // below is computed from this new value.
                        sCode = sCode + "sText = Field_GetSelection('Script Source' of window Script_Res of form Script_Res, iStartPos, iLength);";

                        // A positive forced start leaves part of the inserted text selected. With
                        // iForceSelectionStart 5 and iForceSelectionLength 3, the selection call
                        // receives iStartPos + 5 and 3. Zero or less falls back to a plain caret
                        // after the text.
                        if (cMiveRia.iForceSelectionStart > 0)
                        {
                            sCode = sCode + "bResult = Field_SetSelection('Script Source' of window Script_Res of form Script_Res, iStartPos + " + cMiveRia.iForceSelectionStart.ToString() + ", " + cMiveRia.iForceSelectionLength.ToString() + ");";
                        }
                        else
                        {
                            // Passes iStartPos plus the inserted length and 0, putting the caret
                            // after the new text with nothing selected.
                            sCode = sCode + "bResult = Field_SetSelection('Script Source' of window Script_Res of form Script_Res, iStartPos + " + (sText.Length - iLengthDoubleInvertedCommas).ToString() + ", 0);";
                        }

                    }
                    // use the run-time tester
                    else
                    {
                        // Sets the product context in which the following script is compiled and
                        // run; the number is used as it stands.
                        cDynamics.CurrentProductID = 5261;

                        // GP 2013 Support Debugger
                        sCode = sCode + "if isopen(window MBS_Runtime_Execute of form MBS_Runtime_Execute) then ";
                        // The first open window wins: MBS_Runtime_Execute is tried before
                        // MBS_Debugger_Setup, and when neither is open the generated block does
                        // nothing.
                        sCode = sCode + "   sText = Field_GetSelection('(L) Execute Code' of window MBS_Runtime_Execute of form MBS_Runtime_Execute, iStartPos, iLength);";
                        sCode = sCode + "   bResult = Field_SetSelection('(L) Execute Code' of window MBS_Runtime_Execute of form MBS_Runtime_Execute, iStartPos - " + iLength.ToString() + ", " + iLength.ToString() + ");";
                        sCode = sCode + "   Field_InsertStringInText('(L) Execute Code' of window MBS_Runtime_Execute of form MBS_Runtime_Execute, \"" + sText + "\");";
                        sCode = sCode + "   sText = Field_GetSelection('(L) Execute Code' of window MBS_Runtime_Execute of form MBS_Runtime_Execute, iStartPos, iLength);";
                        // This branch always puts the caret after the text; iForceSelectionStart
                        // applies only to the MBS_Debugger_Setup and Script_Res branches.
                        sCode = sCode + "   bResult = Field_SetSelection('(L) Execute Code' of window MBS_Runtime_Execute of form MBS_Runtime_Execute, iStartPos + " + (sText.Length - iLengthDoubleInvertedCommas).ToString() + ", 0);";

                        // GP 2010 Support Debugger
                        sCode = sCode + "elseif isopen(window MBS_Debugger_Setup of form MBS_Debugger_Setup) then ";
                        // The same select, insert, re-read and place sequence, run against the
                        // '(L) Script' field.
                        sCode = sCode + "   sText = Field_GetSelection('(L) Script' of window MBS_Debugger_Setup of form MBS_Debugger_Setup, iStartPos, iLength);";
                        sCode = sCode + "   bResult = Field_SetSelection('(L) Script' of window MBS_Debugger_Setup of form MBS_Debugger_Setup, iStartPos - " + iLength.ToString() + ", " + iLength.ToString() + ");";
                        sCode = sCode + "   Field_InsertStringInText('(L) Script' of window MBS_Debugger_Setup of form MBS_Debugger_Setup, \"" + sText + "\");";
                        sCode = sCode + "   sText = Field_GetSelection('(L) Script' of window MBS_Debugger_Setup of form MBS_Debugger_Setup, iStartPos, iLength);";

                        if (cMiveRia.iForceSelectionStart > 0)
                        {
                            sCode = sCode + "   bResult = Field_SetSelection('(L) Script' of window MBS_Debugger_Setup of form MBS_Debugger_Setup, iStartPos + " + cMiveRia.iForceSelectionStart.ToString() + ", " + cMiveRia.iForceSelectionLength.ToString() + ");";
                        }
                        else
                        {
                            sCode = sCode + "   bResult = Field_SetSelection('(L) Script' of window MBS_Debugger_Setup of form MBS_Debugger_Setup, iStartPos + " + (sText.Length - iLengthDoubleInvertedCommas).ToString() + ", 0);";
                        }

                        // Closes the if/elseif chain opened above. Without it the background
                        // script would not compile, and the failure would appear only in the event
                        // log.
                        sCode = sCode + "end if; ";

                    }

                    // Runs on a BackgroundWorker, so this timer thread does not wait for the
                    // client. Errors reach only the event log.
                    ExecuteSanscriptBackground(sCode);
                    // Runs synchronously on this thread, so the text before the caret is read and
                    // sent through SetKeyBuffer as part of the same request.
                    GetCharsBeforeCaretInt();


                }
                else
                {
                    // Reached only if the client became hidden between the check above and here.
                    // The reference is released so the next call reconnects.
                    DisposeDexComObject();
                }
            }
            catch (Exception e)
            {
                // Any COM failure drops the connection; the next entry point creates a fresh one
                // in InitializeDexConnection.
                cMiveRia.cEventLog.LogEvent("COM: " + e.ToString());
                DisposeDexComObject();
            }
        }

        /// <summary>
        /// True when at least one process named Dynamics is running; no COM call is made.
        /// </summary>
        public bool IsGPProcessRunning()
        {
            // Matches by process name only, so any process with that name counts.
            System.Diagnostics.Process[] p = System.Diagnostics.Process.GetProcessesByName("Dynamics");

            if (p == null)
            {
                return false;
            }

            if (p.Length == 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// True when the active process text ends with Runtime Execute or Support Debugging Tool
        /// Setup, or when IsDexScriptEditorFocused finds the Dexterity editor. The suffix tests run
        /// first, so the window walk happens only when both fail.
        /// </summary>
        public bool IsAnyScriptEditorFocused()
        {
            string sProcess = "";

            // The active process text is the only input to the suffix tests.
            cCaretPosition.GetActiveProcess(out sProcess);

            if (!sProcess.EndsWith("Runtime Execute") && !sProcess.EndsWith("Support Debugging Tool Setup") && !this.IsDexScriptEditorFocused())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Inspects window handles through the user32 calls exposed on MiveRia. The foreground
        /// title must contain Dexterity; then its children are walked to find one titled the same
        /// as the foreground window; that child's first child must have Script Editor in its title.
        /// </summary>
        public bool IsDexScriptEditorFocused()
        {
            IntPtr hWnd, hWndlast;
            string lastTitle = "";
            string sTitle = "";

            hWnd = MiveRia.GetForegroundWindow();

            // Titles are read into 256-character buffers, so a longer title is cut and the
            // Contains tests see only its first part.
            StringBuilder sbTitle = new StringBuilder(256);
            MiveRia.GetWindowText((int)hWnd, sbTitle, 256);

            // Any foreground window without Dexterity in its title, including windows of other
            // applications, ends the check with false.
            if (!sbTitle.ToString().Contains("Dexterity"))
            {
                return false;
            }

            lastTitle = sbTitle.ToString();

            // Starts at the first child. The loop advances before comparing, so the title of this
            // first child is never checked.
            hWndlast = MiveRia.GetWindow((int)hWnd, 5u); // GW_CHILD

            // Walks siblings with GW_HWNDNEXT until one has the same title as the foreground
            // window, or until the chain runs out and GetWindow returns zero.
            while (hWndlast != IntPtr.Zero && sTitle != lastTitle)
            {
                hWndlast = MiveRia.GetWindow((int)hWndlast, 2u); // GW_HWNDNEXT
                sbTitle = new StringBuilder(256);
                MiveRia.GetWindowText((int)hWndlast, sbTitle, 256);
                sTitle = sbTitle.ToString();
            }
            // we reached the last window in our list
            if (hWndlast == IntPtr.Zero)
            {
                return false;
            }

            // Descends one more level: the Script Editor title is looked for on the first child of
            // the matching window, not on the window itself.
            hWndlast = MiveRia.GetWindow((int)hWndlast, 5u); // GW_CHILD

            sbTitle = new StringBuilder(256);
            MiveRia.GetWindowText((int)hWndlast, sbTitle, 256);

            // A substring test, so any title that contains Script Editor passes.
            if (sbTitle.ToString().Contains("Script Editor"))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The same check as IsGPProcessRunning, for processes named Dex.
        /// </summary>
        public bool IsDexProcessRunning()
        {
            System.Diagnostics.Process[] p = System.Diagnostics.Process.GetProcessesByName("Dex");

            if (p == null)
            {
                return false;
            }

            if (p.Length == 0)
            {
                return false;
            }

            return true;
        }

        public void RegisterCallbackTriggers()
        {
        }

        /// <summary>
        /// Order matters: the key buffer is refreshed first and the open/focused state second, both
        /// on the timer's thread-pool thread.
        /// </summary>
        private void cGetCharsBeforeCaretTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            GetCharsBeforeCaretInt();
            this.CheckIfScriptWindowOpen(cMiveRia);
        }

        /// <summary>
        /// Skips the client entirely when no script editor is in the foreground, which avoids a COM
        /// round trip while another window is active. Otherwise it schedules the read on the 1 ms
        /// one-shot timer.
        /// </summary>
        public void GetCharsBeforeCaret()
        {
            if (!this.IsAnyScriptEditorFocused())
            {
                return;
            }

            cGetCharsBeforeCaretTimer.AutoReset = false;
            cGetCharsBeforeCaretTimer.Start();
        }

        /// <summary>
        /// Reports to the parameter handler whether an editable script field is open and focused by
        /// sending 1 or 0 through SetScriptWindowOpenClosed. Nothing is returned here; the script
        /// runs in the background.
        /// </summary>
        public void CheckIfScriptWindowOpen(MiveRia pMiveRia)
        {
            string
                sCode;

            // No check runs while resources load, because that extraction holds DynamicsAccessLock
            // for its whole run.
            if (bBusyLoadingResources)
            {
                return;
            }

            try
            {
                InitializeDexConnection();
                if (cDynamics == null) { return; }
                if (!cDynamics.Visible) { return; }
            }
            catch (Exception e)
            {
                cMiveRia.cEventLog.LogEvent("CheckIfScriptWindowOpen:DexInit: " + e.ToString());
            }

            try
            {
                // Checked again here because the connect block's catch lets execution continue
                // with whatever state remains.
                if (cDynamics.Visible)
                {

                    sCode = "local string sText;";
                    sCode = sCode + "local integer iStartPos;";
                    sCode = sCode + "local integer iLength;";
                    sCode = sCode + "local boolean bResult;";
                    // Defaults to open and focused. Each branch below only writes 0, so 1 reaches
                    // the handler only when every test passed.
                    sCode = sCode + "sText = \"1\"; ";

                    if (AreWeTalkingToDexterity(cDynamics))
                    {
                        sCode = sCode + "if not isopen(window Script_Res of form Script_Res) then ";
                        sCode = sCode + "   sText = \"0\"; ";
                        // FIELD_PROP_FOCUS asks whether the script source field itself has focus,
                        // so an open editor with focus elsewhere is reported as 0.
                        sCode = sCode + "elseif not Field_GetBooleanProperty('Script Source' of window Script_Res of form Script_Res, FIELD_PROP_FOCUS) then ";
                        sCode = sCode + "   sText = \"0\"; ";
                        sCode = sCode + "end if;";
                    }
                    // use the run-time tester
                    else
                    {

                        // The same product switch as in the insertion path, made before the MBS_
                        // window names are compiled.
                        cDynamics.CurrentProductID = 5261;


                        // GP 2013 Support Debugger
                        sCode = sCode + "if isopen(window MBS_Runtime_Execute of form MBS_Runtime_Execute) then ";
                        sCode = sCode + "   if not Field_GetBooleanProperty('(L) Execute Code' of window MBS_Runtime_Execute of form MBS_Runtime_Execute, FIELD_PROP_FOCUS) then ";
                        sCode = sCode + "       sText = \"0\"; ";
                        sCode = sCode + "   end if; ";

                        // GP 2010 Support Debugger
                        sCode = sCode + "elseif isopen(window MBS_Debugger_Setup of form MBS_Debugger_Setup) then ";
                        sCode = sCode + "   if not Field_GetBooleanProperty('(L) Script' of window MBS_Debugger_Setup of form MBS_Debugger_Setup, FIELD_PROP_FOCUS) then ";
                        sCode = sCode + "       sText = \"0\"; ";
                        sCode = sCode + "   end if; ";

                        // When neither MBS_ window is open, 0 is reported as well.
                        sCode = sCode + "else ";
                        sCode = sCode + "   sText = \"0\"; ";
                        sCode = sCode + "end if;";
                    }


                    // The window tests run on the client side, so a closed Script_Res still
                    // produces a callback with 0 instead of aborting the script.
                    sCode = sCode + "bResult = OLE_RunMethod(\"SetScriptWindowOpenClosed\", sText); ";

                    // Fire-and-forget: a compile failure is only logged, and the handler then
                    // receives no callback.
                    ExecuteSanscriptBackground(sCode);

                }
                else
                {
                    // A hidden client is treated as gone and its reference is released.
                    DisposeDexComObject();
                }

            }
            catch (Exception e)
            {
                cMiveRia.cEventLog.LogEvent("COM: " + e.ToString());
                DisposeDexComObject();
            }

        }

        /// <summary>
        /// Sends up to 255 characters before the caret to the handler through SetKeyBuffer. Unlike
        /// insertion and the window check, it runs synchronously through ExecuteSanscript so that
        /// the compile error text can be inspected.
        /// </summary>
        private void GetCharsBeforeCaretInt()
        {
            string
                sError,
                sCode,
                sProcess;

            cCaretPosition.GetActiveProcess(out sProcess);

            // Returns while a resource refresh holds the connection, which also keeps the timer
            // thread from waiting on that long script.
            if (bBusyLoadingResources)
            {
                return;
            }

            try
            {
                InitializeDexConnection();
                if (cDynamics == null) { return; }
                // Returns quietly when no visible client is reachable.
                if (!cDynamics.Visible) { return; }
            }
            catch (Exception e)
            {
                cMiveRia.cEventLog.LogEvent("GetCharsBeforeCaretInt:DexInit: " + e.ToString());
            }

            try
            {
                if (cDynamics.Visible)
                {

                    sCode = "local string sText;";
                    sCode = sCode + "local integer iStartPos;";
                    sCode = sCode + "local integer iLength;";
                    sCode = sCode + "local boolean bResult;";


                    // Dexterity is probed first; the MBS_ branch is built only when the probe
                    // fails and the flag has not been cleared.
                    if (AreWeTalkingToDexterity(cDynamics))
                    {
                        // Unlike CheckIfScriptWindowOpen, a closed editor aborts the script and
                        // the handler receives no SetKeyBuffer call.
                        sCode = sCode + "if not isopen(window Script_Res of form Script_Res) then abort script; end if; ";
                        sCode = sCode + "sText = Field_GetSelection('Script Source' of window Script_Res of form Script_Res, iStartPos, iLength); ";

                        // Limits the read to 255 characters before the caret. With the caret at
                        // 10, iLength becomes 9 and the read covers characters 1 to 9; at 300,
                        // iLength is 255 and the read covers 45 to 299. At 1 the length is 0, so
                        // an empty string is sent.
                        sCode = sCode + "if iStartPos > 254 then ";
                        sCode = sCode + "   iLength = 255; ";
                        sCode = sCode + "else ";
                        sCode = sCode + "   iLength = iStartPos - 1; ";
                        sCode = sCode + "end if; ";

                        // substring works on the field's whole text and ends just before
                        // iStartPos, so nothing at or after the caret is included.
                        sCode = sCode + "sText = substring('Script Source' of window Script_Res of form Script_Res, iStartPos - iLength, iLength); ";

                        // The handler receives this text as its key buffer; no value comes back to
                        // C#.
                        sCode = sCode + "bResult = OLE_RunMethod(\"SetKeyBuffer\", sText); ";
                    }
                    else if (bSupportDebuggingToolLoaded)
                    {

                        // Reached only while bSupportDebuggingToolLoaded is true and the Dexterity
                        // probe failed.
                        cDynamics.CurrentProductID = 5261;


                        // GP 2013 Support Debugger
                        sCode = sCode + "if isopen(window MBS_Runtime_Execute of form MBS_Runtime_Execute) then ";
                        sCode = sCode + "   sText = Field_GetSelection('(L) Execute Code' of window MBS_Runtime_Execute of form MBS_Runtime_Execute, iStartPos, iLength); ";
                        // The same 255-character window as in the Dexterity branch, applied to the
                        // '(L) Execute Code' field.
                        sCode = sCode + "   if iStartPos > 254 then ";
                        sCode = sCode + "       iLength = 255; ";
                        sCode = sCode + "   else ";
                        sCode = sCode + "       iLength = iStartPos - 1; ";
                        sCode = sCode + "   end if; ";
                        sCode = sCode + "   sText = substring('(L) Execute Code' of window MBS_Runtime_Execute of form MBS_Runtime_Execute, iStartPos - iLength, iLength); ";

                        // GP 2010 Support Debugger
                        sCode = sCode + "elseif isopen(window MBS_Debugger_Setup of form MBS_Debugger_Setup) then ";
                        // The same read against the '(L) Script' field of MBS_Debugger_Setup.
                        sCode = sCode + "   sText = Field_GetSelection('(L) Script' of window MBS_Debugger_Setup of form MBS_Debugger_Setup, iStartPos, iLength); ";
                        sCode = sCode + "   if iStartPos > 254 then ";
                        sCode = sCode + "       iLength = 255; ";
                        sCode = sCode + "   else ";
                        sCode = sCode + "       iLength = iStartPos - 1; ";
                        sCode = sCode + "   end if; ";
                        sCode = sCode + "   sText = substring('(L) Script' of window MBS_Debugger_Setup of form MBS_Debugger_Setup, iStartPos - iLength, iLength); ";

                        sCode = sCode + "end if; ";

                        // A single SetKeyBuffer call serves both windows; when neither is open,
                        // sText is never assigned in this script before it is sent.
                        sCode = sCode + "bResult = OLE_RunMethod(\"SetKeyBuffer\", sText); ";
                    }

                    // When neither branch was built, sCode only declares locals and the script
                    // does nothing.
                    if (ExecuteSanscript(sCode, out sError) != 0)
                    {
                        // Only this exact compile message turns off the MBS_ path; any other error
                        // is shown in a message box as it is.
                        if (sError == "Unknown Identifier 'MBS_Runtime_Execute'.")
                        {
                            bSupportDebuggingToolLoaded = false;
                            // The connection is dropped so the next call reconnects with the flag
                            // already cleared.
                            DisposeDexComObject();
                            // This message box and the one below are shown from the timer's
                            // thread-pool thread, not the UI thread.
                            MessageBox.Show("MiveRia Error while communicating with GP: Support Debugging Tool has not been installed", "MiveRia Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            // Support Debugging Tool not installed
                            return;
                        }

                        MessageBox.Show(sError);
                    }


                }
                else
                {
                    // A hidden client is treated as gone and its reference is released.
                    DisposeDexComObject();
                }
            }
            catch (Exception e)
            {
                cMiveRia.cEventLog.LogEvent("COM: " + e.ToString());
                DisposeDexComObject();
            }

        }


        /// <summary>
        /// Fills LocalNames from the declaration lines of the script text. The text is cut at each
        /// carriage return, and a line counts only when it starts, without indentation, with
        /// function returns, local, inout, in or out in any letter case. The last identifier before
        /// the line's first semicolon is kept, once per name.
        /// </summary>
        private void InterpretDexScript(string sScriptSource)
        {
            string
                sLine,
                sLocal;

            sLine = sScriptSource;
            // Cleared before the guards, so null, short or semicolon-free input leaves LocalNames
            // empty rather than holding names from an earlier script.
            LocalNames.Clear();

            // The null guard comes after sLine is assigned, so a null script leaves LocalNames
            // empty without reaching the scan.
            if (sScriptSource == null) { return; }
            if (sScriptSource.Length < 5) { return; }
            // Text without any semicolon holds no declarations the scan would accept.
            if (sLine.IndexOf(';') < 0) { return; }

            try
            {


                // Stops as soon as the remaining text holds no semicolon, so lines after the last
                // semicolon are never looked at.
                while (sLine.IndexOf(';') >= 0)
                {
                    // Remaining text without a carriage return is left unread, even if it contains
                    // a semicolon.
                    if (sLine.IndexOf("\r") < 0)
                    {
                        return;
                    }
                    // sLocal is the text up to the next carriage return; sLine continues one
                    // character after it.
                    sLocal = sLine.Substring(0, sLine.IndexOf("\r"));
                    if (sLine.Length >= sLine.IndexOf("\r"))
                    {
                        sLine = sLine.Substring(sLine.IndexOf("\r") + 1);
                    }
                    else
                    {
                        sLine = "";
                    }

                    string sLineIdentifier = "";

                    // Each prefix is matched at position 0 and cut by its exact length: function
                    // returns is 17 characters, local and inout 6, in 3 and out 4. For local
                    // integer iCount; the remainder integer iCount; yields iCount.
                    if (sLocal.ToLower().IndexOf("function returns ") == 0)
                    {
                        // Only function returns followed by a space matches; the remainder is
                        // treated like a declaration.
                        sLocal = sLocal.Substring(17);
                        sLineIdentifier = GetLastIdentifierInString(sLocal);
                    }
                    else if (sLocal.ToLower().IndexOf("local ") == 0)
                    {
                        // The remainder holds the type and the name, and GetLastIdentifierInString
                        // keeps the last word.
                        sLocal = sLocal.Substring(6);
                        sLineIdentifier = GetLastIdentifierInString(sLocal);
                    }
                    else if (sLocal.ToLower().IndexOf("inout ") == 0)
                    {
                        sLocal = sLocal.Substring(6);
                        sLineIdentifier = GetLastIdentifierInString(sLocal);
                    }
                    else if (sLocal.ToLower().IndexOf("in ") == 0)
                    {
                        sLocal = sLocal.Substring(3);
                        sLineIdentifier = GetLastIdentifierInString(sLocal);
                    }
                    else if (sLocal.ToLower().IndexOf("out ") == 0)
                    {
                        sLocal = sLocal.Substring(4);
                        sLineIdentifier = GetLastIdentifierInString(sLocal);
                    }

                    // Empty results and names already listed are skipped, so a name declared twice
                    // appears once. The comparison is case-sensitive, so iCount and ICOUNT are
                    // both kept.
                    if (sLineIdentifier != "" && !LocalNames.Contains(sLineIdentifier))
                    {
                        LocalNames.Add(sLineIdentifier);
                    }

                }
            }
            catch (Exception e)
            {
                // A parse error ends the scan; names found up to that point stay in LocalNames.
                cMiveRia.cEventLog.LogEvent("InterpretDexScript: " + e.ToString());
            }
        }

        /// <summary>
        /// Streams the text of the active script field back in 200-character chunks through
        /// AddCode, then calls ScriptSourceExtractCompleted on the handler. The script runs in the
        /// background, so this method returns before any text arrives.
        /// </summary>
        internal void ExtractScriptSourceFromDexterity()
        {
            string
                sSanCode;

            try
            {
                // A connection failure is only logged; a missing object then surfaces as an
                // exception in the next block, which logs it and releases the connection.
                InitializeDexConnection();
            }
            catch (Exception e)
            {
                cMiveRia.cEventLog.LogEvent("ExtractScriptSourceFromDexterity: " + e.ToString());
            }

            try
            {
                // if the app isn't visible, its gone (all the way to /DEV/NULL)
                if (cDynamics.Visible)
                {

                    // The probe decides between reading Script_Res and reading the MBS_ windows.
                    if (AreWeTalkingToDexterity(cDynamics))
                    {

                        sSanCode = "local string l_Pathname1;";
                        sSanCode = sSanCode + "local integer l_File_ID1;";
                        sSanCode = sSanCode + "local text l_Text1;";
                        sSanCode = sSanCode + "local boolean bResult;";
                        sSanCode = sSanCode + "local text tScript;";
                        sSanCode = sSanCode + "local string sText;";
                        sSanCode = sSanCode + "local integer iPos;";
                        sSanCode = sSanCode + "if not isopen(window Script_Res of form Script_Res) then abort script; end if;";
                        // The whole field is copied into a text local before it is split into
                        // chunks.
                        sSanCode = sSanCode + "tScript = 'Script Source' of window Script_Res of form Script_Res;";
                        sSanCode = sSanCode + "iPos = 1;";
                        // Chunks are taken while iPos is below the length. For 450 characters: 1
                        // to 200, then 201 to 400, then the else branch takes 401 to 450 and sets
                        // iPos to 450, which ends the loop. When the length minus 200 equals iPos,
                        // the else branch sends one 201-character chunk. A script of 0 or 1
                        // characters sends no chunk.
                        sSanCode = sSanCode + "while iPos < length(tScript) do ";
                        sSanCode = sSanCode + "   if length(tScript) - 200 > iPos then ";
                        sSanCode = sSanCode + "       sText = substring(tScript, iPos, 200);";
                        sSanCode = sSanCode + "       bResult = OLE_RunMethod(\"AddCode\", sText);";
                        sSanCode = sSanCode + "       iPos = iPos + 200;";
                        sSanCode = sSanCode + "   else ";
                        sSanCode = sSanCode + "       sText = substring(tScript, iPos, length(tScript) - iPos + 1);";
                        sSanCode = sSanCode + "       bResult = OLE_RunMethod(\"AddCode\", sText);";
                        sSanCode = sSanCode + "       iPos = length(tScript);";
                        sSanCode = sSanCode + "   end if;";
                        sSanCode = sSanCode + "end while;";
                        // Sent after the loop ends, carrying the last chunk again as its argument.
                        sSanCode = sSanCode + "bResult = OLE_RunMethod(\"ScriptSourceExtractCompleted\", sText); ";



                    }
                    else
                    {

                        // Sets the product context before the MBS_ window names are compiled.
                        cDynamics.CurrentProductID = 5261;

                        sSanCode = "local string l_Pathname1;";
                        sSanCode = sSanCode + "local integer l_File_ID1;";
                        sSanCode = sSanCode + "local text l_Text1;";
                        sSanCode = sSanCode + "local boolean bResult;";
                        sSanCode = sSanCode + "local text tScript;";
                        sSanCode = sSanCode + "local string sText;";
                        sSanCode = sSanCode + "local integer iPos;";

                        // GP 2013 Support Debugger
                        sSanCode = sSanCode + "if isopen(window MBS_Runtime_Execute of form MBS_Runtime_Execute) then ";
                        sSanCode = sSanCode + "   tScript = '(L) Execute Code' of window MBS_Runtime_Execute of form MBS_Runtime_Execute; ";

                        // GP 2010 Support Debugger
                        sSanCode = sSanCode + "elseif isopen(window MBS_Debugger_Setup of form MBS_Debugger_Setup) then ";
                        sSanCode = sSanCode + "   tScript = '(L) Script' of window MBS_Debugger_Setup of form MBS_Debugger_Setup; ";

                        // If neither window is open, tScript stays empty, the loop does not run,
                        // and the completion call is still made.
                        sSanCode = sSanCode + "end if; ";

                        sSanCode = sSanCode + "iPos = 1; ";

                        sSanCode = sSanCode + "while iPos < length(tScript) do ";
                        sSanCode = sSanCode + "   if length(tScript) - 200 > iPos then ";
                        sSanCode = sSanCode + "       sText = substring(tScript, iPos, 200); ";
                        sSanCode = sSanCode + "       bResult = OLE_RunMethod(\"AddCode\", sText); ";
                        sSanCode = sSanCode + "       iPos = iPos + 200; ";
                        sSanCode = sSanCode + "   else ";
                        sSanCode = sSanCode + "       sText = substring(tScript, iPos, length(tScript) - iPos + 1); ";
                        sSanCode = sSanCode + "       bResult = OLE_RunMethod(\"AddCode\", sText); ";
                        sSanCode = sSanCode + "       iPos = length(tScript); ";
                        sSanCode = sSanCode + "   end if;";
                        sSanCode = sSanCode + "end while;";

                        // The completion call follows the chunks here as well, so the handler is
                        // told the source is complete in both branches.
                        sSanCode = sSanCode + "bResult = OLE_RunMethod(\"ScriptSourceExtractCompleted\", sText); ";


                    }



                    // Runs on a BackgroundWorker under DynamicsAccessLock; compile errors reach
                    // only the event log.
                    ExecuteSanscriptBackground(sSanCode);
                }
                else
                {
                    // A hidden client is treated as gone and its reference is released.
                    DisposeDexComObject();
                }
            }
            catch (Exception e)
            {
                cMiveRia.cEventLog.LogEvent("COM: " + e.ToString());
                DisposeDexComObject();
            }
        }

        /// <summary>
        /// Type keywords offered for completion; a new list is built on each call.
        /// </summary>
        private List<string> GetInternalDataTypes()
        {
            List<string> result = new List<string>();

            result.Add("integer");
            result.Add("string");
            result.Add("boolean");
            result.Add("long");
            result.Add("currency");
            result.Add("text");
            result.Add("time");
            result.Add("date");
            result.Add("datetime");

            return result;
        }

        /// <summary>
        /// Statement keywords, including multi-word forms such as get first table, each kept as a
        /// single entry so they can be offered as one completion.
        /// </summary>
        private List<string> GetInternalCommands()
        {
            List<string> result = new List<string>();

            result.Add("range clear table");
            result.Add("range start table");
            result.Add("range end table");
            result.Add("clear table");
            result.Add("remove range table");
            result.Add("remove table");
            result.Add("get table");
            result.Add("get first table");
            result.Add("get next table");
            result.Add("get prev table");
            result.Add("get last table");
            result.Add("save table");
            result.Add("function returns");
            result.Add("abort close");
            result.Add("abort script");
            result.Add("add item");
            result.Add("assert");
            result.Add("assign");
            result.Add("beep");
            result.Add("begingroup");
            result.Add("call");
            result.Add("call sproc");
            result.Add("call with name");
            result.Add("case");
            result.Add("change");
            result.Add("change item");
            result.Add("check command");
            result.Add("check command");
            result.Add("check error");
            result.Add("check field");
            result.Add("check menu");
            result.Add("clear changes");
            result.Add("clear field");
            result.Add("clear force change");
            result.Add("clear form");
            result.Add("clear window");
            result.Add("close application");
            result.Add("close form");
            result.Add("close palettes");
            result.Add("close table");
            result.Add("close window");
            result.Add("close windows");
            result.Add("continue");
            result.Add("copy from field");
            result.Add("copy from table");
            result.Add("copy from window");
            result.Add("copy to table");
            result.Add("debug");
            result.Add("debugger stop");
            result.Add("decrement");
            result.Add("default form to");
            result.Add("default roundmode to");
            result.Add("default window to");
            result.Add("delete item");
            result.Add("delete line");
            result.Add("delete table");
            result.Add("disable command");
            result.Add("disable field");
            result.Add("disable item");
            result.Add("disable menu");
            result.Add("edit table");
            result.Add("enable command");
            result.Add("enable field");
            result.Add("enable item");
            result.Add("enable menu");
            result.Add("end case");
            result.Add("end for");
            result.Add("end if");
            result.Add("end try");
            result.Add("end while");
            result.Add("endgroup");
            result.Add("error");
            result.Add("exit");
            result.Add("expand window");
            result.Add("extern");
            result.Add("fill");
            result.Add("fill table");
            result.Add("fill window");
            result.Add("focus");
            result.Add("for");
            result.Add("force change");
            result.Add("force changes");
            result.Add("hide command");
            result.Add("hide field");
            result.Add("hide menu");
            result.Add("hide window");
            result.Add("if");
            result.Add("import");
            result.Add("increment");
            result.Add("insert item");
            result.Add("insert line");
            result.Add("lock");
            result.Add("move field");
            result.Add("move window");
            result.Add("open form");
            result.Add("open form with name");
            result.Add("open table");
            result.Add("open window");
            result.Add("override component");
            result.Add("override field");
            result.Add("range copy");
            result.Add("range where");
            result.Add("redraw");
            result.Add("reject record");
            result.Add("reject script");
            result.Add("release table");
            result.Add("repeat");
            result.Add("resize field");
            result.Add("resize window");
            result.Add("restart field");
            result.Add("restart form");
            result.Add("restart script");
            result.Add("restart try");
            result.Add("restart window");
            result.Add("return");
            result.Add("run application");
            result.Add("run command");
            result.Add("run macro");
            result.Add("run report");
            result.Add("run report with name");
            result.Add("run script");
            result.Add("run script delayed");
            result.Add("save table");
            result.Add("set");
            result.Add("set precision of");
            result.Add("set title of window to");
            result.Add("show command");
            result.Add("show field");
            result.Add("show menu");
            result.Add("show window");
            result.Add("substitute");
            result.Add("sum range");
            result.Add("system");
            result.Add("this");
            result.Add("throw");
            result.Add("throw system exception for table");
            result.Add("transaction begin");
            result.Add("transaction commit");
            result.Add("transaction rollback");
            result.Add("try");
            result.Add("uncheck command");
            result.Add("uncheck field");
            result.Add("uncheck menu");
            result.Add("unlock");
            result.Add("until");
            result.Add("warning");
            result.Add("while");
            result.Add("local");
            result.Add("in");
            result.Add("out");
            result.Add("inout");
            result.Add("else");
            result.Add("elseif");

            return result;
        }

        /// <summary>
        /// Built-in function names: lowercase core functions first, then the Prefix_Name library
        /// functions, kept with their capitals.
        /// </summary>
        private List<string> GetInternalFunctionNames()
        {
            List<string> result = new List<string>();

            result.Add("currencydecimals");
            result.Add("format");
            result.Add("precision");
            result.Add("round");
            result.Add("scale");
            result.Add("truncate");
            result.Add("addmonth");
            result.Add("day");
            result.Add("dow");
            result.Add("eom");
            result.Add("mkdate");
            result.Add("month");
            result.Add("setdate");
            result.Add("sysdate");
            result.Add("year");
            result.Add("editexisting");
            result.Add("err");
            result.Add("naterr");
            result.Add("arraysize");
            result.Add("changed");
            result.Add("checkedfield");
            result.Add("countitems");
            result.Add("currentcomponent");
            result.Add("datatype");
            result.Add("diff");
            result.Add("empty");
            result.Add("filled");
            result.Add("finddata");
            result.Add("finditem");
            result.Add("itemdata");
            result.Add("itemname");
            result.Add("length");
            result.Add("old");
            result.Add("getfile");
            result.Add("savefile");
            result.Add("isopen");
            result.Add("required");
            result.Add("checkedmenu");
            result.Add("ask");
            result.Add("getmsg");
            result.Add("getstring");
            result.Add("abs");
            result.Add("bitclear");
            result.Add("bitset");
            result.Add("bittest");
            result.Add("hex");
            result.Add("max");
            result.Add("min");
            result.Add("str");
            result.Add("value");
            result.Add("resourceid");
            result.Add("technicalname");
            result.Add("execute");
            result.Add("ascii");
            result.Add("char");
            result.Add("isalpha");
            result.Add("length");
            result.Add("lower");
            result.Add("pad");
            result.Add("pos");
            result.Add("replace");
            result.Add("substring");
            result.Add("trim");
            result.Add("upper");
            result.Add("value");
            result.Add("physicalname");
            result.Add("systime");
            result.Add("countrecords");
            result.Add("keynumber");
            result.Add("hour");
            result.Add("minute");
            result.Add("second");
            result.Add("mktime");
            result.Add("havetransactions");
            result.Add("anonymous");
            result.Add("column");
            result.Add("required");
            result.Add("table");
            result.Add("window");
            result.Add("Activity_GetBackgroundStatus");
            result.Add("Activity_GetExitMode");
            result.Add("Activity_GetResourceName");
            result.Add("AutoComplete_AddStringValue");
            result.Add("AutoComplete_RemoveAllData");
            result.Add("AutoComplete_RemoveFieldData");
            result.Add("AutoComplete_RemoveStringValue");
            result.Add("AutoComplete_SetMode");
            result.Add("AutoComplete_SetOptions");
            result.Add("Color_ConvertNameToValue");
            result.Add("Color_ConvertRGBToValue");
            result.Add("Color_ConvertValueToName");
            result.Add("Color_ConvertValueToRGB");
            result.Add("Color_GetFromDialog");
            result.Add("Color_ResetSystemColor");
            result.Add("Color_SetSystemColor");
            result.Add("COM_AttachEventHandler");
            result.Add("COM_CreateObject");
            result.Add("COM_DetachEventHandler");
            result.Add("COM_GetObject");
            result.Add("COM_RegisterRunningObject");
            result.Add("COM_RevokeRunningObject");
            result.Add("Command_Execute");
            result.Add("Command_GetAccelerator");
            result.Add("Command_GetBooleanProperty");
            result.Add("Command_GetIDs");
            result.Add("Command_GetImageProperty");
            result.Add("Command_GetNamedProperty");
            result.Add("Command_GetStringProperty");
            result.Add("Command_GetTag");
            result.Add("Command_GetType");
            result.Add("Command_Reset");
            result.Add("Command_SetAccelerator");
            result.Add("Command_SetBooleanProperty");
            result.Add("Command_SetImageProperty");
            result.Add("Command_SetNamedProperty");
            result.Add("Command_SetStringProperty");
            result.Add("CommandBar_Create");
            result.Add("CommandBar_Destroy");
            result.Add("CommandBar_GetPosition");
            result.Add("CommandList_Add");
            result.Add("CommandList_FindCommand");
            result.Add("CommandList_GetCommandByPosition");
            result.Add("CommandList_NumCommands");
            result.Add("CommandList_Remove");
            result.Add("CommandList_RemoveAll");
            result.Add("CommandList_RemoveCommandByPosition");
            result.Add("Currency_GetDecimalSymbol");
            result.Add("Currency_GetLeadingSymbol");
            result.Add("Currency_GetLeadingZero");
            result.Add("Currency_GetNativeSymbol");
            result.Add("Currency_GetNegativeAfterValue");
            result.Add("Currency_GetNegativeBeforeSymbol");
            result.Add("Currency_GetNegativeParens");
            result.Add("Currency_GetNegativeSymbol");
            result.Add("Currency_GetNumberOfDecimals");
            result.Add("Currency_GetSymbol");
            result.Add("Currency_GetThousandsSymbol");
            result.Add("Currency_SetDecimalSymbol");
            result.Add("Currency_SetLeadingSymbol");
            result.Add("Currency_SetLeadingZero");
            result.Add("Currency_SetNegativeAfterValue");
            result.Add("Currency_SetNegativeBeforeSymbol");
            result.Add("Currency_SetNegativeParens");
            result.Add("Currency_SetNegativeSymbol");
            result.Add("Currency_SetNumberOfDecimals");
            result.Add("Currency_SetSymbol");
            result.Add("Currency_SetThousandsSymbol");
            result.Add("Defaults_Read");
            result.Add("Defaults_ReadColor");
            result.Add("Defaults_Write");
            result.Add("DexObject_AddMethod");
            result.Add("DexObject_AddProperty");
            result.Add("DexObject_Create");
            result.Add("Dict_CountCustomResource");
            result.Add("Dict_GetCustomResourceInfo");
            result.Add("Dict_GetName");
            result.Add("Dict_GetPathname");
            result.Add("Dict_LockCustom");
            result.Add("Dict_UnlockCustom");
            result.Add("Dict_UpdateFormsDictionary");
            result.Add("Dict_UpdateReportsDictionary");
            result.Add("Exception_Class");
            result.Add("Exception_ClassName");
            result.Add("Exception_Message");
            result.Add("Exception_Product");
            result.Add("Exception_SubClass");
            result.Add("Exception_SubClassName");
            result.Add("Field_BDLAddToSubmenu");
            result.Add("Field_BDLCreateSubmenu");
            result.Add("Field_GetBooleanProperty");
            result.Add("Field_GetCaption");
            result.Add("Field_GetColor");
            result.Add("Field_GetFont");
            result.Add("Field_GetImage");
            result.Add("Field_GetInsertPosFromVisualPos");
            result.Add("Field_GetIntegerProperty");
            result.Add("Field_GetPosition");
            result.Add("Field_GetRequiredStatus");
            result.Add("Field_GetSelection");
            result.Add("Field_GetSize");
            result.Add("Field_GetStringProperty");
            result.Add("Field_GetToolTip");
            result.Add("Field_GetVisualPosFromInsertPos");
            result.Add("Field_InsertStringInText");
            result.Add("Field_MarkListItems");
            result.Add("Field_ParseText");
            result.Add("Field_SetAltLineColor");
            result.Add("Field_SetBackColor");
            result.Add("Field_SetBooleanProperty");
            result.Add("Field_SetCaption");
            result.Add("Field_SetCustomPromptFormat");
            result.Add("Field_SetFont");
            result.Add("Field_SetFontColor");
            result.Add("Field_SetFontSize");
            result.Add("Field_SetFontStyle");
            result.Add("Field_SetImage");
            result.Add("Field_SetIntegerProperty");
            result.Add("Field_SetPattern");
            result.Add("Field_SetPatternColor");
            result.Add("Field_SetRequiredFormat");
            result.Add("Field_SetRequiredStatus");
            result.Add("Field_SetSelection");
            result.Add("Field_SetStringProperty");
            result.Add("Field_SetToolTip");
            result.Add("Field_SetZoomFormat");
            result.Add("File_Count");
            result.Add("File_Delete");
            result.Add("File_GetSize");
            result.Add("File_GetTempDirectory");
            result.Add("File_Probe");
            result.Add("FileList_Add");
            result.Add("FileList_Count");
            result.Add("FileList_Create");
            result.Add("FileList_Destroy");
            result.Add("FileList_Get");
            result.Add("FileList_Remove");
            result.Add("FileList_ShowDialog");
            result.Add("FileType_CanAppend");
            result.Add("FileType_FillList");
            result.Add("FileType_GetExtension");
            result.Add("FileType_IsValid");
            result.Add("HelpPane_Create");
            result.Add("HelpPane_Destroy");
            result.Add("HelpPane_DisplayTopic");
            result.Add("HelpPane_GetWidth");
            result.Add("HelpPane_SetTitle");
            result.Add("HelpPane_SetWidth");
            result.Add("HelpPane_Show");
            result.Add("Import_CloseFile");
            result.Add("Import_GetNextField");
            result.Add("Import_GetNextRecord");
            result.Add("Import_OpenFile");
            result.Add("IP_GetIPName");
            result.Add("IP_GetIPNumber");
            result.Add("IP_PingDPS");
            result.Add("Launch_CountProds");
            result.Add("Launch_FillListWithProds");
            result.Add("Launch_GetFileInfo");
            result.Add("Launch_GetFileName");
            result.Add("Launch_GetProdID");
            result.Add("Launch_GetProdName");
            result.Add("Launch_GetProdPosition");
            result.Add("Launch_ParseFileFromPath");
            result.Add("Launch_ReadDictPath");
            result.Add("Launch_SelectDict");
            result.Add("Launch_SelectFile");
            result.Add("Launch_WriteDictPath");
            result.Add("ListView_ColumnAdd");
            result.Add("ListView_ColumnCount");
            result.Add("ListView_ColumnGetAlignment");
            result.Add("ListView_ColumnGetLabel");
            result.Add("ListView_ColumnGetPosition");
            result.Add("ListView_ColumnGetSubitem");
            result.Add("ListView_ColumnGetWidth");
            result.Add("ListView_ColumnRemove");
            result.Add("ListView_ColumnSetAlignment");
            result.Add("ListView_ColumnSetLabel");
            result.Add("ListView_ColumnSetPosition");
            result.Add("ListView_ColumnSetWidth");
            result.Add("ListView_GetClickItem");
            result.Add("ListView_GetSortColumn");
            result.Add("ListView_GetStringWidth");
            result.Add("ListView_GetView");
            result.Add("ListView_ItemAdd");
            result.Add("ListView_ItemCount");
            result.Add("ListView_ItemGetCurrencySubitem");
            result.Add("ListView_ItemGetData");
            result.Add("ListView_ItemGetDateSubitem");
            result.Add("ListView_ItemGetImage");
            result.Add("ListView_ItemGetIntSubitem");
            result.Add("ListView_ItemGetLabel");
            result.Add("ListView_ItemGetStateImage");
            result.Add("ListView_ItemGetSubitem");
            result.Add("ListView_ItemGetTimeSubitem");
            result.Add("ListView_ItemMakeVisible");
            result.Add("ListView_ItemRemove");
            result.Add("ListView_ItemSetCurrencySubitem");
            result.Add("ListView_ItemSetData");
            result.Add("ListView_ItemSetDateSubitem");
            result.Add("ListView_ItemSetImage");
            result.Add("ListView_ItemSetIntSubitem");
            result.Add("ListView_ItemSetLabel");
            result.Add("ListView_ItemSetStateImage");
            result.Add("ListView_ItemSetSubitem");
            result.Add("ListView_ItemSetTimeSubitem");
            result.Add("ListView_SelectionCount");
            result.Add("ListView_SelectionGet");
            result.Add("ListView_SelectionSet");
            result.Add("ListView_SetEmptyMessage");
            result.Add("ListView_SetSortColumn");
            result.Add("ListView_SetView");
            result.Add("ListView_Sort");
            result.Add("Login_AlterLogin");
            result.Add("Login_CreateLogin");
            result.Add("Login_DropLogin");
            result.Add("Login_ExitDataSource");
            result.Add("Login_GetDataSources");
            result.Add("Login_GetDBMSInfo");
            result.Add("Login_GetInfo");
            result.Add("Login_GetLoginSettings");
            result.Add("Login_LogIntoDataSource");
            result.Add("Login_LogIntoDataSourceEx");
            result.Add("Login_OpenDexDialog");
            result.Add("Login_VerifyInfo");
            result.Add("MAPI_AddAddress");
            result.Add("MAPI_CountAddresses");
            result.Add("MAPI_CreateAddressList");
            result.Add("MAPI_DestroyAddressList");
            result.Add("MAPI_DisplayDialog");
            result.Add("MAPI_GetAddress");
            result.Add("MAPI_IsLoggedOn");
            result.Add("MAPI_IsMailEnabled");
            result.Add("MAPI_LogOff");
            result.Add("MAPI_LogOn");
            result.Add("MAPI_ProfileGetAddress");
            result.Add("MAPI_PropertyListCount");
            result.Add("MAPI_PropertyListCreate");
            result.Add("MAPI_PropertyListDestroy");
            result.Add("MAPI_PropertyListGetValue");
            result.Add("MAPI_PropertyListGetValueByIndex");
            result.Add("MAPI_PropertyListSetValue");
            result.Add("MAPI_RemoveAddress");
            result.Add("MAPI_ResolveAddress");
            result.Add("MAPI_Send");
            result.Add("MAPI_SendDialog");
            result.Add("Menu_Invoke");
            result.Add("MenuBar_AddMenu");
            result.Add("MenuBar_RemoveAllMenus");
            result.Add("MenuBar_RemoveMenu");
            result.Add("OLE_CloseNote");
            result.Add("OLE_DeleteNote");
            result.Add("OLE_Exit");
            result.Add("OLE_IsNoteEnabled");
            result.Add("OLE_OpenNote");
            result.Add("OLE_SaveNote");
            result.Add("Path_ChangeDefault");
            result.Add("Path_CreateFolder");
            result.Add("Path_DoesExist");
            result.Add("Path_GetForApp");
            result.Add("Path_MakeGeneric");
            result.Add("Path_MakeNative");
            result.Add("Path_ParseFileFromPath");
            result.Add("Path_ParsePathFromPath");
            result.Add("Path_SelectPathname");
            result.Add("Printer_Define");
            result.Add("Printer_GetName");
            result.Add("Printer_SetDestination");
            result.Add("Registry_DeleteKey");
            result.Add("Registry_DeleteValue");
            result.Add("Registry_GetProtectedString");
            result.Add("Registry_GetValue");
            result.Add("Registry_SetKeyValue");
            result.Add("Registry_SetProtectedKeyString");
            result.Add("Report_Begin");
            result.Add("Report_DoubleLine");
            result.Add("Report_End");
            result.Add("Report_GetPageRemaining");
            result.Add("Report_GetPageSize");
            result.Add("Report_GetStringWidth");
            result.Add("Report_NewBand");
            result.Add("Report_NewPage");
            result.Add("Report_ReadyToRun");
            result.Add("Report_SetFont");
            result.Add("Report_SingleLine");
            result.Add("Report_WriteText");
            result.Add("Resource_EndSeriesFill");
            result.Add("Resource_FillSeriesList");
            result.Add("Resource_GetDisplayName");
            result.Add("Resource_GetID");
            result.Add("Resource_GetInfo");
            result.Add("Resource_GetNthResource");
            result.Add("Resource_GetResourceName");
            result.Add("Resource_GetSubResourceName");
            result.Add("Resource_StartSeriesFill");
            result.Add("Runtime_GetCPUType");
            result.Add("Runtime_GetCurrentProductID");
            result.Add("Runtime_GetModuleInfo");
            result.Add("Runtime_GetOSBuildInfo");
            result.Add("Runtime_GetOSInfo");
            result.Add("Runtime_GetVersionNum");
            result.Add("Runtime_SetAboutMenu");
            result.Add("Runtime_SetFieldEnterMode");
            result.Add("Runtime_SetIcon");
            result.Add("ScriptLog_Start");
            result.Add("ScriptLog_Stop");
            result.Add("ScriptProfile_Clear");
            result.Add("ScriptProfile_Save");
            result.Add("ScriptProfile_Start");
            result.Add("ScriptProfile_Stop");
            result.Add("Shell_DisplayNotification");
            result.Add("SQL_Clear");
            result.Add("SQL_Connect");
            result.Add("SQL_Execute");
            result.Add("SQL_FetchNext");
            result.Add("SQL_GetData");
            result.Add("SQL_GetError");
            result.Add("SQL_GetNextResults");
            result.Add("SQL_GetNumCols");
            result.Add("SQL_GetNumRows");
            result.Add("SQL_Terminate");
            result.Add("Table_AutoShrink");
            result.Add("Table_Compare");
            result.Add("Table_CopyShrinkRecords");
            result.Add("Table_CreateIndexes");
            result.Add("Table_CreateProcedures");
            result.Add("Table_DisableErrorChecks");
            result.Add("Table_DropProcedures");
            result.Add("Table_EndConversion");
            result.Add("Table_EndShrink");
            result.Add("Table_FillGroupList");
            result.Add("Table_FillList");
            result.Add("Table_FlushCache");
            result.Add("Table_GetAutoShrinkMode");
            result.Add("Table_GetDisplayName");
            result.Add("Table_GetFieldList");
            result.Add("Table_GetGroup");
            result.Add("Table_GetKeyFieldList");
            result.Add("Table_GetKeyInfo");
            result.Add("Table_GetKeyOption");
            result.Add("Table_GetNumberOfKeys");
            result.Add("Table_GetOSName");
            result.Add("Table_GetRangeKey");
            result.Add("Table_GetSeries");
            result.Add("Table_GetSQLErrorText");
            result.Add("Table_IsRangeSet");
            result.Add("Table_OpenAsTemp");
            result.Add("Table_OpenNewBuffer");
            result.Add("Table_RebuildIndexes");
            result.Add("Table_SetCreateMode");
            result.Add("Table_SetDBType");
            result.Add("Table_SetDeleteOptions");
            result.Add("Table_SetRefreshFlags ");
            result.Add("Table_StartConversion");
            result.Add("Table_StartShrink");
            result.Add("Table_Truncate");
            result.Add("Table_VerifyRecord");
            result.Add("TextFile_Close");
            result.Add("TextFile_Open");
            result.Add("TextFile_ReadLine");
            result.Add("TextFile_ReadText");
            result.Add("TextFile_WriteDOS");
            result.Add("TextFile_WriteLine");
            result.Add("TextFile_WriteText");
            result.Add("Timer_Sleep");
            result.Add("Tools_CloseDUOSTable");
            result.Add("Tools_DisableLoadBalancing");
            result.Add("Tools_EnableCommandMenus");
            result.Add("Tools_EnableCustomizationMaintenance");
            result.Add("Tools_EnableCustomizationStatus");
            result.Add("Tools_EnableImport");
            result.Add("Tools_EnableLoadBalancing");
            result.Add("Tools_EnableModifier");
            result.Add("Tools_EnableReportWriter");
            result.Add("Tools_GetTranLevel");
            result.Add("Tools_IsAppProcessServer");
            result.Add("Tools_IsScriptRemote");
            result.Add("Tools_OpenDUOSTable");
            result.Add("TreeView_AddNode");
            result.Add("TreeView_CollapseNode");
            result.Add("TreeView_CountChildren");
            result.Add("TreeView_CountNodes");
            result.Add("TreeView_ExpandNode");
            result.Add("TreeView_GetClickNode");
            result.Add("TreeView_GetCollapsingNode");
            result.Add("TreeView_GetExpandingNode");
            result.Add("TreeView_GetFirstChild");
            result.Add("TreeView_GetNextNode");
            result.Add("TreeView_GetNodeData");
            result.Add("TreeView_GetNodeImage");
            result.Add("TreeView_GetNodeLabel");
            result.Add("TreeView_GetNodeStateImage");
            result.Add("TreeView_GetParent");
            result.Add("TreeView_GetPreviousNode");
            result.Add("TreeView_GetRootNode");
            result.Add("TreeView_GetSelectedNode");
            result.Add("TreeView_IsParentNode");
            result.Add("TreeView_MakeNodeVisible");
            result.Add("TreeView_RemoveChildren");
            result.Add("TreeView_RemoveNode");
            result.Add("TreeView_SetNodeData");
            result.Add("TreeView_SetNodeImage");
            result.Add("TreeView_SetNodeLabel");
            result.Add("TreeView_SetNodeStateImage");
            result.Add("TreeView_SetSelectedNode");
            result.Add("Trigger_CausedByProduct");
            result.Add("Trigger_DisableSingle");
            result.Add("Trigger_Enable");
            result.Add("Trigger_EnableSingle");
            result.Add("Trigger_GetCurrentTag");
            result.Add("Trigger_IsTriggerEnabled");
            result.Add("Trigger_RegisterDatabase");
            result.Add("Trigger_RegisterDatabaseByName");
            result.Add("Trigger_RegisterFocus");
            result.Add("Trigger_RegisterFocusByName");
            result.Add("Trigger_RegisterForm");
            result.Add("Trigger_RegisterFormByName");
            result.Add("Trigger_RegisterFunction");
            result.Add("Trigger_RegisterFunctionByName");
            result.Add("Trigger_RegisterProcedure");
            result.Add("Trigger_RegisterProcedureByName");
            result.Add("Trigger_Unregister");
            result.Add("Utility_DecodeString");
            result.Add("Utility_DecryptTableString");
            result.Add("Utility_EncodeString");
            result.Add("Utility_EncryptTableString");
            result.Add("Utility_LoadDLL");
            result.Add("Utility_SubstituteTokens");
            result.Add("Utility_UnloadDLL");
            result.Add("Window_ForceRedraw");
            result.Add("Window_GetMainWindowTitle");
            result.Add("Window_GetPosition");
            result.Add("Window_GetSize");
            result.Add("Window_GetState");
            result.Add("Window_GetTitle");
            result.Add("Window_GetTitleByProduct");
            result.Add("Window_PullFocus");
            result.Add("Window_SetBaseSize");
            result.Add("Window_SetLineMode");
            result.Add("Window_SetState");
            result.Add("WinHelp_ALinkLookup");
            result.Add("WinHelp_GetCurWindow");
            result.Add("WinHelp_GetFieldContextNumber");
            result.Add("WinHelp_GetHelpType");
            result.Add("WinHelp_GetWindowContextNumber");
            result.Add("WinHelp_InvokeHelp");
            result.Add("WinHelp_RegisterHelpProcedure");
            result.Add("WinHelp_RunHelpMacro");
            result.Add("WinHelp_Search");

            return result;
        }

        /// <summary>
        /// Runs the script synchronously under DynamicsAccessLock and returns the COM result, where
        /// zero means success; sCompilerErrorMessage receives the compile error text. Callers must
        /// be connected first, because a null object throws here.
        /// </summary>
        internal short ExecuteSanscript(string sCode, out string sCompilerErrorMessage)
        {
            lock (DynamicsAccessLock)
            {
                // The lock is held for the whole run, so any background script or disposal waits
                // until this script finishes.
                return cDynamics.ExecuteSanscript(sCode, out sCompilerErrorMessage);
            }
        }

        /// <summary>
        /// Starts a new BackgroundWorker per call and returns at once. Several pending scripts wait
        /// on DynamicsAccessLock, and the lock does not decide the order in which they run.
        /// </summary>
        internal void ExecuteSanscriptBackground(string sCode)
        {
            BackgroundWorker cWorker = new BackgroundWorker();
            cWorker.DoWork += cExecutionBackgroundWorker_DoWork;
            cWorker.RunWorkerAsync(sCode);
        }

        /// <summary>
        /// Runs on the worker's thread. Failures are only logged, so callers of
        /// ExecuteSanscriptBackground never learn of them.
        /// </summary>
        private void cExecutionBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            string
                sCompilerError = "";

            lock (DynamicsAccessLock)
            {
                // The argument comes back as object from RunWorkerAsync and is converted to
                // string. A released connection or a COM failure is logged as well.
                try
                {
                    if (cDynamics.ExecuteSanscript( Convert.ToString(e.Argument), out sCompilerError) != 0)
                    {
                        cMiveRia.cEventLog.LogEvent("Error executing background sanscript (script source): " + sCompilerError);
                    }
                }
                catch (Exception ex)
                {
                    cMiveRia.cEventLog.LogEvent("Error executing background sanscript: " + ex.ToString());
                }
            }
        }

        /// <summary>
        /// Creates the COM object on demand and registers a fresh ParamHandler with it. It is
        /// called at the start of every operation; when a visible connection already exists it only
        /// reads Visible.
        /// </summary>
        public void InitializeDexConnection()
        {
            lock (DynamicsAccessLock)
            {
                try
                {
                    short
                        iResult;

                    // if the app isn't visible, it has probably bombed
                    if (cDynamics != null)
                    {
                        // A hidden client is treated as gone. The reference is released and the
                        // busy flag cleared, so caret polling is not left blocked by a refresh
                        // that cannot finish.
                        if (!cDynamics.Visible)
                        {
                            Marshal.ReleaseComObject(cDynamics);
                            cDynamics = null;
                            this.bBusyLoadingResources = false;
                        }
                    }

                    if (cDynamics == null)
                    {

                        // Creating ApplicationClass attaches to the client through COM; when no
                        // client can be reached, this is where the exception is first thrown.
                        cDynamics = new ApplicationClass();

                        // The handler is created and subscribed before SetParamHandler, so the
                        // completion handlers are attached before any script can call it.
                        cParamHandler = new ParamHandler(cMiveRia);
                        cParamHandler.ResourceExtractionCompleted += cParamHandler_ResourceExtractionCompleted;
                        cParamHandler.ScriptSourceExtractionCompleted += cParamHandler_ScriptSourceExtractionCompleted;

                        // Registers the handler as the target of OLE_RunMethod calls made by
                        // scripts. A nonzero result is logged and the connection is kept.
                        iResult = cDynamics.SetParamHandler(cParamHandler);
                        if (iResult != 0)
                        {
                            cMiveRia.cEventLog.LogEvent("COM: SetParamHandler: " + iResult.ToString());
                        }

                    }

                }
                catch (Exception e)
                {
                    // After any failure no half-built connection remains: the object is released
                    // and nulled, and the busy flag is cleared.
                    cMiveRia.cEventLog.LogEvent("COM: " + e.ToString());
                    lock (DynamicsAccessLock)
                    {
                        if (cDynamics != null)
                        {
                            Marshal.ReleaseComObject(cDynamics);
                        }
                        cDynamics = null;
                    }

                    this.bBusyLoadingResources = false;
                }
            }
        }

        /// <summary>
        /// Runs when the handler reports that the streamed source is complete.
        /// </summary>
        void cParamHandler_ScriptSourceExtractionCompleted()
        {
            // The text is parsed and then emptied while DexScriptLock is held, so the next
            // extraction's chunks start from an empty buffer and cannot mix with this one.
            lock (cParamHandler.DexScriptLock)
            {
                InterpretDexScript(cParamHandler.DexScript);
                cParamHandler.DexScript = "";
            }
            // Raised after the lock is released; the null check skips it when nobody has
            // subscribed.
            if (RefreshScriptCompleted != null)
            {
                RefreshScriptCompleted();
            }
        }

        /// <summary>
        /// Adds the fixed constants and the returns keyword once the client-side extraction reports
        /// completion, then raises RefreshResourcesCompleted. Each list is changed under its own
        /// lock from the handler.
        /// </summary>
        void cParamHandler_ResourceExtractionCompleted()
        {
            lock (cParamHandler.ConstantLock)
            {
                // Dexterity constants
                cParamHandler.ConstantNameList.Add("true");
                cParamHandler.ConstantNameList.Add("false");
                cParamHandler.ConstantNameList.Add("OKAY");
                cParamHandler.ConstantNameList.Add("MISSING");
                cParamHandler.ConstantNameList.Add("DUPLICATE");
                cParamHandler.ConstantNameList.Add("LOCKED");
                cParamHandler.ConstantNameList.Add("EOF");
                cParamHandler.ConstantNameList.Add("RECORDCHANGED");
                cParamHandler.ConstantNameList.Add("ASKBUTTON1");
                cParamHandler.ConstantNameList.Add("ASKBUTTON2");
                cParamHandler.ConstantNameList.Add("ASKBUTTON3");
            }


            // The returns keyword is added to the function name list under the handler's
            // FunctionLock.
            lock (cParamHandler.FunctionLock)
            {
                // Dexterity function
                cParamHandler.FunctionNameList.Add("returns");
            }


            // Raised after both lists have been extended, so subscribers see the fixed entries
            // alongside the extracted names.
            if (RefreshResourcesCompleted != null)
            {
                RefreshResourcesCompleted();
            }
        }

        /// <summary>
        /// Rebuilds every name list from the client. The extraction script runs synchronously, so
        /// this blocks until the client has walked all resources, and the names arrive through
        /// handler callbacks during that call. Returns false when no visible client is reached and
        /// throws ApplicationException when extraction fails to compile.
        /// </summary>
        internal bool RefreshResourceLists()
        {

            // Set before connecting so caret polling stays off for the whole refresh.
            bBusyLoadingResources = true;

            string
                sError,
                sSanCode;

            try
            {
                InitializeDexConnection();
                // These early returns report failure to the caller instead of throwing, and clear
                // the busy flag so caret polling resumes.
                if (cDynamics == null) { bBusyLoadingResources = false; return false; }
                if (!cDynamics.Visible) { bBusyLoadingResources = false; return false; }
            }
            catch (Exception e)
            {
                cMiveRia.cEventLog.LogEvent("RefreshResourceLists:DexInit: " + e.ToString());
            }

            // The handler's lists are replaced rather than cleared before the script runs, so
            // callbacks from this run fill fresh lists. This needs cParamHandler to be non-null,
            // which holds after a successful connect.
            cParamHandler.TableNameList = new List<string>();
            cParamHandler.TablePhysicalNameList = new List<string>();
            cParamHandler.FormNameList = new List<string>();
            cParamHandler.WindowNameList = new List<string>();
            cParamHandler.FieldNameList = new List<string>();
            GlobalNames = new List<string>();
            cParamHandler.FunctionNameList = new List<string>();
            cParamHandler.ProcNameList = new List<string>();
            cParamHandler.ReportNameList = new List<string>();
            cParamHandler.ConstantNameList = new List<string>();
            // The fixed keyword lists are rebuilt here too, so every refresh ends with the same
            // internal names.
            InternalFunctionNames = GetInternalFunctionNames();
            InternalCommands = GetInternalCommands();
            InternalDataTypes = GetInternalDataTypes();
            LocalNames = new List<string>();

            // The Dexterity variant is tried first.
            sSanCode = GetDexResourceExtractString();

            if (ExecuteSanscript( sSanCode, out sError) != 0)
            {
                // A compile error naming ResourceExplorer means that form is unknown, so the GP
                // script, which does not use it, is tried next. Any other compile error is thrown
                // as ApplicationException after the busy flag is cleared.
                if (sError.Contains("Unknown Identifier 'ResourceExplorer'"))
                {
                    // try the GP extraction
                    sSanCode = GetGPResourceExtractString();

                    // If the fallback also fails, the busy flag is cleared before the exception
                    // leaves, so polling resumes.
                    if (ExecuteSanscript(sSanCode, out sError) != 0)
                    {
                        bBusyLoadingResources = false;
                        throw new ApplicationException("Error while getting resources from GP: " + sError);
                    }
                }
                else
                {
                    bBusyLoadingResources = false;
                    throw new ApplicationException("Error while getting resources from Dex: " + sError);
                }
            }

            // The Dexterity script writes Path_GetForApp(2) into this status field as its last
            // step, so the value is read only after the synchronous call has returned.
            DictionaryPath = cDynamics.GetDataValue("'(l) StatusArea' of window ResourceExplorer of form ResourceExplorer");
            if (DictionaryPath.StartsWith(":"))
            {
                // Drops the colon, adds a backslash after each colon and turns slashes into
                // backslashes: :C:Dev/App/x.dic becomes C:\Dev\App\x.dic.
                DictionaryPath = DictionaryPath.Substring(1).Replace(":", ":\\").Replace("/", "\\");
            }
            else
            {
                // Any value without a leading colon gets the fixed running-instance label.
                DictionaryPath = "Dynamics GP running instance";
            }

            try
            {
                // Script locals are refreshed only when the Dexterity editor is in front; failures
                // here are logged and do not fail the refresh.
                if (IsDexScriptEditorFocused())
                {
                    RefreshScriptSourceFromDex();
                }
            }
            catch (Exception e)
            {
                cMiveRia.cEventLog.LogEvent("RefreshScriptSourceFromDex: " + e.ToString());
            }


            // Cleared once the script source extraction has been queued, without waiting for it to
            // finish.
            bBusyLoadingResources = false;
            return true;
        }

        /// <summary>
        /// Returns the sanScript that walks one dictionary from inside Dexterity and reports each
        /// name back through OLE_RunMethod. It aborts at once unless ResourceExplorer is open,
        /// shows a progress window, and ends by writing the dictionary path into ResourceExplorer's
        /// status field for RefreshResourceLists to read.
        /// </summary>
        private string GetDexResourceExtractString()
        {
            string
                sSanCode;


            sSanCode = "local boolean result;";
            sSanCode = sSanCode + "local string sCompileError;";

            sSanCode = sSanCode + "local integer i, k, n, x, y, count, l_dict, l_resid, l_series, l_result;";
            sSanCode = sSanCode + "local integer iProdNum;";
            sSanCode = sSanCode + "local string l_table_name, l_table_techname;";
            sSanCode = sSanCode + "local string l_form_name, sTmp;";
            sSanCode = sSanCode + "local text l_Text1;";


            sSanCode = sSanCode + "local string l_tab, l_crlf;";

            sSanCode = sSanCode + "{ Configure Formatting Constants }";
            // The tab separates paired values, such as window and form, in the callback strings.
            sSanCode = sSanCode + "l_tab = char(9);";
            sSanCode = sSanCode + "l_crlf = char(13) + char(10);";

            // Without ResourceExplorer open, nothing is sent and no completion callback is made.
            sSanCode = sSanCode + "if not isopen(form ResourceExplorer) then ";
            sSanCode = sSanCode + "   abort script; ";
            sSanCode = sSanCode + "end if; ";

            // The progress form is opened before any loop and closed after the completion
            // callback.
            sSanCode = sSanCode + "open form Progress;";
            sSanCode = sSanCode + "open window StatusProgress of form Progress; ";
            sSanCode = sSanCode + "STR80_Status of window StatusProgress of form Progress = \"MiveRia is busy loading resources\"; ";
            // Every loop below reads the dictionary whose ID Launch_GetProdID(1) returns.
            sSanCode = sSanCode + "l_dict = Launch_GetProdID(1); ";

            sSanCode = sSanCode + "STR80_ResourceName of window StatusProgress of form Progress = \"Reports\"; ";
            sSanCode = sSanCode + "set PI_Progress of window StatusProgress of form Progress to 20; ";
            sSanCode = sSanCode + "n = 1; ";
            sSanCode = sSanCode + "l_resid = 1; ";
            // Enumeration pattern used for each resource type: n counts up from 1, and the first
            // zero resource ID from Resource_GetNthResource ends the loop. l_resid starts at 1
            // only so that the loop is entered. Each type number is passed as it stands, and each
            // name goes to the callback that matches the progress label.
            sSanCode = sSanCode + "while l_resid <> 0 do ";
            sSanCode = sSanCode + "   l_resid = Resource_GetNthResource(l_dict, 23, n, l_form_name, l_series);";
            sSanCode = sSanCode + "   if l_resid <> 0 then ";
            sSanCode = sSanCode + "       result = OLE_RunMethod(\"AddReportName\", l_form_name);";
            sSanCode = sSanCode + "   end if; ";
            sSanCode = sSanCode + "   increment n;";
            sSanCode = sSanCode + "end while;";

            sSanCode = sSanCode + "STR80_ResourceName of window StatusProgress of form Progress = \"Constants\"; ";
            sSanCode = sSanCode + "set PI_Progress of window StatusProgress of form Progress to 30; ";
            sSanCode = sSanCode + "n = 1; ";
            sSanCode = sSanCode + "l_resid = 1; ";
            sSanCode = sSanCode + "while l_resid <> 0 do ";
            sSanCode = sSanCode + "   l_resid = Resource_GetNthResource(l_dict, 48, n, l_form_name, l_series);";
            sSanCode = sSanCode + "   if l_resid <> 0 then ";
            sSanCode = sSanCode + "       result = OLE_RunMethod(\"AddConstantName\", l_form_name);";
            sSanCode = sSanCode + "   end if; ";
            sSanCode = sSanCode + "   increment n;";
            sSanCode = sSanCode + "end while;";

            sSanCode = sSanCode + "STR80_ResourceName of window StatusProgress of form Progress = \"Global Procedures\"; ";
            sSanCode = sSanCode + "set PI_Progress of window StatusProgress of form Progress to 40; ";
            sSanCode = sSanCode + "n = 1; ";
            sSanCode = sSanCode + "l_resid = 1; ";
            sSanCode = sSanCode + "while l_resid <> 0 do ";
            sSanCode = sSanCode + "   l_resid = Resource_GetNthResource(l_dict, 21, n, l_form_name, l_series);";
            sSanCode = sSanCode + "   if l_resid <> 0 then ";
            sSanCode = sSanCode + "       result = OLE_RunMethod(\"AddProcName\", l_form_name);";
            sSanCode = sSanCode + "   end if; ";
            sSanCode = sSanCode + "   increment n;";
            sSanCode = sSanCode + "end while;";

            sSanCode = sSanCode + "    ";
            sSanCode = sSanCode + "STR80_ResourceName of window StatusProgress of form Progress = \"Global Functions\"; ";
            sSanCode = sSanCode + "set PI_Progress of window StatusProgress of form Progress to 50; ";
            sSanCode = sSanCode + "n = 1; ";
            sSanCode = sSanCode + "l_resid = 1; ";
            sSanCode = sSanCode + "while l_resid <> 0 do ";
            sSanCode = sSanCode + "   l_resid = Resource_GetNthResource(l_dict, 60, n, l_form_name, l_series);";
            sSanCode = sSanCode + "   if l_resid <> 0 then ";
            sSanCode = sSanCode + "       result = OLE_RunMethod(\"AddFunctionName\", l_form_name);";
            sSanCode = sSanCode + "   end if; ";
            sSanCode = sSanCode + "   increment n;";
            sSanCode = sSanCode + "end while;";

            sSanCode = sSanCode + "STR80_ResourceName of window StatusProgress of form Progress = \"Fields\"; ";
            sSanCode = sSanCode + "set PI_Progress of window StatusProgress of form Progress to 60; ";

            sSanCode = sSanCode + "iProdNum = 1;";
            // The product is looked up again with iProdNum 1, which gives the same dictionary as
            // before.
            sSanCode = sSanCode + "l_dict = Launch_GetProdID(iProdNum); ";

            sSanCode = sSanCode + "n = 1; ";
            sSanCode = sSanCode + "l_resid = 1; ";
            sSanCode = sSanCode + "while l_resid <> 0 do ";
            sSanCode = sSanCode + "   l_resid = Resource_GetNthResource(l_dict, 18, n, l_form_name, l_series);";
            sSanCode = sSanCode + "   if l_resid <> 0 then ";
            sSanCode = sSanCode + "       result = OLE_RunMethod(\"AddFieldName\", l_form_name);";
            sSanCode = sSanCode + "   end if; ";
            sSanCode = sSanCode + "   increment n;";
            sSanCode = sSanCode + "end while;";

            sSanCode = sSanCode + "STR80_ResourceName of window StatusProgress of form Progress = \"Tables\"; ";
            sSanCode = sSanCode + "set PI_Progress of window StatusProgress of form Progress to 75; ";
            sSanCode = sSanCode + "{ For Each Series }";
            // Tables are listed per series, with k from 1 to 16; each series fill is started, read
            // by index and ended with Resource_EndSeriesFill.
            sSanCode = sSanCode + "for k equals 1 to 16 do ";
            sSanCode = sSanCode + "   { Tables }";
            sSanCode = sSanCode + "   count = Resource_StartSeriesFill(l_dict, 43{Tables}, k);";
            sSanCode = sSanCode + "   if count > 0 then";
            sSanCode = sSanCode + "       { For the Tables in Series }";
            sSanCode = sSanCode + "       for i = 1 to count do";
            sSanCode = sSanCode + "           { Table Resource ID }";
            // l_table_name first receives the name from Resource_GetInfo; entries with a zero ID
            // or an empty name are skipped.
            sSanCode = sSanCode + "           l_resid = Resource_GetInfo(l_dict, 43{Tables}, i, l_table_name);";
            sSanCode = sSanCode + "           ";
            sSanCode = sSanCode + "           if l_resid <> 0 and not empty(l_table_name) then";
            sSanCode = sSanCode + "               { Get Table Resource Info }";
            sSanCode = sSanCode + "               l_table_techname = Resource_GetResourceName(l_dict, TABLETYPE, l_resid);";
            // Builds a small script whose inout parameter receives the table's physicalname.
            // execute binds l_table_name to that parameter, so after the call it holds the
            // physical name. The callback then gets technical name, tab, physical name.
            sSanCode = sSanCode + "               l_Text1 = \"inout string sName; sName = physicalname(table '\" + l_table_techname + \"');\"; ";
            sSanCode = sSanCode + "               l_result = execute(l_dict, l_Text1, sCompileError, l_table_name); ";
            sSanCode = sSanCode + "               { Send Table info to MiveRia }";
            sSanCode = sSanCode + "               l_Text1 = l_table_techname + l_tab +  l_table_name;";
            sSanCode = sSanCode + "               result = OLE_RunMethod(\"AddTableName\", str(l_Text1));";
            sSanCode = sSanCode + "           end if;";
            sSanCode = sSanCode + "       end for;";
            sSanCode = sSanCode + "   end if;";
            sSanCode = sSanCode + "   result = Resource_EndSeriesFill();";
            sSanCode = sSanCode + "end for;";

            // Script Explorer is reopened so its lists start fresh; then its series list is set to
            // All and its script run, which fills '(L) FormNames' with every form.
            sSanCode = sSanCode + "close form 'Script Explorer'; ";
            sSanCode = sSanCode + "open form 'Script Explorer'; ";
            sSanCode = sSanCode + "'Form Series DDL' of window 'Script Explorer' of form 'Script Explorer' = finditem('Form Series DDL' of window 'Script Explorer' of form 'Script Explorer', \"All\"); ";
            sSanCode = sSanCode + "run script 'Form Series DDL' of window 'Script Explorer' of form 'Script Explorer'; ";

            sSanCode = sSanCode + "STR80_ResourceName of window StatusProgress of form Progress = \"Windows and Form Functions\"; ";
            sSanCode = sSanCode + "set PI_Progress of window StatusProgress of form Progress to 90; ";


            // x is fixed before the loop, so the form count is read once.
            sSanCode = sSanCode + "x = countitems('(L) FormNames' of window 'Script Explorer' of form 'Script Explorer');";
            sSanCode = sSanCode + "for y = 1 to x do ";
            sSanCode = sSanCode + "   l_form_name = itemname('(L) FormNames' of window 'Script Explorer' of form 'Script Explorer', y); ";
            sSanCode = sSanCode + "   result = OLE_RunMethod(\"AddFormName\", l_form_name);";

            // Selecting form y and running the list scripts makes Script Explorer fill its window
            // list, read after '(L) FormObjs' is set to 1, and its script list, read after it is
            // set to 4. Both are sent as name, tab, form name, with the script names going to
            // AddFunctionName.
            sSanCode = sSanCode + "   '(L) FormNames' of window 'Script Explorer' of form 'Script Explorer' = y; ";
            sSanCode = sSanCode + "   '(L) FormObjs' of window 'Script Explorer' of form 'Script Explorer' = 1; ";
            sSanCode = sSanCode + "   run script '(L) FormNames' of window 'Script Explorer' of form 'Script Explorer'; ";

            sSanCode = sSanCode + "   count = countitems('(L) WindowNames' of window 'Script Explorer' of form 'Script Explorer'); ";
            sSanCode = sSanCode + "   for i = 1 to count do ";
            sSanCode = sSanCode + "       sTmp = itemname('(L) WindowNames' of window 'Script Explorer' of form 'Script Explorer', i) + l_tab + l_form_name;";
            sSanCode = sSanCode + "       result = OLE_RunMethod(\"AddWindowName\", sTmp);";
            sSanCode = sSanCode + "   end for; ";

            sSanCode = sSanCode + "   '(L) FormObjs' of window 'Script Explorer' of form 'Script Explorer' = 4; ";
            sSanCode = sSanCode + "   run script '(L) FormObjs' of window 'Script Explorer' of form 'Script Explorer'; ";

            sSanCode = sSanCode + "   count = countitems('(L) ScriptNames' of window 'Script Explorer' of form 'Script Explorer'); ";
            sSanCode = sSanCode + "   for i = 1 to count do ";
            sSanCode = sSanCode + "       sTmp = itemname('(L) ScriptNames' of window 'Script Explorer' of form 'Script Explorer', i) + l_tab + l_form_name;";
            sSanCode = sSanCode + "       result = OLE_RunMethod(\"AddFunctionName\", sTmp);";
            sSanCode = sSanCode + "   end for; ";
            sSanCode = sSanCode + "end for; ";


            // Sent before the progress form closes and before the status field is written. It
            // carries whatever sTmp last held.
            sSanCode = sSanCode + "result = OLE_RunMethod(\"ResourceExtractCompleted\", sTmp); ";

            sSanCode = sSanCode + "close form Progress; ";

            sSanCode = sSanCode + "{ Get path of dictionary we are connected to } ";
            // Read back by RefreshResourceLists through GetDataValue after the script returns.
            sSanCode = sSanCode + "'(l) StatusArea' of window ResourceExplorer of form ResourceExplorer = Path_GetForApp(2);";



            return sSanCode;
        }

        /// <summary>
        /// Returns the fallback sanScript used when ResourceExplorer is unknown. It walks every
        /// product index from 0 through Launch_CountProds(), shows progress in Progress_Control,
        /// and reads forms and their windows directly from resources rather than through Script
        /// Explorer. It writes no dictionary path.
        /// </summary>
        private string GetGPResourceExtractString()
        {
            string
                sSanCode;

            // GP extraction, searches all products of the running application
            sSanCode = "local boolean result;";
            sSanCode = sSanCode + "local string sCompileError;";

            sSanCode = sSanCode + "local integer i, k, n, x, y, z, count, l_dict, l_resid, l_series, l_result;";
            sSanCode = sSanCode + "local integer iProdNum;";
            sSanCode = sSanCode + "local string l_table_name, l_table_techname;";
            sSanCode = sSanCode + "local string l_form_name, l_window_name, sTmp;";
            sSanCode = sSanCode + "local text l_Text1;";


            sSanCode = sSanCode + "local string l_tab, l_crlf;";

            sSanCode = sSanCode + "{ Configure Formatting Constants }";
            sSanCode = sSanCode + "l_tab = char(9);";
            sSanCode = sSanCode + "l_crlf = char(13) + char(10);";

            // Progress_Control replaces the Progress form used by the Dexterity variant.
            sSanCode = sSanCode + "open form Progress_Control;";
            sSanCode = sSanCode + "'(L) File Processed' of window Progress_Window of form Progress_Control = \"MiveRia is busy loading resources\"; ";
            sSanCode = sSanCode + "'(L) Percent Complete' of window Progress_Window of form Progress_Control = 0;";

            // z runs from 0 through the count inclusive; this loop is closed by the second end for
            // near the end of the script.
            sSanCode = sSanCode + "for z = 0 to Launch_CountProds() do "; // loop through dictionaries
            sSanCode = sSanCode + "l_dict = Launch_GetProdID(z); "; // Current product ID number
            sSanCode = sSanCode + "'(L) Record Processed' of window Progress_Window of form Progress_Control = \"Product ID \" + str(l_dict);";

            // REPORTS
            sSanCode = sSanCode + "n = 1; ";
            sSanCode = sSanCode + "l_resid = 1; ";
            sSanCode = sSanCode + "while l_resid <> 0 do ";
            sSanCode = sSanCode + "   l_resid = Resource_GetNthResource(l_dict, 23, n, l_form_name, l_series);";
            sSanCode = sSanCode + "   if l_resid <> 0 then ";
            sSanCode = sSanCode + "       result = OLE_RunMethod(\"AddReportName\", l_form_name);";
            sSanCode = sSanCode + "   end if; ";
            sSanCode = sSanCode + "   increment n;";
            sSanCode = sSanCode + "end while;";

            // FORMS & WINDOWS
            sSanCode = sSanCode + "'(L) Percent Complete' of window Progress_Window of form Progress_Control = 10;";
            sSanCode = sSanCode + "n = 1; ";
            sSanCode = sSanCode + "l_resid = 1; ";
            sSanCode = sSanCode + "while l_resid <> 0 do ";
            // Forms are enumerated with the same zero-ID stop rule, and each form's windows are
            // read right after its name is sent.
            sSanCode = sSanCode + "   l_resid = Resource_GetNthResource(l_dict, 2, n, l_form_name, l_series);";
            sSanCode = sSanCode + "   if l_resid <> 0 then ";
            sSanCode = sSanCode + "       result = OLE_RunMethod(\"AddFormName\", l_form_name);";

            // At most 50 windows are read per form. The first [Not Found] name sets x to 50, so
            // the for loop ends after that pass.
            sSanCode = sSanCode + "       for x = 1 to 50 do "; // loop through the windows of this form
            sSanCode = sSanCode + "           l_window_name = Resource_GetSubResourceName(l_dict, 2, l_resid, DT_WINDOW, x); "; // windows for this form
            // Only found names are sent, each as window, tab, form.
            sSanCode = sSanCode + "           if l_window_name <> \"[Not Found]\" then ";
            sSanCode = sSanCode + "               sTmp = l_window_name + l_tab + l_form_name;";
            sSanCode = sSanCode + "               result = OLE_RunMethod(\"AddWindowName\", sTmp);";
            sSanCode = sSanCode + "           else ";
            sSanCode = sSanCode + "               x = 50; "; // exit for loop
            sSanCode = sSanCode + "           end if; ";
            sSanCode = sSanCode + "       end for;";

            sSanCode = sSanCode + "   end if; ";
            sSanCode = sSanCode + "   increment n;";
            sSanCode = sSanCode + "end while;";

            sSanCode = sSanCode + "'(L) Percent Complete' of window Progress_Window of form Progress_Control = 20;";
            // CONSTANTS
            sSanCode = sSanCode + "n = 1; ";
            sSanCode = sSanCode + "l_resid = 1; ";
            sSanCode = sSanCode + "while l_resid <> 0 do ";
            sSanCode = sSanCode + "   l_resid = Resource_GetNthResource(l_dict, 48, n, l_form_name, l_series);";
            sSanCode = sSanCode + "   if l_resid <> 0 then ";
            sSanCode = sSanCode + "       result = OLE_RunMethod(\"AddConstantName\", l_form_name);";
            sSanCode = sSanCode + "   end if; ";
            sSanCode = sSanCode + "   increment n;";
            sSanCode = sSanCode + "end while;";

            // GLOBAL PROCS
            sSanCode = sSanCode + "'(L) Percent Complete' of window Progress_Window of form Progress_Control = 30;";
            sSanCode = sSanCode + "n = 1; ";
            sSanCode = sSanCode + "l_resid = 1; ";
            sSanCode = sSanCode + "while l_resid <> 0 do ";
            sSanCode = sSanCode + "   l_resid = Resource_GetNthResource(l_dict, 21, n, l_form_name, l_series);";
            sSanCode = sSanCode + "   if l_resid <> 0 then ";
            sSanCode = sSanCode + "       result = OLE_RunMethod(\"AddProcName\", l_form_name);";
            sSanCode = sSanCode + "   end if; ";
            sSanCode = sSanCode + "   increment n;";
            sSanCode = sSanCode + "end while;";

            // GLOBAL FUNCS
            sSanCode = sSanCode + "    ";
            sSanCode = sSanCode + "'(L) Percent Complete' of window Progress_Window of form Progress_Control = 50;";
            sSanCode = sSanCode + "n = 1; ";
            sSanCode = sSanCode + "l_resid = 1; ";
            sSanCode = sSanCode + "while l_resid <> 0 do ";
            sSanCode = sSanCode + "   l_resid = Resource_GetNthResource(l_dict, 60, n, l_form_name, l_series);";
            sSanCode = sSanCode + "   if l_resid <> 0 then ";
            sSanCode = sSanCode + "       result = OLE_RunMethod(\"AddFunctionName\", l_form_name);";
            sSanCode = sSanCode + "   end if; ";
            sSanCode = sSanCode + "   increment n;";
            sSanCode = sSanCode + "end while;";

            // FIELDS
            sSanCode = sSanCode + "'(L) Percent Complete' of window Progress_Window of form Progress_Control = 60;";
            sSanCode = sSanCode + "n = 1; ";
            sSanCode = sSanCode + "l_resid = 1; ";
            sSanCode = sSanCode + "while l_resid <> 0 do ";
            sSanCode = sSanCode + "   l_resid = Resource_GetNthResource(l_dict, 18, n, l_form_name, l_series);";
            sSanCode = sSanCode + "   if l_resid <> 0 then ";
            sSanCode = sSanCode + "       result = OLE_RunMethod(\"AddFieldName\", l_form_name);";
            sSanCode = sSanCode + "   end if; ";
            sSanCode = sSanCode + "   increment n;";
            sSanCode = sSanCode + "end while;";

            // TABLES //
            sSanCode = sSanCode + "'(L) Percent Complete' of window Progress_Window of form Progress_Control = 75;";
            sSanCode = sSanCode + "{ For Each Series }";
            // The same per-series table walk as in the Dexterity variant, repeated for each
            // product dictionary.
            sSanCode = sSanCode + "for k equals 1 to 16 do ";
            sSanCode = sSanCode + "   { Tables }";
            sSanCode = sSanCode + "   count = Resource_StartSeriesFill(l_dict, 43{Tables}, k);";
            sSanCode = sSanCode + "   if count > 0 then";
            sSanCode = sSanCode + "       { For the Tables in Series }";
            sSanCode = sSanCode + "       for i = 1 to count do";
            sSanCode = sSanCode + "           { Table Resource ID }";
            sSanCode = sSanCode + "           l_resid = Resource_GetInfo(l_dict, 43{Tables}, i, l_table_name);";
            sSanCode = sSanCode + "           ";
            // Entries with a zero ID or an empty name are skipped, as in the Dexterity script.
            sSanCode = sSanCode + "           if l_resid <> 0 and not empty(l_table_name) then";
            sSanCode = sSanCode + "               { Get Table Resource Info }";
            sSanCode = sSanCode + "               l_table_techname = Resource_GetResourceName(l_dict, TABLETYPE, l_resid);";
            // The same physical-name lookup as in the Dexterity script, now run against each
            // product's dictionary.
            sSanCode = sSanCode + "               l_Text1 = \"inout string sName; sName = physicalname(table '\" + l_table_techname + \"');\"; ";
            sSanCode = sSanCode + "               l_result = execute(l_dict, l_Text1, sCompileError, l_table_name); ";
            sSanCode = sSanCode + "               { Send Table info to MiveRia }";
            sSanCode = sSanCode + "               l_Text1 = l_table_techname + l_tab +  l_table_name;";
            sSanCode = sSanCode + "               result = OLE_RunMethod(\"AddTableName\", str(l_Text1));";
            sSanCode = sSanCode + "           end if;";
            sSanCode = sSanCode + "       end for;";
            sSanCode = sSanCode + "   end if;";
            sSanCode = sSanCode + "   result = Resource_EndSeriesFill();";
            sSanCode = sSanCode + "end for;";
            // Closes the per-product loop opened at z.
            sSanCode = sSanCode + "end for; ";
            sSanCode = sSanCode + "close form Progress_Control;";

            // Sent after Progress_Control closes, unlike the Dexterity script, which sends it
            // before closing its progress form.
            sSanCode = sSanCode + "result = OLE_RunMethod(\"ResourceExtractCompleted\", sTmp); ";



            return sSanCode;
        }

        /// <summary>
        /// Returns the last word of a declaration, or a quoted name with its quotes. Text from the
        /// first semicolon on is dropped, trailing spaces are skipped, and the scan moves left from
        /// the last remaining character. For integer iCount the last character is at 13, the space
        /// at 7 stops the scan, and Substring(8, 6) gives iCount.
        /// </summary>
        private string GetLastIdentifierInString(string sLine)
        {
            int
                iStart = 0,
                iEnd = 0;

            bool
                bQuotedIdentifier = false;

            try
            {
                // strip comments off end of line  
                if (sLine.Contains(";"))
                {
                    // Everything from the first semicolon on is cut, so text after the statement's
                    // end plays no part.
                    sLine = sLine.Substring(0, sLine.IndexOf(';'));
                }

                // step back to find the final letter in the identifier
                for (int i = sLine.Length - 1; i >= 0; i--)
                {
                    // iStart at 0 means no non-space character has been found yet.
                    if (iStart == 0)
                    {
                        if (sLine[i] != ' ')
                        {
                            iStart = i;
                            // A closing single quote switches to quoted mode, in which spaces no
                            // longer end the name.
                            if (sLine[i].ToString() == "'")
                            {
                                bQuotedIdentifier = true;
                            }
                        }
                    }
                    else
                    {
                        if (bQuotedIdentifier)
                        {
                            // The scan stops at the opening quote and iEnd points at it, so the
                            // result keeps both quotes: for string 'My Name' the quotes are at 7
                            // and 15, giving 'My Name'.
                            if (sLine[i].ToString() == "'")
                            {
                                iEnd = i;
                                break;
                            }
                        }
                        else if (sLine[i] == ' ')
                        {
                            // For an unquoted name the space itself is excluded. Only spaces
                            // separate words, so a tab before the name leaves it joined to the
                            // previous word.
                            iEnd = i + 1;
                            break;
                        }
                    }
                }

                // Empty input, input of spaces only, or a last non-space character at index 0 all
                // return an empty string.
                if (iStart == 0) { return ""; }

                // If no separating space was found, iEnd stays 0 and everything up to iStart is
                // returned.
                return sLine.Substring(iEnd, iStart - iEnd + 1);
            }
            catch (Exception e)
            {
                // On any exception the failure is logged and the line contributes no name.
                cMiveRia.cEventLog.LogEvent("GetLastIdentifierInString: " + e.ToString());
                return "";
            }
        }

        /// <summary>
        /// Parameterless event signatures; subscribers read the refreshed lists from this object
        /// and from its handler.
        /// </summary>
        public delegate void RefreshResourcesCompletedEvent();
        public delegate void RefreshScriptCompletedEvent();
    }


}
