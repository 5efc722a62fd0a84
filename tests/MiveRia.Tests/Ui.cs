using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace MiveRia.Tests
{
    /// <summary>
    /// Runs form tests on one UI thread with a message loop (under Xvfb), and answers the modal
    /// dialogs they open in the order the test queued the answers.
    /// </summary>
    public static class Ui
    {
        static Form host;
        static readonly Queue<Func<Form, bool>> answers = new Queue<Func<Form, bool>>();
        static readonly AutoResetEvent done = new AutoResetEvent(false);
        static Action pending;
        static Exception error;

        static void Start()
        {
            if (host != null) return;
            ManualResetEvent ready = new ManualResetEvent(false);
            Thread t = new Thread(() =>
            {
                Form form = new Form { ShowInTaskbar = false };
                form.Load += (s, e) => { host = form; ready.Set(); };
                // Actions run from the timer rather than through Invoke: under Mono, BeginInvoke
                // on a form created inside an Invoke never runs.
                System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 20 };
                timer.Tick += (s, e) =>
                {
                    Action action = Interlocked.Exchange(ref pending, null);
                    if (action != null)
                    {
                        try { action(); }
                        catch (Exception x) { error = x; }
                        done.Set();
                    }
                };
                timer.Start();
                // A second timer, since a timer does not tick again while its own tick runs a dialog.
                System.Windows.Forms.Timer answerTimer = new System.Windows.Forms.Timer { Interval = 100 };
                answerTimer.Tick += (s, e) => Answer();
                answerTimer.Start();
                Application.Run(form);
            });
            t.IsBackground = true;
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            ready.WaitOne();
        }

        public static void Run(Action action)
        {
            lock (done)
            {
                lock (answers) { Start(); }
                error = null;
                pending = action;
                done.WaitOne();
                lock (answers) { answers.Clear(); }
                if (error != null) throw new Exception("UI action failed", error);
            }
        }

        /// <summary>The next modal form that opens is handed to this answer.</summary>
        public static void Then(Func<Form, bool> answer)
        {
            lock (answers) { answers.Enqueue(answer); }
        }

        public static void ThenClick(string buttonText)
        {
            Then(f => { Click(f, buttonText); return true; });
        }

        static void Answer()
        {
            foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
            {
                if (!f.Modal || !f.Visible || f.InvokeRequired) continue;
                Func<Form, bool> answer;
                lock (answers)
                {
                    if (answers.Count == 0) return;
                    answer = answers.Peek();
                }
                if (answer(f)) lock (answers) { answers.Dequeue(); }
            }
        }

        public static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true).Single();
        }

        public static IEnumerable<Control> All(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                yield return c;
                foreach (Control k in All(c)) yield return k;
            }
        }

        public static void Click(Form f, string buttonText)
        {
            All(f).OfType<Button>().First(b => b.Text.Replace("&", "") == buttonText).PerformClick();
        }

        /// <summary>Types a file name into Mono's file dialog and presses its Save button.</summary>
        public static void ThenSaveAs(string path)
        {
            Then(f =>
            {
                Label label = All(f).OfType<Label>().FirstOrDefault(l => l.Text == "File name:");
                if (label == null) return false;
                All(f).OfType<ComboBox>().OrderBy(c => Math.Abs(c.Top - label.Top)).First().Text = path;
                Click(f, "Save");
                return true;
            });
        }
    }
}
