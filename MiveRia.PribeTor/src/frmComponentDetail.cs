using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace MiveRia.PribeTor
{
    /// <summary>
    /// Edits the object text and script text of a component, or of one of its sub-components
    /// together with the sub-component's ID and object type. Nothing is written back unless the
    /// user presses OK.
    /// </summary>
    internal partial class frmComponentDetail : Form
    {
        private PribeTor cPribeTor;                          // Reference to the PribeTor class
        private Boolean bNewSubComponent;                    // True when the sub-component is being added
        private List<tblSubComponent> cSubComponents;        // The component's sub-components, for the ID check

        public Boolean UserAcceptedChanges;
        public tblComponent CurrentComponent;
        public tblSubComponent CurrentSubComponent;

        public frmComponentDetail(PribeTor pPribeTor, tblComponent pComponent, tblSubComponent pSubComponent,
            Boolean pNewSubComponent, List<tblSubComponent> pSubComponents)
        {
            cPribeTor = pPribeTor;
            CurrentComponent = pComponent;
            CurrentSubComponent = pSubComponent;
            bNewSubComponent = pNewSubComponent;
            cSubComponents = pSubComponents;
            InitializeComponent();
        }

        private void frmComponentDetail_Load(object sender, EventArgs e)
        {
            cboObjectType.Items.Clear();
            foreach (String strItem in Enum.GetNames(typeof(colObjectType.enObjectType)))
                cboObjectType.Items.Add(strItem);

            if (CurrentSubComponent != null)
            {
                this.Text = "Sub Component of " + CurrentComponent.ComponentName.Value;
                txtSubComponentID.Text = CurrentSubComponent.SubComponentID.Value;
                cboObjectType.SelectedIndex = (int)CurrentSubComponent.ObjectType.Value;
                txtObjectText.Text = CurrentSubComponent.ObjectText;
                txtScriptText.Text = CurrentSubComponent.ScriptText;
            }
            else
            {
                this.Text = "Component " + CurrentComponent.ComponentName.Value;
                txtSubComponentID.Enabled = false;
                cboObjectType.Enabled = false;
                txtObjectText.Text = CurrentComponent.ObjectText;
                txtScriptText.Text = CurrentComponent.ScriptText;
            }
        }

        private void cmdOK_Click(object sender, EventArgs e)
        {
            if (CurrentSubComponent != null)
            {
                // A sub-component ID is part of the key, so it may not be used twice in one component.
                foreach (tblSubComponent cOther in cSubComponents)
                {
                    if (cOther != CurrentSubComponent && cOther.SubComponentID.Value == txtSubComponentID.Text.Trim())
                    {
                        MessageBox.Show("Sub Component ID " + txtSubComponentID.Text + " is already used.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                }
                CurrentSubComponent.ComponentName.Value = CurrentComponent.ComponentName.Value;
                CurrentSubComponent.SubComponentID.Value = txtSubComponentID.Text;
                CurrentSubComponent.ObjectType.Value = (colObjectType.enObjectType)Enum.Parse(typeof(colObjectType.enObjectType), cboObjectType.Text);
                CurrentSubComponent.ObjectText = txtObjectText.Text;
                CurrentSubComponent.ScriptText = txtScriptText.Text;
            }
            else
            {
                CurrentComponent.ObjectText = txtObjectText.Text;
                CurrentComponent.ScriptText = txtScriptText.Text;
            }
            UserAcceptedChanges = true;
            this.Close();
        }

        private void cmdCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
