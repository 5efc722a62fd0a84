// Stand-in for the running Dexterity or Dynamics GP client that MiveRia drives over COM. It is no
// sanScript interpreter: it stands for one running client whose state it reads from the text file
// named by the DYNAMICS_STANDIN environment variable (see README), answers the scripts MiveRia
// builds as that client would, makes their OLE_RunMethod calls on the registered handler with its
// own data, and writes its editor state back to the file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;

namespace Dynamics
{
    public interface IApplication
    {
        bool Visible { get; set; }
        int CurrentProductID { get; set; }
        short ExecuteSanscript(string Code, out string ErrorMessage);
        short SetParamHandler(object Handler);
        string GetDataValue(string Field);
    }

    [CoClass(typeof(ApplicationClass))]
    public interface Application : IApplication
    {
    }

    public class ApplicationClass : Application
    {
        private object cHandler;

        public bool Visible { get; set; }
        public int CurrentProductID { get; set; }

        public ApplicationClass()
        {
            Visible = true;
        }

        public short SetParamHandler(object Handler)
        {
            cHandler = Handler;
            return 0;
        }

        public string GetDataValue(string Field)
        {
            ClientState s = ClientState.Load();
            return s.Dexterity && Field.Contains("ResourceExplorer") ? s.Get("dictionary") : "";
        }

        public short ExecuteSanscript(string Code, out string ErrorMessage)
        {
            ClientState s = ClientState.Load();
            ErrorMessage = "";
            // The compiler rejects a script that names a form this client lacks.
            Match unknown = Regex.Match(Code, @"\b(Script_Res|ResourceExplorer|MBS_Runtime_Execute|MBS_Debugger_Setup)\b");
            for (; unknown.Success; unknown = unknown.NextMatch())
            {
                string form = unknown.Value;
                bool known = form.StartsWith("MBS_") ? !s.Dexterity && s.Get("sdt") == "1" : s.Dexterity;
                if (!known)
                {
                    ErrorMessage = "Unknown Identifier '" + form + "'.";
                    return 1;
                }
            }
            // Field operations and checks touch only the editor window that is open.
            string editor = s.Get("editor");
            string field = editor == "Script_Res" ? "'Script Source'" : editor == "MBS_Runtime_Execute" ? "'(L) Execute Code'" : "'(L) Script'";
            bool editorInScript = editor != "" && Code.Contains("window " + editor + " ");
            if (Code.Contains("then abort script") && Code.Contains("isopen(window Script_Res") && !editorInScript)
            {
                return 0;
            }
            if (editorInScript)
            {
                RunFieldStatements(s, Code, field + " of window " + editor + " of form " + editor);
            }
            // A call written in both branches of an if runs once, as the client runs one branch.
            HashSet<string> run = new HashSet<string>();
            foreach (Match call in Regex.Matches(Code, @"OLE_RunMethod\(""(\w+)"",\s*(\w+)"))
            {
                if (run.Add(call.Value)) RunMethod(s, Code, call, editorInScript);
            }
            s.Save();
            return 0;
        }

