namespace MiveRia.PribeTor
{
    partial class frmComponentEditor
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmComponentEditor));
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.cmdSave = new System.Windows.Forms.ToolStripButton();
            this.cmdClear = new System.Windows.Forms.ToolStripButton();
            this.cmdDelete = new System.Windows.Forms.ToolStripButton();
            this.txtComponentName = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.txtDescription = new System.Windows.Forms.TextBox();
            this.cmdLookup1 = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.cboWindowType = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.cboObjectType = new System.Windows.Forms.ComboBox();
            this.lisSubComponents = new System.Windows.Forms.ListView();
            this.colIndex = new System.Windows.Forms.ColumnHeader();
            this.colSubComponentID = new System.Windows.Forms.ColumnHeader();
            this.colObjectTypeName = new System.Windows.Forms.ColumnHeader();
            this.cmdObjectText = new System.Windows.Forms.Button();
            this.cmdAddLine = new System.Windows.Forms.Button();
            this.cmdDeleteLine = new System.Windows.Forms.Button();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cmdSave,
            this.cmdClear,
            this.cmdDelete});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(450, 25);
            this.toolStrip1.TabIndex = 9;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // cmdSave
            // 
            this.cmdSave.Image = ((System.Drawing.Image)(resources.GetObject("cmdSave.Image")));
            this.cmdSave.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.cmdSave.Name = "cmdSave";
            this.cmdSave.Size = new System.Drawing.Size(51, 22);
            this.cmdSave.Text = "&Save";
            this.cmdSave.Click += new System.EventHandler(this.cmdSave_Click);
            // 
            // cmdClear
            // 
            this.cmdClear.Image = ((System.Drawing.Image)(resources.GetObject("cmdClear.Image")));
            this.cmdClear.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.cmdClear.Name = "cmdClear";
            this.cmdClear.Size = new System.Drawing.Size(54, 22);
            this.cmdClear.Text = "&Clear";
            this.cmdClear.Click += new System.EventHandler(this.cmdClear_Click);
            // 
            // cmdDelete
            // 
            this.cmdDelete.Image = ((System.Drawing.Image)(resources.GetObject("cmdDelete.Image")));
            this.cmdDelete.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.cmdDelete.Name = "cmdDelete";
            this.cmdDelete.Size = new System.Drawing.Size(60, 22);
            this.cmdDelete.Text = "&Delete";
            this.cmdDelete.Click += new System.EventHandler(this.cmdDelete_Click);
            // 
            // txtComponentName
            // 
            this.txtComponentName.Location = new System.Drawing.Point(104, 28);
            this.txtComponentName.Name = "txtComponentName";
            this.txtComponentName.Size = new System.Drawing.Size(148, 20);
            this.txtComponentName.TabIndex = 0;
            this.txtComponentName.TextChanged += new System.EventHandler(this.txtComponentName_TextChanged);
            this.txtComponentName.Leave += new System.EventHandler(this.txtComponentName_Leave);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(6, 31);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(92, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "Component Name";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(6, 57);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(60, 13);
            this.label2.TabIndex = 3;
            this.label2.Text = "Description";
            // 
            // txtDescription
            // 
            this.txtDescription.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtDescription.Location = new System.Drawing.Point(104, 54);
            this.txtDescription.Name = "txtDescription";
            this.txtDescription.Size = new System.Drawing.Size(339, 20);
            this.txtDescription.TabIndex = 3;
            this.txtDescription.TextChanged += new System.EventHandler(this.txtDescription_TextChanged);
            // 
            // cmdLookup1
            // 
            this.cmdLookup1.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.cmdLookup1.Image = ((System.Drawing.Image)(resources.GetObject("cmdLookup1.Image")));
            this.cmdLookup1.Location = new System.Drawing.Point(252, 28);
            this.cmdLookup1.Name = "cmdLookup1";
            this.cmdLookup1.Size = new System.Drawing.Size(20, 20);
            this.cmdLookup1.TabIndex = 1;
            this.cmdLookup1.TabStop = false;
            this.cmdLookup1.UseVisualStyleBackColor = true;
            this.cmdLookup1.Click += new System.EventHandler(this.cmdLookup1_Click);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(6, 91);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(65, 13);
            this.label3.TabIndex = 12;
            this.label3.Text = "Available on";
            // 
            // cboWindowType
            // 
            this.cboWindowType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboWindowType.FormattingEnabled = true;
            this.cboWindowType.Items.AddRange(new object[] {
            "All Windows",
            "Masterfile Windows",
            "Secondary Windows"});
            this.cboWindowType.Location = new System.Drawing.Point(104, 88);
            this.cboWindowType.Name = "cboWindowType";
            this.cboWindowType.Size = new System.Drawing.Size(168, 21);
            this.cboWindowType.TabIndex = 4;
            this.cboWindowType.SelectedIndexChanged += new System.EventHandler(this.cboWindowType_SelectedIndexChanged);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(6, 118);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(65, 13);
            this.label4.TabIndex = 14;
            this.label4.Text = "Object Type";
            // 
            // cboObjectType
            // 
            this.cboObjectType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboObjectType.FormattingEnabled = true;
            this.cboObjectType.Location = new System.Drawing.Point(104, 115);
            this.cboObjectType.Name = "cboObjectType";
            this.cboObjectType.Size = new System.Drawing.Size(168, 21);
            this.cboObjectType.TabIndex = 5;
            this.cboObjectType.SelectedIndexChanged += new System.EventHandler(this.cboObjectType_SelectedIndexChanged);
            // 
            // lisSubComponents
            // 
            this.lisSubComponents.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lisSubComponents.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colIndex,
            this.colSubComponentID,
            this.colObjectTypeName});
            this.lisSubComponents.FullRowSelect = true;
            this.lisSubComponents.Location = new System.Drawing.Point(9, 142);
            this.lisSubComponents.MultiSelect = false;
            this.lisSubComponents.Name = "lisSubComponents";
            this.lisSubComponents.Size = new System.Drawing.Size(434, 167);
            this.lisSubComponents.TabIndex = 6;
            this.lisSubComponents.UseCompatibleStateImageBehavior = false;
            this.lisSubComponents.View = System.Windows.Forms.View.Details;
            this.lisSubComponents.SelectedIndexChanged += new System.EventHandler(this.lisSubComponents_SelectedIndexChanged);
            this.lisSubComponents.DoubleClick += new System.EventHandler(this.lisSubComponents_DoubleClick);
            // 
            // colIndex
            // 
            this.colIndex.Width = 0;
            // 
            // colSubComponentID
            // 
            this.colSubComponentID.Text = "Sub Component ID";
            this.colSubComponentID.Width = 266;
            // 
            // colObjectTypeName
            // 
            this.colObjectTypeName.Text = "Object Type";
            this.colObjectTypeName.Width = 88;
            // 
            // cmdObjectText
            // 
            this.cmdObjectText.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cmdObjectText.Location = new System.Drawing.Point(9, 315);
            this.cmdObjectText.Name = "cmdObjectText";
            this.cmdObjectText.Size = new System.Drawing.Size(101, 23);
            this.cmdObjectText.TabIndex = 7;
            this.cmdObjectText.Text = "&Object Text...";
            this.cmdObjectText.UseVisualStyleBackColor = true;
            this.cmdObjectText.Click += new System.EventHandler(this.cmdObjectText_Click);
            // 
            // cmdAddLine
            // 
            this.cmdAddLine.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdAddLine.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.cmdAddLine.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("cmdAddLine.BackgroundImage")));
            this.cmdAddLine.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.cmdAddLine.FlatAppearance.BorderColor = System.Drawing.SystemColors.ButtonShadow;
            this.cmdAddLine.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.cmdAddLine.Location = new System.Drawing.Point(396, 146);
            this.cmdAddLine.Name = "cmdAddLine";
            this.cmdAddLine.Size = new System.Drawing.Size(18, 18);
            this.cmdAddLine.TabIndex = 20;
            this.cmdAddLine.UseVisualStyleBackColor = false;
            this.cmdAddLine.Click += new System.EventHandler(this.cmdAddLine_Click);
            // 
            // cmdDeleteLine
            // 
            this.cmdDeleteLine.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdDeleteLine.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.cmdDeleteLine.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("cmdDeleteLine.BackgroundImage")));
            this.cmdDeleteLine.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.cmdDeleteLine.FlatAppearance.BorderColor = System.Drawing.SystemColors.ButtonShadow;
            this.cmdDeleteLine.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.cmdDeleteLine.ImageAlign = System.Drawing.ContentAlignment.BottomRight;
            this.cmdDeleteLine.Location = new System.Drawing.Point(420, 146);
            this.cmdDeleteLine.Name = "cmdDeleteLine";
            this.cmdDeleteLine.Size = new System.Drawing.Size(18, 18);
            this.cmdDeleteLine.TabIndex = 19;
            this.cmdDeleteLine.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.cmdDeleteLine.UseVisualStyleBackColor = false;
            this.cmdDeleteLine.Click += new System.EventHandler(this.cmdDeleteLine_Click);
            // 
            // frmComponentEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(450, 344);
            this.Controls.Add(this.cmdAddLine);
            this.Controls.Add(this.cmdDeleteLine);
            this.Controls.Add(this.cmdObjectText);
            this.Controls.Add(this.lisSubComponents);
            this.Controls.Add(this.cboObjectType);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.cboWindowType);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.cmdLookup1);
            this.Controls.Add(this.txtDescription);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.txtComponentName);
            this.Controls.Add(this.toolStrip1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(466, 382);
            this.Name = "frmComponentEditor";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Component Editor";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmComponentEditor_FormClosing);
            this.Load += new System.EventHandler(this.frmComponentEditor_Load);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton cmdSave;
        private System.Windows.Forms.ToolStripButton cmdClear;
        private System.Windows.Forms.ToolStripButton cmdDelete;
        private System.Windows.Forms.TextBox txtComponentName;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox txtDescription;
        private System.Windows.Forms.Button cmdLookup1;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ComboBox cboWindowType;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ComboBox cboObjectType;
        private System.Windows.Forms.ListView lisSubComponents;
        private System.Windows.Forms.ColumnHeader colIndex;
        private System.Windows.Forms.ColumnHeader colSubComponentID;
        private System.Windows.Forms.ColumnHeader colObjectTypeName;
        private System.Windows.Forms.Button cmdObjectText;
        private System.Windows.Forms.Button cmdAddLine;
        private System.Windows.Forms.Button cmdDeleteLine;
    }
}
