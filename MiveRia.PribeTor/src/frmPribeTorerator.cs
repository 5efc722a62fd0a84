/*
 * Lets the user pick a window type, size and an ordered set of components, then builds the window
 * through one shared PribeTor instance. On load, PribeTor is initialised and the window-type combo
 * is filled from the enum names. Each type change reloads the available list with components of
 * that type or of AllWindowTypes. Names move between the available and selected lists, and the
 * selected list can be reordered. Build passes the size constants and the selected names, in list
 * order, to BuildWindow. The component editor works on the same PribeTor, and the lists are
 * reloaded when it closes.
 */
using System;
using System.Windows.Forms;


namespace MiveRia.PribeTor
{
    public partial class frmPribeTorerator : Form
    {
        private PribeTor cPribeTor;
        private frmComponentEditor cComponentEditorWindow;
        /// <summary>
        /// Snapshot returned by tpComponents.GetList(); it is replaced on every refresh and only
        /// read there.
        /// </summary>
        private tblComponent[] ComponentsArray;

        private void InitializeControls()
        {
          // Window Type
          string[] WindowTypes = Enum.GetNames(typeof(colWindowType.enWinType));

          // Clears the items set in the designer, so the combo holds exactly the enum names.
          cboWindowType.Items.Clear();
          foreach (string WT in WindowTypes)
            cboWindowType.Items.Add(WT);
          // Drops the name Enum.GetNames returns first, which is the lowest value. For names [X,
          // A, B] the combo shows A and B.
          cboWindowType.Items.RemoveAt(0);

          // This changes the selection from -1 and fires cboWindowType_SelectedIndexChanged, so
          // the component list is filled here. That needs cPribeTor.Init to have run already.
          cboWindowType.SelectedIndex = 0;
          cboSeries.SelectedIndex     = 0;
        }
        public frmPribeTorerator()
        {
            // Created before the form loads; Init is deferred to the Load handler so its errors
            // can be caught and shown.
            cPribeTor = new PribeTor();
            InitializeComponent();
        }

        private void cmdExit_Click(object sender, EventArgs e)
        {
            this.Close();
        }
        /// <summary>
        /// Both lists are cleared, so any components already chosen are discarded whenever the
        /// window type changes or the editor closes.
        /// </summary>
        private void RefreshComponentsList()
        {
          lisAvailableComponents.Items.Clear();
          lisSelectedComponents.Items.Clear();

          // Get the list of defined components
          this.ComponentsArray = cPribeTor.tpComponents.GetList();

          foreach (tblComponent tComponent in this.ComponentsArray)
          {
            // cboWindowType.Text is always one of the enum names because the combo is a
            // DropDownList filled from Enum.GetNames, so Parse cannot fail here.
            if (tComponent.WindowType.Value == ((colWindowType.enWinType)Enum.Parse(typeof(colWindowType.enWinType), this.cboWindowType.Text)))
              this.lisAvailableComponents.Items.Add(tComponent.ComponentName.Value);
            else if (tComponent.WindowType.Value == colWindowType.enWinType.AllWindowTypes)
              this.lisAvailableComponents.Items.Add(tComponent.ComponentName.Value);
          }
        }

        private void frmPribeTorerator_Load(object sender, EventArgs e)
        {
          // Defaults both sizes to medium, so one radio in each group is always checked when Build
          // runs.
          rbHeightMedium.Checked = true;
          rbWidthMedium.Checked = true;

          try
          {
            // Must run before InitializeControls, because setting the combo's index triggers
            // RefreshComponentsList, which reads tpComponents.
            this.cPribeTor.Init();
            this.InitializeControls();
          }
          catch (Exception ex)
          {
            // Any failure leaves the combos unselected and the lists empty.
            MessageBox.Show("Error: " + ex.ToString(), "Error",
            MessageBoxButtons.OK,
            MessageBoxIcon.Error);

          }
        }
        private void ComponentEditortoolStripButton_Click(object sender, EventArgs e)
        {
          // ShowDialog is modal, so after it closes the editor is hidden and disposed. Its reference
          // is dropped here and a fresh editor is created on every click.
          if ((this.cComponentEditorWindow != null) && (!this.cComponentEditorWindow.Visible))
            this.cComponentEditorWindow = null;

          if (this.cComponentEditorWindow == null)
          {
            this.cComponentEditorWindow = new frmComponentEditor(this.cPribeTor);
            this.cComponentEditorWindow.ShowDialog();
            this.cComponentEditorWindow.Dispose();

            // Reloads because the editor may have added or changed components.
            this.RefreshComponentsList();
          }
        }
        private void cboWindowType_SelectedIndexChanged(object sender, EventArgs e)
        {
          this.RefreshComponentsList();
        }

        /// <summary>
        /// Moves the selected name to the end of the window list and keeps a selection in place, so
        /// repeated clicks move successive items.
        /// </summary>
        private void cmdAdd_Click(object sender, EventArgs e)
        {
          if (this.lisAvailableComponents.SelectedIndex == -1)
          return;

          this.lisSelectedComponents.Items.Add(this.lisAvailableComponents.SelectedItem);
          int iCurrentIndex = lisAvailableComponents.SelectedIndex; 
          this.lisAvailableComponents.Items.RemoveAt(this.lisAvailableComponents.SelectedIndex); 
         
           // Selects the item that slid into the removed slot. If the last item was removed, the
           // previous one is selected instead: with 4 items and index 3, the count becomes 3 and
           // index 2 is selected. An empty list keeps no selection.
           if (lisAvailableComponents.Items.Count > iCurrentIndex)
              { lisAvailableComponents.SelectedIndex = iCurrentIndex; }
           else if (lisAvailableComponents.Items.Count > 0)
              { lisAvailableComponents.SelectedIndex = iCurrentIndex - 1; }
        }