        /// <summary>Field_GetSelection, Field_SetSelection and Field_InsertStringInText in script order.</summary>
        private void RunFieldStatements(ClientState s, string Code, string field)
        {
            string f = Regex.Escape(field);
            Regex statement = new Regex(@"Field_GetSelection\(" + f + @"|Field_SetSelection\(" + f + @",\s*iStartPos\s*([+-])\s*(\d+),\s*(\d+)\)|Field_InsertStringInText\(" + f + @",\s*""((?:[^""]|"""")*)""\)");
            int iStartPos = s.Caret;
            foreach (Match m in statement.Matches(Code))
            {
                if (m.Value.StartsWith("Field_GetSelection"))
                {
                    iStartPos = s.Caret;
                }
                else if (m.Value.StartsWith("Field_SetSelection"))
                {
                    int n = int.Parse(m.Groups[2].Value);
                    s.Caret = iStartPos + (m.Groups[1].Value == "+" ? n : -n);
                    s.Selection = int.Parse(m.Groups[3].Value);
                }
                else
                {
                    // The selection is replaced and the selection start stays where the text begins.
                    string text = m.Groups[4].Value.Replace("\"\"", "\"");
                    s.Script = s.Script.Substring(0, s.Caret - 1) + text + s.Script.Substring(s.Caret - 1 + s.Selection);
                    s.Selection = 0;
                }
            }
        }

        private void RunMethod(ClientState s, string Code, Match call, bool editorInScript)
        {
            string method = call.Groups[1].Value;
            string argument = call.Groups[2].Value;
            switch (method)
            {
                case "AddReportName": Send(method, s.All("report")); break;
                case "AddConstantName": Send(method, s.All("constant")); break;
                case "AddProcName": Send(method, s.All("procedure")); break;
                case "AddFieldName": Send(method, s.All("field")); break;
                case "AddTableName": Send(method, s.All("table")); break;
                case "AddFunctionName":
                    // The global function walk sends names; the form walk sends script, tab, form.
                    if (argument != "sTmp") Send(method, s.All("function"));
                    break;
                case "AddFormName":
                    bool scripts = Code.Contains("OLE_RunMethod(\"AddFunctionName\", sTmp)");
                    foreach (string form in s.All("form"))
                    {
                        Send(method, new[] { form });
                        Send("AddWindowName", s.OfForm("window", form));
                        if (scripts) Send("AddFunctionName", s.OfForm("formscript", form));
                    }
                    break;
                case "ResourceExtractCompleted": Send(method, new[] { "" }); break;
                case "AddCode":
                    string script = editorInScript ? s.Script : "";
                    int iPos = 1;
                    string last = "";
                    while (iPos < script.Length)
                    {
                        int length = script.Length - 200 > iPos ? 200 : script.Length - iPos + 1;
                        last = script.Substring(iPos - 1, length);
                        Send(method, new[] { last });
                        iPos = length == 200 ? iPos + 200 : script.Length;
                    }
                    if (Code.Contains("\"ScriptSourceExtractCompleted\"")) Send("ScriptSourceExtractCompleted", new[] { last });
                    break;
                case "SetKeyBuffer":
                    if (!editorInScript) break;
                    int iLength = s.Caret > 254 ? 255 : s.Caret - 1;
                    Send(method, new[] { s.Script.Substring(s.Caret - iLength - 1, iLength) });
                    break;
                case "SetScriptWindowOpenClosed":
                    Send(method, new[] { editorInScript && s.Get("focused") == "1" ? "1" : "0" });
                    break;
            }
        }

        private void Send(string method, IEnumerable<string> values)
        {
            foreach (string value in values)
            {
                cHandler.GetType().GetMethod(method, new[] { typeof(string) }).Invoke(cHandler, new object[] { value });
            }
        }
    }

    /// <summary>
    /// The client's state file: name=value lines (a name may repeat), then the editor's script text
    /// after a line [script].
    /// </summary>
    internal class ClientState
    {
        private readonly string sFile = Environment.GetEnvironmentVariable("DYNAMICS_STANDIN");
        private readonly List<KeyValuePair<string, string>> cValues = new List<KeyValuePair<string, string>>();
        public string Script = "";

        public static ClientState Load()
        {
            ClientState s = new ClientState();
            string text = File.ReadAllText(s.sFile).Replace("\r\n", "\n");
            int iScript = text.IndexOf("[script]\n");
            if (iScript >= 0)
            {
                s.Script = text.Substring(iScript + 9).Replace("\n", "\r");
                text = text.Substring(0, iScript);
            }
            foreach (string line in text.Split('\n'))
            {
                int i = line.IndexOf('=');
                if (i > 0) s.cValues.Add(new KeyValuePair<string, string>(line.Substring(0, i).Trim(), line.Substring(i + 1)));
            }
            return s;
        }

        public void Save()
        {
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, string> v in cValues) sb.Append(v.Key + "=" + v.Value + "\n");
            // Written aside and renamed over the file, so a reader never sees half of it.
            File.WriteAllText(sFile + ".new", sb + "[script]\n" + Script.Replace("\r", "\n"));
            File.Replace(sFile + ".new", sFile, null);
        }

        public bool Dexterity { get { return Get("product") == "Dexterity"; } }

        public string Get(string name)
        {
            List<string> all = All(name);
            return all.Count == 0 ? "" : all[0];
        }

        /// <summary>Every value of a name; a '|' in a value stands for the tab the client sends.</summary>
        public List<string> All(string name)
        {
            return cValues.FindAll(v => v.Key == name).ConvertAll(v => v.Value.Replace("|", "\t"));
        }

        public List<string> OfForm(string name, string form)
        {
            return All(name).FindAll(v => v.EndsWith("\t" + form));
        }

        private void Set(string name, string value)
        {
            cValues.RemoveAll(v => v.Key == name);
            cValues.Add(new KeyValuePair<string, string>(name, value));
        }

        /// <summary>The editor's selection start, 1 for the first character.</summary>
        public int Caret { get { return int.Parse(Get("caret")); } set { Set("caret", value.ToString()); } }
        public int Selection { get { return Get("selection") == "" ? 0 : int.Parse(Get("selection")); } set { Set("selection", value.ToString()); } }
    }
}
