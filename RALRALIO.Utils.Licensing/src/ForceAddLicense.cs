using System;
using System.Linq;
using System.Windows.Forms;

namespace RALRALIO.Utils.Licensing
{
    /// <summary>
    /// Like AddLicensing, but a license key is required: OK needs a key, and Cancel or closing the
    /// window gives DialogResult.Cancel.
    /// </summary>
    public partial class ForceAddLicense : Form
    {
        public string license;

        public ForceAddLicense()
        {
            InitializeComponent();
            SetState();
        }

        private void licenseBox_TextChanged(object sender, EventArgs e)
        {
            SetState();
        }

        void SetState()
        {
            this.license = licenseBox.Text;
            OkButton.Enabled = license.Any();
        }
    }
}
