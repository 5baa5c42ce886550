namespace RALRALIO.Utils.InstallUtils
{
    partial class UninstallComments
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
            this.noSubmitButton = new System.Windows.Forms.Button();
            this.submitButton = new System.Windows.Forms.Button();
            this.purposeLbl = new System.Windows.Forms.Label();
            this.noNeedButton = new System.Windows.Forms.RadioButton();
            this.annoyButton = new System.Windows.Forms.RadioButton();
            this.errorButton = new System.Windows.Forms.RadioButton();
            this.otherButton = new System.Windows.Forms.RadioButton();
            this.reasonBox = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // noSubmitButton
            // 
            this.noSubmitButton.Location = new System.Drawing.Point(465, 145);
            this.noSubmitButton.Name = "noSubmitButton";
            this.noSubmitButton.Size = new System.Drawing.Size(75, 23);
            this.noSubmitButton.TabIndex = 0;
            this.noSubmitButton.Text = "Don't submit";
            this.noSubmitButton.UseVisualStyleBackColor = true;
            this.noSubmitButton.Click += new System.EventHandler(this.noSubmitButton_Click);
            // 
            // submitButton
            // 
            this.submitButton.Location = new System.Drawing.Point(384, 145);
            this.submitButton.Name = "submitButton";
            this.submitButton.Size = new System.Drawing.Size(75, 23);
            this.submitButton.TabIndex = 1;
            this.submitButton.Text = "Submit";
            this.submitButton.UseVisualStyleBackColor = true;
            this.submitButton.Click += new System.EventHandler(this.submitButton_Click);
            // 
            // purposeLbl
            // 
            this.purposeLbl.AutoSize = true;
            this.purposeLbl.Location = new System.Drawing.Point(12, 9);
            this.purposeLbl.Name = "purposeLbl";
            this.purposeLbl.Size = new System.Drawing.Size(432, 13);
            this.purposeLbl.TabIndex = 2;
            this.purposeLbl.Text = "Please help us by stating the reason for uninstalling PRODUCT - all feedback appreciated:";
            // 
            // noNeedButton
            // 
            this.noNeedButton.AutoSize = true;
            this.noNeedButton.Location = new System.Drawing.Point(15, 52);
            this.noNeedButton.Name = "noNeedButton";
            this.noNeedButton.Size = new System.Drawing.Size(110, 17);
            this.noNeedButton.TabIndex = 3;
            this.noNeedButton.TabStop = true;
            this.noNeedButton.Text = "No longer needed";
            this.noNeedButton.UseVisualStyleBackColor = true;
            // 
            // annoyButton
            // 
            this.annoyButton.AutoSize = true;
            this.annoyButton.Location = new System.Drawing.Point(15, 75);
            this.annoyButton.Name = "annoyButton";
            this.annoyButton.Size = new System.Drawing.Size(110, 17);
            this.annoyButton.TabIndex = 4;
            this.annoyButton.TabStop = true;
            this.annoyButton.Text = "Annoying program";
            this.annoyButton.UseVisualStyleBackColor = true;
            // 
            // errorButton
            // 
            this.errorButton.AutoSize = true;
            this.errorButton.Location = new System.Drawing.Point(15, 98);
            this.errorButton.Name = "errorButton";
            this.errorButton.Size = new System.Drawing.Size(104, 17);
            this.errorButton.TabIndex = 5;
            this.errorButton.TabStop = true;
            this.errorButton.Text = "Errors in program";
            this.errorButton.UseVisualStyleBackColor = true;
            // 
            // otherButton
            // 
            this.otherButton.AutoSize = true;
            this.otherButton.Location = new System.Drawing.Point(15, 121);
            this.otherButton.Name = "otherButton";
            this.otherButton.Size = new System.Drawing.Size(86, 17);
            this.otherButton.TabIndex = 6;
            this.otherButton.TabStop = true;
            this.otherButton.Text = "Other reason";
            this.otherButton.UseVisualStyleBackColor = true;
            // 
            // reasonBox
            // 
            this.reasonBox.Location = new System.Drawing.Point(156, 52);
            this.reasonBox.Multiline = true;
            this.reasonBox.Name = "reasonBox";
            this.reasonBox.Size = new System.Drawing.Size(384, 87);
            this.reasonBox.TabIndex = 7;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(153, 36);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(83, 13);
            this.label2.TabIndex = 8;
            this.label2.Text = "Any Comments?";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(12, 36);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(87, 13);
            this.label3.TabIndex = 9;
            this.label3.Text = "Primary Reason?";
            // 
            // UninstallComments
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(552, 175);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.reasonBox);
            this.Controls.Add(this.otherButton);
            this.Controls.Add(this.errorButton);
            this.Controls.Add(this.annoyButton);
            this.Controls.Add(this.noNeedButton);
            this.Controls.Add(this.purposeLbl);
            this.Controls.Add(this.submitButton);
            this.Controls.Add(this.noSubmitButton);
            this.Name = "UninstallComments";
            this.Text = "Reason for Uninstall";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.UninstallComments_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button noSubmitButton;
        private System.Windows.Forms.Button submitButton;
        private System.Windows.Forms.Label purposeLbl;
        private System.Windows.Forms.RadioButton noNeedButton;
        private System.Windows.Forms.RadioButton annoyButton;
        private System.Windows.Forms.RadioButton errorButton;
        private System.Windows.Forms.RadioButton otherButton;
        private System.Windows.Forms.TextBox reasonBox;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
    }
}
