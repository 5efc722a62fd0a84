using System.Text;

namespace MiveRia
{
    /// <summary>
    /// Tells which window the user is typing in.
    /// </summary>
    public class CaretPosition
    {
        /// <summary>
        /// Gives the title of the foreground window, such as "Support Debugging Tool Setup".
        /// </summary>
        public void GetActiveProcess(out string sProcess)
        {
            StringBuilder sbTitle = new StringBuilder(256);
            MiveRia.GetWindowText((int)MiveRia.GetForegroundWindow(), sbTitle, 256);
            sProcess = sbTitle.ToString();
        }
    }
}
