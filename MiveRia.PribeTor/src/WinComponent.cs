/*
 * Describes a named component with a window type and a list of child components of the same type,
 * so instances nest into a tree.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace MiveRia.PribeTor
{
    public class WinComponent
    {
        public enum enWinType
        {
            wtAllTypes = 0,
            wtMasterfile = 1,
            wtSecondary = 2,
            wtLookup = 3,
        }
        public enum enObjectType
        {
            otGeneral = 0,
            otButton = 1,
            otWindowSeperator = 2,
            otToolbarLine = 3,
            otWindowPrint = 4,
            otHiddenField = 5,
            otField = 6,
        }
        /// <summary>
        /// Defaults to wtAllTypes, the enum's zero value, until it is set.
        /// </summary>
        public WinComponent.enWinType WindowType;
        public string Name = "";
        /// <summary>
        /// Starts empty rather than null, so children can be added without a null check.
        /// </summary>
        public List<WinComponent> SubObjects = new List<WinComponent>();
    }

}
