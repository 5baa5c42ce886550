namespace RALRALIO.Apps.Sandman.Client.GUI
{
    partial class GUI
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
            this.scheduleTable = new System.Windows.Forms.TableLayoutPanel();
            this.dayLabel = new System.Windows.Forms.Label();
            this.powerOnLabel = new System.Windows.Forms.Label();
            this.powerOffLabel = new System.Windows.Forms.Label();
            this.saveButton = new System.Windows.Forms.Button();
            this.testButton = new System.Windows.Forms.Button();
            this.scheduleTable.SuspendLayout();
            this.SuspendLayout();
            // 
            // scheduleTable
            // 
            this.scheduleTable.AutoSize = true;
            this.scheduleTable.ColumnCount = 5;
            this.scheduleTable.Controls.Add(this.dayLabel, 0, 0);
            this.scheduleTable.Controls.Add(this.powerOnLabel, 1, 0);
            this.scheduleTable.Controls.Add(this.powerOffLabel, 3, 0);
            this.scheduleTable.SetColumnSpan(this.powerOnLabel, 2);
            this.scheduleTable.SetColumnSpan(this.powerOffLabel, 2);
            this.scheduleTable.Location = new System.Drawing.Point(12, 12);
            this.scheduleTable.Name = "scheduleTable";
            this.scheduleTable.RowCount = 8;
            this.scheduleTable.Size = new System.Drawing.Size(330, 230);
            this.scheduleTable.TabIndex = 0;
            // 
            // dayLabel
            // 
            this.dayLabel.AutoSize = true;
            this.dayLabel.Name = "dayLabel";
            this.dayLabel.Text = "Active day";
            // 
            // powerOnLabel
            // 
            this.powerOnLabel.AutoSize = true;
            this.powerOnLabel.Name = "powerOnLabel";
            this.powerOnLabel.Text = "Power on";
            // 
            // powerOffLabel
            // 
            this.powerOffLabel.AutoSize = true;
            this.powerOffLabel.Name = "powerOffLabel";
            this.powerOffLabel.Text = "Power off";
            // 
            // saveButton
            // 
            this.saveButton.Location = new System.Drawing.Point(186, 270);
            this.saveButton.Name = "saveButton";
            this.saveButton.Size = new System.Drawing.Size(75, 23);
            this.saveButton.TabIndex = 1;
            this.saveButton.Text = "Save";
            this.saveButton.UseVisualStyleBackColor = true;
            this.saveButton.Click += new System.EventHandler(this.saveButton_Click);
            // 
            // testButton
            // 
            this.testButton.Location = new System.Drawing.Point(267, 270);
            this.testButton.Name = "testButton";
            this.testButton.Size = new System.Drawing.Size(75, 23);
            this.testButton.TabIndex = 2;
            this.testButton.Text = "Test";
            this.testButton.UseVisualStyleBackColor = true;
            this.testButton.Click += new System.EventHandler(this.testButton_Click);
            // 
            // GUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(360, 305);
            this.Controls.Add(this.testButton);
            this.Controls.Add(this.saveButton);
            this.Controls.Add(this.scheduleTable);
            this.Name = "GUI";
            this.scheduleTable.ResumeLayout(false);
            this.scheduleTable.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel scheduleTable;
        private System.Windows.Forms.Label dayLabel;
        private System.Windows.Forms.Label powerOnLabel;
        private System.Windows.Forms.Label powerOffLabel;
        private System.Windows.Forms.Button saveButton;
        private System.Windows.Forms.Button testButton;
    }
}
