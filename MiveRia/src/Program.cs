/*
 * Starts the application's main form. Unless the first argument is "LOADUPDATES", it first checks
 * for running processes named MiveRia and exits if more than one is still present after a
 * five-second wait.
 */
using System;
using System.Windows.Forms;

namespace MiveRia {
    static class Program {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] sParams) {
            bool bRunWhenOpen = false;

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // No arguments, or a first argument other than "LOADUPDATES", turns on the
            // single-instance check.
            if (sParams == null) {
                bRunWhenOpen = true;
            } else {
                if (sParams.Length == 0) {
                    bRunWhenOpen = true;
                } else if (sParams[0] != "LOADUPDATES") {
                    bRunWhenOpen = true;
                }
            }

            if (bRunWhenOpen) {
                System.Diagnostics.Process[] oProcess = System.Diagnostics.Process.GetProcessesByName("MiveRia");
                if (oProcess != null) {
                    // The count includes this process, so a length above one means another
                    // instance exists; one that ends within the five-second wait no longer blocks
                    // startup.
                    if (oProcess.Length > 1) {
                        System.Threading.Thread.Sleep(5000);
                        oProcess = System.Diagnostics.Process.GetProcessesByName("MiveRia");
                        if (oProcess != null) {
                            if (oProcess.Length > 1) {
                                return;
                            }
                        }
                    }
                }
            }

            // The arguments are handed to the form unchanged, and the using block disposes it once
            // Run returns.
            using (MiveRia oViewForm = new MiveRia(sParams)) {
                Application.Run(oViewForm);
            }
        }
    }
}
