namespace MiveRia {
    partial class MiveRia {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent() {
            this.lblStatus = new System.Windows.Forms.Label();
            this.cmdRefresh = new System.Windows.Forms.Button();
            this.cmdCreateGPForm = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblStatus
            // 
            this.lblStatus.Location = new System.Drawing.Point(9, 9);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(402, 34);
            this.lblStatus.Text = "Press Refresh to load the client's resources; Alt+I in a script editor shows the names.";
            // 
            // cmdRefresh
            // 
            this.cmdRefresh.Location = new System.Drawing.Point(9, 49);
            this.cmdRefresh.Name = "cmdRefresh";
            this.cmdRefresh.Size = new System.Drawing.Size(100, 23);
            this.cmdRefresh.TabIndex = 0;
            this.cmdRefresh.Text = "&Refresh";
            this.cmdRefresh.UseVisualStyleBackColor = true;
            this.cmdRefresh.Click += new System.EventHandler(this.cmdRefresh_Click);
            // 
            // cmdCreateGPForm
            // 
            this.cmdCreateGPForm.Location = new System.Drawing.Point(115, 49);
            this.cmdCreateGPForm.Name = "cmdCreateGPForm";
            this.cmdCreateGPForm.Size = new System.Drawing.Size(120, 23);
            this.cmdCreateGPForm.TabIndex = 1;
            this.cmdCreateGPForm.Text = "&Create GP Form";
            this.cmdCreateGPForm.UseVisualStyleBackColor = true;
            this.cmdCreateGPForm.Click += new System.EventHandler(this.cmdCreateGPForm_Click);
            // 
            // MiveRia
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(420, 81);
            this.Controls.Add(this.cmdCreateGPForm);
            this.Controls.Add(this.cmdRefresh);
            this.Controls.Add(this.lblStatus);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "MiveRia";
            this.Text = "MiveRia";
            this.Load += new System.EventHandler(this.MiveRia_Load);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.MiveRia_FormClosed);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Label lblStatus;
        private System.Windows.Forms.Button cmdRefresh;
        private System.Windows.Forms.Button cmdCreateGPForm;
    }
}
