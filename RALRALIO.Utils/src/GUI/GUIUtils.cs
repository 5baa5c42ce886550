/*
 * Runs a callback with a 1x1 topmost form as its owner window argument. The form is disposed in
 * the finally block even when the callback throws.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace RALRALIO.Utils.GUI
{
    public class GUIUtils
    {
        public static T WithTopmostFormDo<T>(Func<IWin32Window, T> f)
        {
            var form = new Form();
            form.Size = new Size(1,1);
            form.StartPosition = FormStartPosition.Manual;
            var rect = SystemInformation.VirtualScreen;
            form.Location = new Point(rect.Bottom+10, rect.Right+10 );
            form.Show();
            form.Focus();
            form.BringToFront();
            form.TopMost = true;
            try
            {
                return f(form);
            }
            finally
            {
                form.Dispose();
            }
        }
    }
}
