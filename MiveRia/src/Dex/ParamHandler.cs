/*
 * Receives data pushed in as strings, one call at a time, and stores it for the rest of the
 * program. Script text is appended to DexScript, and resource names go into separate lists;
 * tab-separated names are either split into paired lists or reworded. Each list is guarded by a
 * public lock object, so code outside the class can take the same lock while reading. Key input
 * and script-window state are forwarded to the owning MiveRia instance. The two completion calls
 * raise their events on BackgroundWorker threads, so subscribers do not run on the caller's
 * thread.
 */
using System;
using System.Collections.Generic;

namespace MiveRia.Dex
{
    public class ParamHandler
    {
        MiveRia   cMiveRia;
        public delegate void ResourceExtractionCompleteEvent();
        public delegate void ScriptSourceExtractionCompleteEvent();
        public event ResourceExtractionCompleteEvent ResourceExtractionCompleted;
        public event ScriptSourceExtractionCompleteEvent ScriptSourceExtractionCompleted;
        public string DexScript = "";
        public List<string> TableNameList = new List<string>();
        public List<string> TablePhysicalNameList = new List<string>();
        public List<string> FormNameList = new List<string>();
        public List<string> ReportNameList = new List<string>();
        public List<string> ProcNameList = new List<string>();
        public List<string> FunctionNameList = new List<string>();
        public List<string> FieldNameList = new List<string>();
        public List<string> WindowNameList = new List<string>();
        public List<string> ConstantNameList = new List<string>();
        System.ComponentModel.BackgroundWorker cBWExtractCompleted;
        System.ComponentModel.BackgroundWorker cBWScriptSourceExtractCompleted;
        public int iLastSelectionPosition;
        /// <summary>
        /// ConstantLock guards only ConstantNameList, while FunctionLock guards every other name
        /// list, including both table lists.
        /// </summary>
        public object ConstantLock = new object();
        public object FunctionLock = new object();
        public object DexScriptLock = new object();

        public ParamHandler(MiveRia pMiveRia )
        {
            cMiveRia = pMiveRia;
            cBWExtractCompleted = new System.ComponentModel.BackgroundWorker();
            cBWExtractCompleted.DoWork += new System.ComponentModel.DoWorkEventHandler(cBWExtractCompleted_DoWork);
            cBWScriptSourceExtractCompleted = new System.ComponentModel.BackgroundWorker();
            cBWScriptSourceExtractCompleted.DoWork += new System.ComponentModel.DoWorkEventHandler(cBWScriptSourceExtractCompleted_DoWork);
        }
        public ParamHandler()
        {
            throw new Exception("Please initialize using the other constructor");
        }