        /// <summary>
        /// Mirror of cmdAdd_Click: the name goes back to the end of the available list, regardless
        /// of its type.
        /// </summary>
        private void cmdRemove_Click(object sender, EventArgs e)
        {
         if (this.lisSelectedComponents.SelectedIndex == -1)
          return;

         this.lisAvailableComponents.Items.Add(this.lisSelectedComponents.SelectedItem);
         int iCurrentIndex = lisSelectedComponents.SelectedIndex;
         this.lisSelectedComponents.Items.RemoveAt(this.lisSelectedComponents.SelectedIndex); 
         
         if (lisSelectedComponents.Items.Count > iCurrentIndex)
            { lisSelectedComponents.SelectedIndex = iCurrentIndex; }
         else if (lisSelectedComponents.Items.Count > 0)
            { lisSelectedComponents.SelectedIndex = iCurrentIndex - 1; }
        }

        private void lisAvailableComponents_SelectedIndexChanged(object sender, EventArgs e)
        {
         UpdateControls();
        }

        private void lisSelectedComponents_SelectedIndexChanged(object sender, EventArgs e)
        {
         UpdateControls();
        }

        /// <summary>
        /// Runs on every selection change in either list. For 3 selected items with index 2 chosen,
        /// Up is enabled, and Down is disabled because 2 + 1 &lt; 3 is false.
        /// </summary>
        private void UpdateControls()
        {
         this.cmdAdd.Enabled = (this.lisAvailableComponents.SelectedIndex != -1);
         this.cmdRemove.Enabled = (this.lisSelectedComponents.SelectedIndex != -1);
         if (this.lisSelectedComponents.SelectedIndex != -1)
        {
         this.cmdMoveUp.Enabled = (this.lisSelectedComponents.SelectedIndex > 0);
         this.cmdMoveDown.Enabled = (this.lisSelectedComponents.SelectedIndex + 1) < this.lisSelectedComponents.Items.Count;
        }
         else
        {
         this.cmdMoveUp.Enabled = false;
         this.cmdMoveDown.Enabled = false;
        }
        }

        /// <summary>
        /// Only -1 is checked here; index 0 relies on UpdateControls having disabled this button.
        /// </summary>
        private void cmdMoveUp_Click(object sender, EventArgs e)
        {
          if (this.lisSelectedComponents.SelectedIndex == -1)
          return;

          string sOld = this.lisSelectedComponents.Items[this.lisSelectedComponents.SelectedIndex].ToString();
          // Swaps the two entries as strings.
          this.lisSelectedComponents.Items[this.lisSelectedComponents.SelectedIndex] = this.lisSelectedComponents.Items[this.lisSelectedComponents.SelectedIndex - 1].ToString();
          this.lisSelectedComponents.Items[this.lisSelectedComponents.SelectedIndex - 1] = sOld;
          // The decrement makes the selection follow the moved item.
          this.lisSelectedComponents.SelectedIndex--;
        }
        private void cmdMoveDown_Click(object sender, EventArgs e)
        {
         if (this.lisSelectedComponents.SelectedIndex == -1)
          return;

         string sOld = this.lisSelectedComponents.Items[this.lisSelectedComponents.SelectedIndex].ToString();
         this.lisSelectedComponents.Items[this.lisSelectedComponents.SelectedIndex] = this.lisSelectedComponents.Items[this.lisSelectedComponents.SelectedIndex + 1].ToString();
         this.lisSelectedComponents.Items[this.lisSelectedComponents.SelectedIndex + 1] = sOld;
         this.lisSelectedComponents.SelectedIndex++;
        }

        /// <summary>
        /// Height and width are chosen independently from the checked radio in each group.
        /// </summary>
        private void cmdBuildWindow_Click(object sender, EventArgs e)
        {
          if(this.rbHeightLarge.Checked)
           cPribeTor.iWindowHeight = PribeTor.conLargeWindowHeight;
          else if(this.rbHeightMedium.Checked)
           cPribeTor.iWindowHeight = PribeTor.conMediumWindowHeight;
          else if(this.rbHeightSmall.Checked)
           cPribeTor.iWindowHeight = PribeTor.conSmallWindowHeight;

          if(this.rbWidthLarge.Checked)
           cPribeTor.iWindowWidth = PribeTor.conLargeWindowWidth;
          else if(this.rbWidthMedium.Checked)
           cPribeTor.iWindowWidth = PribeTor.conMediumWindowWidth;
          else if(this.rbWidthSmall.Checked)
           cPribeTor.iWindowWidth = PribeTor.conSmallWindowWidth;

          // The array keeps the on-screen order, which is the order the components reach
          // BuildWindow.
          string[] ComponentNames = new string[this.lisSelectedComponents.Items.Count];
          this.lisSelectedComponents.Items.CopyTo(ComponentNames, 0);
          bool bError;
          string sErrorMessage;
          cPribeTor.BuildWindow((colWindowType.enWinType)Enum.Parse(typeof(colWindowType.enWinType), this.cboWindowType.Text), ComponentNames, out bError, out sErrorMessage);
          // Only failures are reported; success shows nothing.
          if (bError)
           MessageBox.Show(sErrorMessage, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
