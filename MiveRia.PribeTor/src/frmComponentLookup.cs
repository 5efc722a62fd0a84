using System;
using System.Windows.Forms;

namespace MiveRia.PribeTor
{
    /// <summary>
    /// Lists the catalogue's component names so one can be picked for the component editor.
    /// </summary>
    internal partial class frmComponentLookup : Form
    {
        private PribeTor cPribeTor;              // Reference to the PribeTor class

        public Boolean ItemSelected;             // True once the user picked a component
        public String SelectedComponentName = "";

        public frmComponentLookup(PribeTor pPribeTor)
        {
            cPribeTor = pPribeTor;
            InitializeComponent();
        }

        private void frmComponentLookup_Load(object sender, EventArgs e)
        {
            lisComponents.Items.Clear();
            foreach (tblComponent cComponent in cPribeTor.tpComponents.GetList("ORDER BY [Component Name]"))
                lisComponents.Items.Add(cComponent.ComponentName.Value);
        }

        private void cmdSelect_Click(object sender, EventArgs e)
        {
            if (lisComponents.SelectedIndex == -1)
                return;

            SelectedComponentName = lisComponents.SelectedItem.ToString();
            ItemSelected = true;
            this.Close();
        }

        private void cmdCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
