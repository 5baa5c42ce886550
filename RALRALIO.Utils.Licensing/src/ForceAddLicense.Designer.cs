namespace RALRALIO.Utils.Licensing
{
    partial class ForceAddLicense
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

        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.licenseBox = new System.Windows.Forms.TextBox();
            this.OkButton = new System.Windows.Forms.Button();
            this.CancelLicenseButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 15);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(71, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Enter license:";
            // 
            // licenseBox
            // 
            this.licenseBox.Location = new System.Drawing.Point(89, 12);
            this.licenseBox.Name = "licenseBox";
            this.licenseBox.Size = new System.Drawing.Size(296, 20);
            this.licenseBox.TabIndex = 1;
            this.licenseBox.TextChanged += new System.EventHandler(this.licenseBox_TextChanged);
            // 
            // OkButton
            // 
            this.OkButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.OkButton.Location = new System.Drawing.Point(229, 45);
            this.OkButton.Name = "OkButton";
            this.OkButton.Size = new System.Drawing.Size(75, 23);
            this.OkButton.TabIndex = 2;
            this.OkButton.Text = "OK";
            this.OkButton.UseVisualStyleBackColor = true;
            // 
            // CancelLicenseButton
            // 
            this.CancelLicenseButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CancelLicenseButton.Location = new System.Drawing.Point(310, 45);
            this.CancelLicenseButton.Name = "CancelLicenseButton";
            this.CancelLicenseButton.Size = new System.Drawing.Size(75, 23);
            this.CancelLicenseButton.TabIndex = 3;
            this.CancelLicenseButton.Text = "Cancel";
            this.CancelLicenseButton.UseVisualStyleBackColor = true;
            // 
            // ForceAddLicense
            // 
            this.AcceptButton = this.OkButton;
            this.CancelButton = this.CancelLicenseButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(397, 80);
            this.Controls.Add(this.CancelLicenseButton);
            this.Controls.Add(this.OkButton);
            this.Controls.Add(this.licenseBox);
            this.Controls.Add(this.label1);
            this.Name = "ForceAddLicense";
            this.Text = "Enter license information";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox licenseBox;
        private System.Windows.Forms.Button OkButton;
        private System.Windows.Forms.Button CancelLicenseButton;
    }
}
