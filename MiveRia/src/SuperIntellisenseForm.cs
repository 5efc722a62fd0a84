/*
 * Defines a form that, outside the designer, is created as a child of the desktop window with a
 * resizable frame. Subscribers to ProcessMessage see each window message before default handling
 * and can suppress it.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace MiveRia {
    public class SuperIntellisenseForm:Form {
        #region Desktop PInvoke
        [DllImport("user32.dll", EntryPoint = "GetDesktopWindow")]
        public static extern IntPtr GetDesktopWindow();
        #endregion

        public SuperIntellisenseForm() {
            InitializeComponent();
        }

        /// <summary>
        /// Handlers get the message by reference and set bCancel to true to skip base processing.
        /// </summary>
        public delegate void WndProcEvent(ref Message m, out bool bCancel);
        public event WndProcEvent ProcessMessage;

        protected override CreateParams CreateParams {
            get {
                CreateParams cpp = base.CreateParams;
                if (!this.DesignMode) {
                    const int WS_CHILD = 0x40000000;
                    const int WS_CLIPSIBLINGS = 0x04000000;
                    const int WS_THICKFRAME = 0x00040000;

                    const int WS_EX_LAYERED = 0x00080000;
                    // Assignment replaces the base style instead of combining with it, so only
                    // these three style bits remain.
                    cpp.Style = WS_CHILD | WS_CLIPSIBLINGS | WS_THICKFRAME;
                    cpp.ExStyle &= WS_EX_LAYERED;

                    cpp.Parent = GetDesktopWindow();
                }
                return cpp;
            }
        }

        protected override void WndProc(ref Message m) {
            bool bCancel = false;
            if (ProcessMessage != null) {
                // With several subscribers, each call overwrites bCancel, so only the last
                // handler's value decides.
                ProcessMessage(ref m, out bCancel);
            }
            if (!bCancel) {
                base.WndProc(ref m);
            }
        }

        private void InitializeComponent() {
            this.SuspendLayout();
            this.ClientSize = new System.Drawing.Size(284, 262);
            this.Name = "SuperIntellisenseForm";
            this.Load += new System.EventHandler(this.SuperIntellisenseForm_Load);
            this.ResumeLayout(false);
        }

        private void SuperIntellisenseForm_Load(object sender, EventArgs e) {
        }
    }
}
