namespace RALRALIO.Controllers.PowerScheme.Controllers
{
    partial class SleepPopup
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SleepPopup));
            this.postponeButton = new System.Windows.Forms.Button();
            this.shutdownButton = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.timeLabel = new System.Windows.Forms.Label();
            this.postponeBox = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // postponeButton
            // 
            this.postponeButton.Location = new System.Drawing.Point(15, 38);
            this.postponeButton.Name = "postponeButton";
            this.postponeButton.Size = new System.Drawing.Size(105, 23);
            this.postponeButton.TabIndex = 0;
            this.postponeButton.Text = "Postpone by:";
            this.postponeButton.UseVisualStyleBackColor = true;
            this.postponeButton.Click += new System.EventHandler(this.postponeButton_Click);
            // 
            // shutdownButton
            // 
            this.shutdownButton.Location = new System.Drawing.Point(126, 38);
            this.shutdownButton.Name = "shutdownButton";
            this.shutdownButton.Size = new System.Drawing.Size(104, 23);
            this.shutdownButton.TabIndex = 1;
            this.shutdownButton.Text = "Shut down now";
            this.shutdownButton.UseVisualStyleBackColor = true;
            this.shutdownButton.Click += new System.EventHandler(this.shutdownButton_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(157, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "This computer will shut down in:";
            // 
            // timeLabel
            // 
            this.timeLabel.AutoSize = true;
            this.timeLabel.Location = new System.Drawing.Point(175, 9);
            this.timeLabel.Name = "timeLabel";
            this.timeLabel.Size = new System.Drawing.Size(35, 13);
            this.timeLabel.TabIndex = 3;
            this.timeLabel.Text = "label2";
            // 
            // postponeBox
            // 
            this.postponeBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.postponeBox.FormattingEnabled = true;
            this.postponeBox.Location = new System.Drawing.Point(15, 67);
            this.postponeBox.Name = "postponeBox";
            this.postponeBox.Size = new System.Drawing.Size(105, 21);
            this.postponeBox.TabIndex = 4;
            this.postponeBox.SelectedIndexChanged += new System.EventHandler(this.postponeBox_SelectedIndexChanged);
            // 
            // SleepPopup
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(237, 98);
            this.Controls.Add(this.postponeBox);
            this.Controls.Add(this.timeLabel);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.shutdownButton);
            this.Controls.Add(this.postponeButton);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximumSize = new System.Drawing.Size(253, 136);
            this.MinimumSize = new System.Drawing.Size(253, 136);
            this.Name = "SleepPopup";
            this.Text = "RALRALIO PC Scheduler";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SleepPopup_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button postponeButton;
        private System.Windows.Forms.Button shutdownButton;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label timeLabel;
        private System.Windows.Forms.ComboBox postponeBox;        
    }
}
