/*
 * Collects the user's reason for uninstalling a product and exposes it through Reason. Submit
 * combines the checked radio choice with the trimmed comment text, while Don't submit stores a
 * fixed string. Each button sets closeByButton before DialogResult, so FormClosing lets that close
 * proceed but cancels any other user close, such as the title-bar X.
 */
using System;
using System.Windows.Forms;

namespace RALRALIO.Utils.InstallUtils

{
    public partial class UninstallComments : Form
    {
        public UninstallComments(string product)
        {
            InitializeComponent();
            closeByButton = false;
            // Replaces the designer's placeholder text with the real product name.
            purposeLbl.Text = "Please help us by stating the reason for uninstalling " + product + " - all feedback appreciated:";
        }

        public string Reason
        {
            get;
            private set;
        }

        private void submitButton_Click(object sender, EventArgs e)
        {
            // Example: with Annoying program checked and comment " slow ", Reason becomes "Radio
            // reason: Annoying program\n\nText reason: slow".
            Reason = "Radio reason: " + RadioReason() + "\n\nText reason: " + reasonBox.Text.Trim();
            // Must be set before DialogResult, whose assignment leads to FormClosing checking this
            // flag.
            closeByButton = true;
            this.DialogResult = System.Windows.Forms.DialogResult.OK;
        }

        private void noSubmitButton_Click(object sender, EventArgs e)
        {
            Reason = "User gave no reason";
            closeByButton = true;
            this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        }

        private string RadioReason()
        {
            if(noNeedButton.Checked)
            {
                return "No longer needed";
            }
            else if(annoyButton.Checked)
            {
                return "Annoying program";
            }
            else if(errorButton.Checked)
            {
                return "Errors in program";
            }
            else if(otherButton.Checked)
            {
                return "Other reason";
            }
            else
            {
                // Covers the case where no radio button has been checked.
                return "No Radio button chosen";
            }
        }

        private void UninstallComments_FormClosing(object sender, FormClosingEventArgs e)
        {
            e.Cancel = ClosingFromXButton(e);
        }

        private Boolean ClosingFromXButton(FormClosingEventArgs e)
        {
            // Only user-initiated closes are blocked, so closes for other reasons such as system
            // shutdown still go through.
            return (e.CloseReason == CloseReason.UserClosing && closeByButton == false);
        }

        private bool closeByButton;
    }
}
