using System.Windows.Forms;

namespace MiveRia.PribeTor
{
    public partial class frmPribeTorerator : Form
    {
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.RadioButton rbWidthMedium;
        private System.Windows.Forms.RadioButton rbWidthLarge;
        private System.Windows.Forms.RadioButton rbWidthSmall;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.RadioButton rbHeightMedium;
        private System.Windows.Forms.RadioButton rbHeightLarge;
        private System.Windows.Forms.RadioButton rbHeightSmall;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.ListBox lisAvailableComponents;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.ListBox lisSelectedComponents;
        private System.Windows.Forms.TextBox txtFormName;
        private System.Windows.Forms.TextBox txtWindowName;
        private System.Windows.Forms.ComboBox cboWindowType;
        private System.Windows.Forms.ComboBox cboSeries;
        private System.Windows.Forms.Button cmdAdd;
        private System.Windows.Forms.Button cmdRemove;
        private System.Windows.Forms.Button cmdMoveUp;
        private System.Windows.Forms.Button cmdMoveDown;
        private System.Windows.Forms.Button cmdSaveTemplate;
        private System.Windows.Forms.Button cmdLoadTemplate;
        private System.Windows.Forms.Button cmdBuildWindow;
        private System.Windows.Forms.Button cmdExit;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton ComponentEditortoolStripButton;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        
        private void InitializeComponent()
        {
          System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmPribeTorerator));
          this.label1 = new System.Windows.Forms.Label();
          this.label2 = new System.Windows.Forms.Label();
          this.label3 = new System.Windows.Forms.Label();
          this.label4 = new System.Windows.Forms.Label();
          this.groupBox1 = new System.Windows.Forms.GroupBox();
          this.rbWidthMedium = new System.Windows.Forms.RadioButton();
          this.rbWidthLarge = new System.Windows.Forms.RadioButton();
          this.rbWidthSmall = new System.Windows.Forms.RadioButton();
          this.groupBox2 = new System.Windows.Forms.GroupBox();
          this.rbHeightMedium = new System.Windows.Forms.RadioButton();
          this.rbHeightLarge = new System.Windows.Forms.RadioButton();
          this.rbHeightSmall = new System.Windows.Forms.RadioButton();
          this.groupBox3 = new System.Windows.Forms.GroupBox();
          this.lisAvailableComponents = new System.Windows.Forms.ListBox();
          this.groupBox4 = new System.Windows.Forms.GroupBox();
          this.lisSelectedComponents = new System.Windows.Forms.ListBox();
          this.txtFormName = new System.Windows.Forms.TextBox();
          this.txtWindowName = new System.Windows.Forms.TextBox();
          this.cboWindowType = new System.Windows.Forms.ComboBox();
          this.cboSeries = new System.Windows.Forms.ComboBox();
          this.cmdAdd = new System.Windows.Forms.Button();
          this.cmdRemove = new System.Windows.Forms.Button();
          this.cmdMoveUp = new System.Windows.Forms.Button();
          this.cmdMoveDown = new System.Windows.Forms.Button();
          this.cmdSaveTemplate = new System.Windows.Forms.Button();
          this.cmdLoadTemplate = new System.Windows.Forms.Button();
          this.cmdBuildWindow = new System.Windows.Forms.Button();
          this.cmdExit = new System.Windows.Forms.Button();
          this.toolStrip1 = new System.Windows.Forms.ToolStrip();
          this.ComponentEditortoolStripButton = new System.Windows.Forms.ToolStripButton();
          this.groupBox1.SuspendLayout();
          this.groupBox2.SuspendLayout();
          this.groupBox3.SuspendLayout();
          this.groupBox4.SuspendLayout();
          this.toolStrip1.SuspendLayout();
          this.SuspendLayout();
          // 
          // label1
          // 
          this.label1.AutoSize = true;
          this.label1.Location = new System.Drawing.Point(12, 35);
          this.label1.Name = "label1";
          this.label1.Size = new System.Drawing.Size(61, 13);
          this.label1.TabIndex = 0;
          this.label1.Text = "Form Name";
          // 
          // label2
          // 
          this.label2.AutoSize = true;
          this.label2.Location = new System.Drawing.Point(12, 62);
          this.label2.Name = "label2";
          this.label2.Size = new System.Drawing.Size(77, 13);
          this.label2.TabIndex = 1;
          this.label2.Text = "Window Name";
          // 
          // label3
          // 
          this.label3.AutoSize = true;
          this.label3.Location = new System.Drawing.Point(237, 62);
          this.label3.Name = "label3";
          this.label3.Size = new System.Drawing.Size(36, 13);
          this.label3.TabIndex = 2;
          this.label3.Text = "Series";
          // 
          // label4
          // 
          this.label4.AutoSize = true;
          this.label4.Location = new System.Drawing.Point(237, 35);
          this.label4.Name = "label4";
          this.label4.Size = new System.Drawing.Size(73, 13);
          this.label4.TabIndex = 3;
          this.label4.Text = "Window Type";
          // 
          // groupBox1
          // 
          this.groupBox1.Controls.Add(this.rbWidthMedium);
          this.groupBox1.Controls.Add(this.rbWidthLarge);
          this.groupBox1.Controls.Add(this.rbWidthSmall);
          this.groupBox1.Location = new System.Drawing.Point(5, 100);
          this.groupBox1.Name = "groupBox1";
          this.groupBox1.Size = new System.Drawing.Size(228, 49);
          this.groupBox1.TabIndex = 4;
          this.groupBox1.TabStop = false;
          this.groupBox1.Text = "Window Width";
          // 
          // rbWidthMedium
          // 
          this.rbWidthMedium.AutoSize = true;
          this.rbWidthMedium.Location = new System.Drawing.Point(85, 19);
          this.rbWidthMedium.Name = "rbWidthMedium";
          this.rbWidthMedium.Size = new System.Drawing.Size(62, 17);
          this.rbWidthMedium.TabIndex = 2;
          this.rbWidthMedium.TabStop = true;
          this.rbWidthMedium.Text = "&Medium";
          this.rbWidthMedium.UseVisualStyleBackColor = true;
          // 
          // rbWidthLarge
          // 
          this.rbWidthLarge.AutoSize = true;
          this.rbWidthLarge.Location = new System.Drawing.Point(170, 19);
          this.rbWidthLarge.Name = "rbWidthLarge";
          this.rbWidthLarge.Size = new System.Drawing.Size(52, 17);
          this.rbWidthLarge.TabIndex = 1;
          this.rbWidthLarge.TabStop = true;
          this.rbWidthLarge.Text = "&Large";
          this.rbWidthLarge.UseVisualStyleBackColor = true;
          // 
          // rbWidthSmall
          // 
          this.rbWidthSmall.AutoSize = true;
          this.rbWidthSmall.Location = new System.Drawing.Point(10, 19);
          this.rbWidthSmall.Name = "rbWidthSmall";
          this.rbWidthSmall.Size = new System.Drawing.Size(50, 17);
          this.rbWidthSmall.TabIndex = 0;
          this.rbWidthSmall.TabStop = true;
          this.rbWidthSmall.Text = "&Small";
          this.rbWidthSmall.UseVisualStyleBackColor = true;
          // 
          // groupBox2
          // 
          this.groupBox2.Controls.Add(this.rbHeightMedium);
          this.groupBox2.Controls.Add(this.rbHeightLarge);
          this.groupBox2.Controls.Add(this.rbHeightSmall);
          this.groupBox2.Location = new System.Drawing.Point(240, 100);
          this.groupBox2.Name = "groupBox2";
          this.groupBox2.Size = new System.Drawing.Size(228, 49);
          this.groupBox2.TabIndex = 5;
          this.groupBox2.TabStop = false;
          this.groupBox2.Text = "Window Height";
          // 
          // rbHeightMedium
          // 
          this.rbHeightMedium.AutoSize = true;
          this.rbHeightMedium.Location = new System.Drawing.Point(84, 19);
          this.rbHeightMedium.Name = "rbHeightMedium";
          this.rbHeightMedium.Size = new System.Drawing.Size(62, 17);
          this.rbHeightMedium.TabIndex = 2;
          this.rbHeightMedium.TabStop = true;
          this.rbHeightMedium.Text = "M&edium";
          this.rbHeightMedium.UseVisualStyleBackColor = true;
          // 
          // rbHeightLarge
          // 
          this.rbHeightLarge.AutoSize = true;
          this.rbHeightLarge.Location = new System.Drawing.Point(170, 19);
          this.rbHeightLarge.Name = "rbHeightLarge";
          this.rbHeightLarge.Size = new System.Drawing.Size(52, 17);
          this.rbHeightLarge.TabIndex = 1;
          this.rbHeightLarge.TabStop = true;
          this.rbHeightLarge.Text = "La&rge";
          this.rbHeightLarge.UseVisualStyleBackColor = true;
          // 
          // rbHeightSmall
          // 
          this.rbHeightSmall.AutoSize = true;
          this.rbHeightSmall.Location = new System.Drawing.Point(9, 19);
          this.rbHeightSmall.Name = "rbHeightSmall";
          this.rbHeightSmall.Size = new System.Drawing.Size(50, 17);
          this.rbHeightSmall.TabIndex = 0;
          this.rbHeightSmall.TabStop = true;
          this.rbHeightSmall.Text = "Sm&all";
          this.rbHeightSmall.UseVisualStyleBackColor = true;
          // 
          // groupBox3
          // 
          this.groupBox3.Controls.Add(this.lisAvailableComponents);
          this.groupBox3.Location = new System.Drawing.Point(5, 155);
          this.groupBox3.Name = "groupBox3";
          this.groupBox3.Size = new System.Drawing.Size(206, 152);
          this.groupBox3.TabIndex = 6;
          this.groupBox3.TabStop = false;
          this.groupBox3.Text = "A&vailable Components";
          // 
          // lisAvailableComponents
          // 
          this.lisAvailableComponents.FormattingEnabled = true;
          this.lisAvailableComponents.Location = new System.Drawing.Point(7, 20);
          this.lisAvailableComponents.Name = "lisAvailableComponents";
          this.lisAvailableComponents.Size = new System.Drawing.Size(193, 121);
          this.lisAvailableComponents.TabIndex = 0;
          this.lisAvailableComponents.SelectedIndexChanged += new System.EventHandler(this.lisAvailableComponents_SelectedIndexChanged);
          // 
          // groupBox4
          // 
          this.groupBox4.Controls.Add(this.lisSelectedComponents);
          this.groupBox4.Location = new System.Drawing.Point(262, 155);
          this.groupBox4.Name = "groupBox4";
          this.groupBox4.Size = new System.Drawing.Size(206, 152);
          this.groupBox4.TabIndex = 7;
          this.groupBox4.TabStop = false;
          this.groupBox4.Text = "&Window Components";
          // 
          // lisSelectedComponents
          // 
          this.lisSelectedComponents.FormattingEnabled = true;
          this.lisSelectedComponents.Location = new System.Drawing.Point(5, 19);
          this.lisSelectedComponents.Name = "lisSelectedComponents";
          this.lisSelectedComponents.Size = new System.Drawing.Size(195, 121);
          this.lisSelectedComponents.TabIndex = 0;
          this.lisSelectedComponents.SelectedIndexChanged += new System.EventHandler(this.lisSelectedComponents_SelectedIndexChanged);
          // 
          // txtFormName
          // 
          this.txtFormName.Location = new System.Drawing.Point(95, 32);
          this.txtFormName.Name = "txtFormName";
          this.txtFormName.Size = new System.Drawing.Size(132, 20);
          this.txtFormName.TabIndex = 8;
          // 
          // txtWindowName
          // 
          this.txtWindowName.Location = new System.Drawing.Point(95, 59);
          this.txtWindowName.Name = "txtWindowName";
          this.txtWindowName.Size = new System.Drawing.Size(132, 20);
          this.txtWindowName.TabIndex = 9;
          // 
          // cboWindowType
          // 
          this.cboWindowType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
          this.cboWindowType.FormattingEnabled = true;
          this.cboWindowType.Items.AddRange(new object[] {
            "Masterfile",
            "Secondary"});
          this.cboWindowType.Location = new System.Drawing.Point(316, 32);
          this.cboWindowType.Name = "cboWindowType";
          this.cboWindowType.Size = new System.Drawing.Size(146, 21);
          this.cboWindowType.TabIndex = 10;
          this.cboWindowType.SelectedIndexChanged += new System.EventHandler(this.cboWindowType_SelectedIndexChanged);
          // 
          // cboSeries
          // 
          this.cboSeries.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
          this.cboSeries.FormattingEnabled = true;
          this.cboSeries.Items.AddRange(new object[] {
            "Company",
            "Financial",
            "Inventory",
            "Purchasing",
            "Sales",
            "System"});
          this.cboSeries.Location = new System.Drawing.Point(316, 59);
          this.cboSeries.Name = "cboSeries";
          this.cboSeries.Size = new System.Drawing.Size(147, 21);
          this.cboSeries.TabIndex = 11;
          // 
          // cmdAdd
          // 
          this.cmdAdd.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
          this.cmdAdd.Location = new System.Drawing.Point(217, 165);
          this.cmdAdd.Name = "cmdAdd";
          this.cmdAdd.Size = new System.Drawing.Size(39, 23);
          this.cmdAdd.TabIndex = 12;
          this.cmdAdd.Text = ">>";
          this.cmdAdd.UseVisualStyleBackColor = true;
          this.cmdAdd.Click += new System.EventHandler(this.cmdAdd_Click);
          // 
          // cmdRemove
          // 
          this.cmdRemove.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
          this.cmdRemove.Location = new System.Drawing.Point(217, 194);
          this.cmdRemove.Name = "cmdRemove";
          this.cmdRemove.Size = new System.Drawing.Size(39, 23);
          this.cmdRemove.TabIndex = 13;
          this.cmdRemove.Text = "<<";
          this.cmdRemove.UseVisualStyleBackColor = true;
          this.cmdRemove.Click += new System.EventHandler(this.cmdRemove_Click);
          // 
          // cmdMoveUp
          // 
          this.cmdMoveUp.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
          this.cmdMoveUp.Location = new System.Drawing.Point(222, 250);
          this.cmdMoveUp.Name = "cmdMoveUp";
          this.cmdMoveUp.Size = new System.Drawing.Size(39, 23);
          this.cmdMoveUp.TabIndex = 14;
          this.cmdMoveUp.Text = "/\\";
          this.cmdMoveUp.UseVisualStyleBackColor = true;
          this.cmdMoveUp.Click += new System.EventHandler(this.cmdMoveUp_Click);
          // 
          // cmdMoveDown
          // 
          this.cmdMoveDown.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
          this.cmdMoveDown.Location = new System.Drawing.Point(222, 272);
          this.cmdMoveDown.Name = "cmdMoveDown";
          this.cmdMoveDown.Size = new System.Drawing.Size(39, 23);
          this.cmdMoveDown.TabIndex = 15;
          this.cmdMoveDown.Text = "\\/";
          this.cmdMoveDown.UseVisualStyleBackColor = true;
          this.cmdMoveDown.Click += new System.EventHandler(this.cmdMoveDown_Click);
          // 
          // cmdSaveTemplate
          // 
          this.cmdSaveTemplate.Location = new System.Drawing.Point(5, 314);
          this.cmdSaveTemplate.Name = "cmdSaveTemplate";
          this.cmdSaveTemplate.Size = new System.Drawing.Size(98, 26);
          this.cmdSaveTemplate.TabIndex = 18;
          this.cmdSaveTemplate.Text = "Save &Template";
          this.cmdSaveTemplate.UseVisualStyleBackColor = true;
          // 
          // cmdLoadTemplate
          // 
          this.cmdLoadTemplate.Location = new System.Drawing.Point(109, 314);
          this.cmdLoadTemplate.Name = "cmdLoadTemplate";
          this.cmdLoadTemplate.Size = new System.Drawing.Size(98, 26);
          this.cmdLoadTemplate.TabIndex = 19;
          this.cmdLoadTemplate.Text = "&Load Template";
          this.cmdLoadTemplate.UseVisualStyleBackColor = true;
          // 
          // cmdBuildWindow
          // 
          this.cmdBuildWindow.Image = ((System.Drawing.Image)(resources.GetObject("cmdBuildWindow.Image")));
          this.cmdBuildWindow.Location = new System.Drawing.Point(278, 314);
          this.cmdBuildWindow.Name = "cmdBuildWindow";
          this.cmdBuildWindow.Size = new System.Drawing.Size(103, 26);
          this.cmdBuildWindow.TabIndex = 26;
          this.cmdBuildWindow.Text = "&Build Window";
          this.cmdBuildWindow.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
          this.cmdBuildWindow.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
          this.cmdBuildWindow.UseVisualStyleBackColor = true;
          this.cmdBuildWindow.Click += new System.EventHandler(this.cmdBuildWindow_Click);
          // 
          // cmdExit
          // 
          this.cmdExit.DialogResult = System.Windows.Forms.DialogResult.Cancel;
          this.cmdExit.Image = ((System.Drawing.Image)(resources.GetObject("cmdExit.Image")));
          this.cmdExit.Location = new System.Drawing.Point(387, 314);
          this.cmdExit.Name = "cmdExit";
          this.cmdExit.Size = new System.Drawing.Size(81, 26);
          this.cmdExit.TabIndex = 25;
          this.cmdExit.Text = "&Exit";
          this.cmdExit.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
          this.cmdExit.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
          this.cmdExit.UseVisualStyleBackColor = true;
          this.cmdExit.Click += new System.EventHandler(this.cmdExit_Click);
          // 
          // toolStrip1
          // 
          this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ComponentEditortoolStripButton});
          this.toolStrip1.Location = new System.Drawing.Point(0, 0);
          this.toolStrip1.Name = "toolStrip1";
          this.toolStrip1.Size = new System.Drawing.Size(475, 25);
          this.toolStrip1.TabIndex = 27;
          this.toolStrip1.Text = "toolStrip1";
          // 
          // ComponentEditortoolStripButton
          // 
          this.ComponentEditortoolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("ComponentEditortoolStripButton.Image")));
          this.ComponentEditortoolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
          this.ComponentEditortoolStripButton.Name = "ComponentEditortoolStripButton";
          this.ComponentEditortoolStripButton.Size = new System.Drawing.Size(125, 22);
          this.ComponentEditortoolStripButton.Text = "&Component Editor";
          this.ComponentEditortoolStripButton.Click += new System.EventHandler(this.ComponentEditortoolStripButton_Click);
          // 
          // frmPribeTorerator
          // 
          this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
          this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
          this.CancelButton = this.cmdExit;
          this.ClientSize = new System.Drawing.Size(475, 344);
          this.Controls.Add(this.toolStrip1);
          this.Controls.Add(this.cmdBuildWindow);
          this.Controls.Add(this.cmdExit);
          this.Controls.Add(this.cmdLoadTemplate);
          this.Controls.Add(this.cmdSaveTemplate);
          this.Controls.Add(this.cmdMoveDown);
          this.Controls.Add(this.cmdMoveUp);
          this.Controls.Add(this.cmdRemove);
          this.Controls.Add(this.cmdAdd);
          this.Controls.Add(this.cboSeries);
          this.Controls.Add(this.cboWindowType);
          this.Controls.Add(this.txtWindowName);
          this.Controls.Add(this.txtFormName);
          this.Controls.Add(this.groupBox4);
          this.Controls.Add(this.groupBox3);
          this.Controls.Add(this.groupBox2);
          this.Controls.Add(this.groupBox1);
          this.Controls.Add(this.label4);
          this.Controls.Add(this.label3);
          this.Controls.Add(this.label2);
          this.Controls.Add(this.label1);
          this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
          this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
          this.MaximizeBox = false;
          this.MinimizeBox = false;
          this.Name = "frmPribeTorerator";
          this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
          this.Text = "Create GP Form";
          this.Load += new System.EventHandler(this.frmPribeTorerator_Load);
          this.groupBox1.ResumeLayout(false);
          this.groupBox1.PerformLayout();
          this.groupBox2.ResumeLayout(false);
          this.groupBox2.PerformLayout();
          this.groupBox3.ResumeLayout(false);
          this.groupBox4.ResumeLayout(false);
          this.toolStrip1.ResumeLayout(false);
          this.toolStrip1.PerformLayout();
          this.ResumeLayout(false);
          this.PerformLayout();

        }

        #endregion
    }
}
