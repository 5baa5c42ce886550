/*
 * Modal dialog that chooses between the licensed and nonlicensed option, with a text box for the
 * license. Each radio or text change re-runs SetState, which copies the choice into the public
 * fields the caller reads after ShowDialog, and enables OK only for the nonlicensed option or a
 * non-empty license.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace RALRALIO.Utils.Licensing
{
    public partial class AddLicensing : Form
    {
        public string license;
        public bool useLicense;
        bool closeByButton;

        public AddLicensing()
        {
            InitializeComponent();
            closeByButton = false;
            SetState();
        }

        public AddLicensing(string licenseText)
            : this()
        {
            this.licenseBox.Text = licenseText;
        }

        private void licenseBox_TextChanged(object sender, EventArgs e)
        {
            SetState();
        }

        void SetState()
        {
            this.useLicense = UseLicensedButton.Checked;
            this.license = licenseBox.Text;

            licenseBox.Enabled = this.useLicense;
            OkButton.Enabled = !this.useLicense || license.Any();
        }

        private void LicenseOptionButton_CheckedChanged(object sender, EventArgs e)
        {
            SetState();
        }

        private void OkButton_Click(object sender, EventArgs e)
        {
            this.closeByButton = true;
            this.DialogResult = DialogResult.OK;
        }

        private void AddLicensing_FormClosing(object sender, FormClosingEventArgs e)
        {
            e.Cancel = ClosingFromXButton(e);
        }

        private bool ClosingFromXButton(FormClosingEventArgs e)
        {
            // A user close such as the title-bar X is cancelled until OK has set closeByButton;
            // closes for other reasons, like a system shutdown, still go through.
            return e.CloseReason == CloseReason.UserClosing && !this.closeByButton;
        }
    }
}
