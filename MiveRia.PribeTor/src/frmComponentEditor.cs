using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace MiveRia.PribeTor
{
    internal partial class frmComponentEditor : Form
    {
        /// <summary>
        /// wmCleared means nothing is loaded, wmNewRecord means the typed name was not found in the
        /// store, and wmExistingRecord means it was loaded from the store.
        /// </summary>
        private enum enWindowMode
        {
            wmCleared,
            wmNewRecord,
            wmExistingRecord
        }

        private PribeTor cPribeTor;            // Reference to the PribeTor class
        private enWindowMode WindowMode;         // Current Window Mode
        private Boolean ChangesHaveBeenMade;     // Whether or not changes have been made to this record since it was last saved

        private tblComponent cCurrentComponent;  // Current record
        /// <summary>
        /// The order of this list matches the rows of lisSubComponents.
        /// </summary>
        private List<tblSubComponent> cCurrentSubComponents;
        
        // Start:   RefreshControlContents
        // Updates the data on the screen with the contents of the current record
        private void RefreshControlContents()
        {
            // components
            txtComponentName.Text = cCurrentComponent.ComponentName.Value;
            txtDescription.Text = cCurrentComponent.Description.Value;
            // The index is taken straight from the enum value, which only matches because
            // InitializeControls fills the combo from Enum.GetNames in declaration order, and only
            // while the enum values run 0, 1, 2 and so on.
            cboWindowType.SelectedIndex = (int)cCurrentComponent.WindowType.Value;
            cboObjectType.SelectedIndex = (int)cCurrentComponent.ObjectType.Value;
            RefreshSubComponentList();
            // Setting the controls above fires their change handlers, which mark the record as
            // changed, so the flag is reset only after every control has been filled.
            ChangesHaveBeenMade = false;
        }
        // End:     RefreshControlContents


        // Start:   RefreshSubComponentList
        private void RefreshSubComponentList()
        {
            int intSubComp = 0;

            lisSubComponents.Items.Clear();
            // This follows the stored ObjectType, not the combo. The combo handler keeps the two
            // in step.
            if (cCurrentComponent.ObjectType.Value == colObjectType.enObjectType.SuperComponent)
            {
                foreach (tblSubComponent cItem in cCurrentSubComponents)
                {
                    // The first column holds the position in cCurrentSubComponents. Its width is
                    // zero in the designer. Rows are added in list order, so a selected row index
                    // is also the list index used by edit and delete.
                    ListViewItem cItemRow = new ListViewItem(intSubComp.ToString());
                    cItemRow.SubItems.Add(cItem.SubComponentID.Value);
                    cItemRow.SubItems.Add(cItem.ObjectType.Value.ToString());
                    lisSubComponents.Items.Add(cItemRow);
                    intSubComp++;
                }
            }
        }
        // End:     RefreshSubComponentList


        // Start:   RestartWindow
        // Clears all the controls and places the window in a editable mode
        private void RestartWindow()
        {
            WindowMode = enWindowMode.wmCleared;
            // This must come before InitializeControls, because its SelectedIndex = 0 fires
            // cboObjectType_SelectedIndexChanged, which writes into cCurrentComponent.
            cCurrentComponent = new tblComponent();
            cCurrentSubComponents = new List<tblSubComponent>();
            // This replaces the combo items the designer put in and selects the first entry, so
            // UpdateControls below has text to parse.
            InitializeControls();
            UpdateControls();
            RefreshControlContents();
            txtComponentName.Focus();
            ChangesHaveBeenMade = false;
        }
        // End:     RestartWindow


        // Start:   UpdateControls
        // Sets all the controls to their correct enabled/disabled state
        private void UpdateControls()
        {
            // Disable fields based on load mode
            switch (WindowMode)
            {
                case enWindowMode.wmCleared:
                    // The name is the record's key, so it can only be typed while nothing is
                    // loaded; only RestartWindow unlocks it again.
                    txtComponentName.Enabled = true;
                    break;
                case enWindowMode.wmExistingRecord:
                    txtComponentName.Enabled = false;
                    break;
                case enWindowMode.wmNewRecord:
                    txtComponentName.Enabled = false;
                    break;
            }

            // Disable the blank controls for super components
            if ((colObjectType.enObjectType)Enum.Parse(typeof(colObjectType.enObjectType), cboObjectType.Text) == colObjectType.enObjectType.SuperComponent)
            {
                lisSubComponents.Enabled = true;
                cmdAddLine.Enabled = true;

                if (lisSubComponents.SelectedItems.Count == 0)
                {
                    cmdObjectText.Enabled = false;
                    cmdDeleteLine.Enabled = false;
                }
                else
                {
                    cmdObjectText.Enabled = true;
                    cmdDeleteLine.Enabled = true;
                }
            }
            else
            {
                lisSubComponents.Enabled = false;
                // For other object types, Object Text edits the component itself, so it stays
                // available without a selection.
                cmdObjectText.Enabled = true;

                // Hide the option to add new lines
                cmdAddLine.Enabled = false;

                // Hide the option to delete lines as well
                cmdDeleteLine.Enabled = false;
            }
        }
        // End:     UpdateControls


        // Start:   InitializeControls
        // Sets up all the choices in the combo boxes
        private void InitializeControls()
        {
            String[] arrWindowType = Enum.GetNames(typeof(colWindowType.enWinType));
            String[] arrObjectType = Enum.GetNames(typeof(colObjectType.enObjectType));

            cboWindowType.Items.Clear();
            foreach (String strItem in arrWindowType)
                cboWindowType.Items.Add(strItem);

            cboObjectType.Items.Clear();
            foreach (String strItem in arrObjectType)
                cboObjectType.Items.Add(strItem);

            cboObjectType.SelectedIndex = 0;
            cboWindowType.SelectedIndex = 0;
        }
        // End:     InitializeControls


        // Start:   Constructor for frmComponentEditor
        public frmComponentEditor(PribeTor pPribeTor)
        {
            cPribeTor = pPribeTor;
            InitializeComponent();
        }
        // End:     Constructor for frmComponentEditor


        // Start:   frmComponentEditor_Load
        private void frmComponentEditor_Load(object sender, EventArgs e)
        {
            RestartWindow();
        }
        // End:     frmComponentEditor_Load


        // Start:   txtComponentName_Leave
        private void txtComponentName_Leave(object sender, EventArgs e)
        {
            try
            {
                // A blank name is ignored, so the window stays in wmCleared and the name box stays
                // editable.
                if (txtComponentName.Text != "")
                {
                    if (cPribeTor.ComponentExists(txtComponentName.Text))
                    {
                        cCurrentComponent = cPribeTor.LoadComponent(txtComponentName.Text, out cCurrentSubComponents);
                        WindowMode = enWindowMode.wmExistingRecord;
                        UpdateControls();
                        RefreshControlContents();
                    }
                    else
                    {
                        cCurrentComponent = new tblComponent();

                        // A name not found in the store starts a new record stamped with the
                        // current user and machine.
                        cCurrentComponent.ComponentName.Value = txtComponentName.Text;
                        cCurrentComponent.CreatedByUserID.Value = Environment.UserName;
                        cCurrentComponent.CreatedMachine.Value = Environment.MachineName;
                        cCurrentComponent.Changed.Value = true;

                        cCurrentSubComponents = new List<tblSubComponent>();

                        WindowMode = enWindowMode.wmNewRecord;
                        UpdateControls();
                        RefreshControlContents();
                    }
                }
            }
            catch (Exception f)
            {
                DisplayError("LoadComponent: " + f.ToString());
            }
        }
        // End:     txtComponentName_Leave

        private void txtComponentName_TextChanged(object sender, EventArgs e)
        {

        }


        // Start:   AssembleComponent
        private tblComponent AssembleComponent()
        {
            tblComponent pComponent = new tblComponent();
            
            // components
            pComponent.ComponentName.Value                 = txtComponentName.Text;
            pComponent.Description.Value                   = txtDescription.Text;
            pComponent.WindowType.Value                    = (colWindowType.enWinType)Enum.Parse(typeof(colWindowType.enWinType), (String)cboWindowType.Items[cboWindowType.SelectedIndex]);
            pComponent.ObjectType.Value                    = (colObjectType.enObjectType)Enum.Parse(typeof(colObjectType.enObjectType), (String)cboObjectType.Items[cboObjectType.SelectedIndex]);
            // Object and script text are not on this form. They come from cCurrentComponent, which
            // the detail form replaces in cmdObjectText_Click.
            pComponent.ObjectText                          = cCurrentComponent.ObjectText;
            pComponent.ScriptText                          = cCurrentComponent.ScriptText;
            pComponent.Changed.Value                       = true;
            // The text IDs and creator stamps are carried over unchanged, so that Save replaces the
            // stored text chains. The changed-by stamps below are set to the current user and machine
            // on every save.
            pComponent.ObjectTextID.Value                  = cCurrentComponent.ObjectTextID.Value;
            pComponent.ScriptTextID.Value                  = cCurrentComponent.ScriptTextID.Value;
            pComponent.CreatedByUserID.Value               = cCurrentComponent.CreatedByUserID.Value;
            pComponent.CreatedMachine.Value                = cCurrentComponent.CreatedMachine.Value;
            pComponent.ChangedByUserID.Value               = Environment.UserName;
            pComponent.ChangedMachine.Value                = Environment.MachineName;

            pComponent.LastSubmittedDate.Value             = cCurrentComponent.LastSubmittedDate.Value;
            return pComponent;
        }
        // End:     AssembleComponent


        // Start:   cmdSave_Click
        private void cmdSave_Click(object sender, EventArgs e)
        {
            // The assembled record replaces the current one before the save is tried, so a retry
            // after an error sends the same values. ChangesHaveBeenMade stays set after an error, so
            // the callers that save first can tell that the save failed.
            cCurrentComponent = AssembleComponent();
            try
            {
                cPribeTor.SaveComponent(cCurrentComponent, cCurrentSubComponents);
                // The window is cleared only after a successful save; on error the entered values
                // stay on screen.
                RestartWindow();
            }
            catch (Exception f)
            {
                DisplayError("SaveComponent: " + f.ToString());
            }
        }
        // End:     cmdSave_Click


        // Start:   DisplayError
        // Shows a messagebox with an appropriately formatted form
        private void DisplayError(String ErrorMessage)
        {
            MessageBox.Show(ErrorMessage, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        // End:     DisplayError


        // Start:   PromptSaveChanges
        // Shows a messagebox asking if the user wants to save their changes
        private DialogResult PromptSaveChanges()
        {
            return MessageBox.Show("You have unsaved changes. Would you like to save them now?", "Save changes?", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
        }
        // End:     PromptSaveChanges


        // Start:   cmdClear_Click
        private void cmdClear_Click(object sender, EventArgs e)
        {
            if (WindowMode != enWindowMode.wmCleared)   // If a record is loaded
            {
                if (ChangesHaveBeenMade)                // If changes have been made to the record
                {
                    DialogResult pDialogResult = PromptSaveChanges();
                    if (pDialogResult == DialogResult.Yes)
                    {
                        cmdSave_Click(sender, e);
                        if (ChangesHaveBeenMade)        // The save failed, so the edits stay on screen
                            return;
                    }
                    else if (pDialogResult == DialogResult.Cancel)
                        return;
                }
            }

            RestartWindow();
        }
        // End:     cmdClear_Click


        // Start:   cmdDelete_Click
        private void cmdDelete_Click(object sender, EventArgs e)
        {
            if (WindowMode != enWindowMode.wmCleared)
                if (MessageBox.Show("Are you sure you want to delete this component? This operation cannot be reversed.", "Delete Component?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    // A record in wmNewRecord was never stored, so it is only cleared.
                    if (WindowMode == enWindowMode.wmExistingRecord)
                        cPribeTor.DeleteComponent(cCurrentComponent);
                    RestartWindow();
                }
        }
        // End:     cmdDelete_Click


        // Start:   All the ChangesHaveBeenMade events
        private void txtDescription_TextChanged(object sender, EventArgs e)
        {
            ChangesHaveBeenMade = true;
        }
        private void cboWindowType_SelectedIndexChanged(object sender, EventArgs e)
        {
            ChangesHaveBeenMade = true;
        }
        private void cboObjectType_SelectedIndexChanged(object sender, EventArgs e)
        {
            ChangesHaveBeenMade = true;
            UpdateControls();
            // This keeps the stored type in step with the combo, because RefreshSubComponentList
            // and AssembleComponent's callers read the record rather than the control.
            cCurrentComponent.ObjectType.Value = (colObjectType.enObjectType)Enum.Parse(typeof(colObjectType.enObjectType), cboObjectType.Text);
        }
        // End:     All the ChangesHaveBeenMade events


        // Start:   frmComponentEditor_FormClosing
        // This is called when the user clicks the red x in the right corner of the form
        // This allows prompts to save their changes before closing the window
        private void frmComponentEditor_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only a close started by the user prompts; other close reasons skip the
            // unsaved-changes check.
            if (e.CloseReason == CloseReason.UserClosing)   // if the user clicked the red x
            {
                if (WindowMode != enWindowMode.wmCleared)   // If a record is loaded
                {
                    if (ChangesHaveBeenMade)                // If changes have been made to the record
                    {
                        DialogResult pDialogResult = PromptSaveChanges();
                        if (pDialogResult == DialogResult.Yes)
                        {
                            cmdSave_Click(sender, e);
                            e.Cancel = ChangesHaveBeenMade;     // The save failed, so the window stays open
                        }
                        else if (pDialogResult == DialogResult.Cancel)
                            e.Cancel = true;
                    }
                }
            }
        }
        // End:     frmComponentEditor_FormClosing


        // Lookup button 1
        private void cmdLookup1_Click(object sender, EventArgs e)
        {
            frmComponentLookup pfrmComponentLookup = new frmComponentLookup(cPribeTor);

            pfrmComponentLookup.ShowDialog();
            // The save prompt comes only after a component was picked, so cancelling the lookup
            // leaves the current record untouched.
            if (pfrmComponentLookup.ItemSelected)
            {
                if (WindowMode != enWindowMode.wmCleared)       // If a record is loaded
                {
                    if (ChangesHaveBeenMade)                    // If changes have been made to the record
                    {
                        DialogResult pDialogResult =  PromptSaveChanges();
                        if (pDialogResult == DialogResult.Yes)
                        {
                            cmdSave_Click(sender, e);
                            if (ChangesHaveBeenMade)    // The save failed, so the edits stay on screen
                                return;
                        }
                        else if (pDialogResult == DialogResult.Cancel)
                            return;
                    }
                }

                txtComponentName.Text = pfrmComponentLookup.SelectedComponentName;
                // Setting Text from code does not move focus, so Leave will not fire on its own;
                // this call loads the picked component or starts a new one.
                txtComponentName_Leave(sender, e);
            }
        }


        // Start:   lisSubComponents_SelectedIndexChanged
        private void lisSubComponents_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateControls();
        }
        // End:     lisSubComponents_SelectedIndexChanged


        // Start:   cmdAddLine_Click
        private void cmdAddLine_Click(object sender, EventArgs e)
        {
            tblSubComponent pNewSubComponent = new tblSubComponent();
            // The identifier is only a placeholder. The detail form may return a different object,
            // and it is appended only if the user accepts.
            pNewSubComponent.SubComponentID.Value = "NEW_SUBCOMPONENT";
            

            frmComponentDetail pfrmComponentDetail = new frmComponentDetail(this.cPribeTor,
                cCurrentComponent, pNewSubComponent, true, cCurrentSubComponents);
            pfrmComponentDetail.ShowDialog();
            if (pfrmComponentDetail.UserAcceptedChanges)
            {
                pNewSubComponent = pfrmComponentDetail.CurrentSubComponent;
                cCurrentSubComponents.Add(pNewSubComponent);
                RefreshSubComponentList();
                ChangesHaveBeenMade = true;
            }
        }
        // End:     cmdAddLine_Click


        // Start:   cmdObjectText_Click
        private void cmdObjectText_Click(object sender, EventArgs e)
        {
            if ((colObjectType.enObjectType)Enum.Parse(typeof(colObjectType.enObjectType),cboObjectType.Text) == colObjectType.enObjectType.SuperComponent)
            {
                if (lisSubComponents.SelectedItems.Count > 0)
                {
                    // MultiSelect is off in the designer, so at most one row is selected.
                    tblSubComponent pSelectedSubComponent = cCurrentSubComponents[lisSubComponents.SelectedIndices[0]];

                    // show the detail form and set it's values
                    frmComponentDetail pfrmComponentDetail = new frmComponentDetail(this.cPribeTor,
                        this.cCurrentComponent, pSelectedSubComponent, false, cCurrentSubComponents);
                    pfrmComponentDetail.ShowDialog();
                    if (pfrmComponentDetail.UserAcceptedChanges)
                    {
                        cCurrentSubComponents[lisSubComponents.SelectedIndices[0]] = pfrmComponentDetail.CurrentSubComponent;
                        RefreshSubComponentList();
                        ChangesHaveBeenMade = true;
                    }
                }
            }
            else
            {
                frmComponentDetail pfrmComponentDetail = new frmComponentDetail(this.cPribeTor,
                    this.cCurrentComponent, null, false, cCurrentSubComponents);
                pfrmComponentDetail.ShowDialog();
                if (pfrmComponentDetail.UserAcceptedChanges)
                {
                    // Assign current component values
                    cCurrentComponent = pfrmComponentDetail.CurrentComponent;
                    ChangesHaveBeenMade = true;
                }
            }
        }
        // End:     cmdObjectText_Click


        // Start:   cmdDeleteLine_Click
        private void cmdDeleteLine_Click(object sender, EventArgs e)
        {
            if (lisSubComponents.SelectedItems.Count > 0)
            {
                if (MessageBox.Show("Are you sure you want to remove this subcomponent?", "Remove Subcomponent?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    cCurrentSubComponents.RemoveAt(lisSubComponents.SelectedIndices[0]);
                    RefreshSubComponentList();
                    ChangesHaveBeenMade = true;
                }
            }
        }
        // End:     cmdDeleteLine_Click


        // Start:   lisSubComponents_DoubleClick
        private void lisSubComponents_DoubleClick(object sender, EventArgs e)
        {
            // A double-click on empty space selects nothing, so it opens no editor.
            if (lisSubComponents.SelectedItems.Count > 0)
                cmdObjectText_Click(sender, e);
        }
        // End:     lisSubComponents_DoubleClick
    }
}