        /// <summary>
        /// Appends under DexScriptLock so concurrent calls do not lose text; each chunk goes on the
        /// end with no separator added.
        /// </summary>
        public void AddCode(string sCode)
        {
            lock (DexScriptLock)
            {
                DexScript += sCode;
            }
        }
        /// <summary>
        /// Does nothing when no MiveRia instance is held. When the owner reports that the last key
        /// was a space, the flag is reset before ProcessLastKeyPressIfItsASpace runs.
        /// </summary>
        public void SetKeyBuffer(string sBuffer)
        {
            if (cMiveRia != null)
            {
                cMiveRia.SetKeyBuffer(sBuffer);
                if (cMiveRia.LastKeyWasASpace)
                {
                    cMiveRia.LastKeyWasASpace = false;
                    cMiveRia.ProcessLastKeyPressIfItsASpace();
                }
            }
        }
        /// <summary>
        /// Only "0" and "1" are recognised; any other string leaves bScriptWindowOpen as it was.
        /// </summary>
        public void SetScriptWindowOpenClosed(string sOpenClosed)
        {
            if (sOpenClosed == "0")
            {
                cMiveRia.bScriptWindowOpen = false; // script window is closed
            }
            else if (sOpenClosed == "1")
            {
                cMiveRia.bScriptWindowOpen = true; // script window is open
            }
        }
        public void AddConstantName(string sConstantName)
        {
            lock (ConstantLock)
            {
                ConstantNameList.Add(sConstantName);
            }
        }
        public void AddTableName(string sTableName)
        {
            lock (FunctionLock)
            {
                // Input is expected as technical name, tab, physical name, so for "A\tB" the
                // physical list gets "B" and the table list gets "A". Both lists are appended in
                // the same call under one lock, so index i in each refers to the same table.
                // Without a tab, IndexOf returns -1, so the physical list takes the whole string
                // and the Substring below throws.
                string sPhysicalName = sTableName.Substring(sTableName.IndexOf("\t") + 1);
                TablePhysicalNameList.Add(sPhysicalName);
                string sTechnicalName = sTableName.Substring(0, sTableName.IndexOf("\t"));
                TableNameList.Add(sTechnicalName);
            }
        }
        public void AddFormName(string sFormName)
        {
            lock (FunctionLock)
            {
                FormNameList.Add(sFormName);
            }
        }
        public void AddReportName(string sReportName)
        {
            lock (FunctionLock)
            {
                ReportNameList.Add(sReportName);
            }
        }
        public void AddProcName(string sProcName)
        {
            lock (FunctionLock)
            {
                ProcNameList.Add(sProcName);
            }
        }
        public void AddFunctionName(string sFunctionName)
        {
            lock (FunctionLock)
            {
                // Every tab is replaced, so "A\tB" is stored as "A of form B"; names without a tab
                // are stored unchanged.
                if (sFunctionName.Contains("\t"))
                {
                    FunctionNameList.Add(sFunctionName.Replace("\t", " of form "));
                }
                else
                {
                    FunctionNameList.Add(sFunctionName);
                }
            }
        }
        public void AddFieldName(string sFieldName)
        {
            lock (FunctionLock)
            {
                FieldNameList.Add(sFieldName);
            }
        }
        public void AddWindowName(string sWindowName)
        {
            lock (FunctionLock)
            {
                // Uses the same tab rewrite as AddFunctionName, so "W\tF" becomes "W of form F".
                if (sWindowName.Contains("\t"))
                {
                    WindowNameList.Add(sWindowName.Replace("\t", " of form "));
                }
                else
                {
                    WindowNameList.Add(sWindowName);
                }
            }
        }
        /// <summary>
        /// The string argument is not read. RunWorkerAsync returns at once and the event fires on a
        /// worker thread. If the previous run is still busy it throws InvalidOperationException,
        /// which is caught and logged through the owner's event log instead of reaching the caller.
        /// </summary>
        public void ResourceExtractCompleted(string sNothing)
        {
            try
            {
                // call fire-and-forget event
                cBWExtractCompleted.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                string sException = "ResourceExtractCompleted:DexInit: " + ex.ToString();
                cMiveRia.cEventLog.LogEvent(sException);
            }
        }
        /// <summary>
        /// Runs on the worker thread; with no subscribers, nothing happens.
        /// </summary>
        void cBWExtractCompleted_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            if (ResourceExtractionCompleted != null)
            {
                ResourceExtractionCompleted();
            }
        }
        /// <summary>
        /// Same pattern as ResourceExtractCompleted but with its own worker, so the two signals can
        /// be in flight at the same time.
        /// </summary>
        public void ScriptSourceExtractCompleted(string sNothing)
        {
            try
            {
                // call fire-and-forget event
                cBWScriptSourceExtractCompleted.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                string sException = "ScriptSourceExtractCompleted:DexInit: " + ex.ToString();
                cMiveRia.cEventLog.LogEvent(sException);
            }
        }
        void cBWScriptSourceExtractCompleted_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            if (ScriptSourceExtractionCompleted != null)
            {
                ScriptSourceExtractionCompleted();
            }
        }
    }
}
