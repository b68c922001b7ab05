/*
 * Shows a fixed-size About dialog with the assembly's version; OK is both the accept and the
 * cancel button and closes with DialogResult.OK.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Microsoft.Samples.Office.RecognizeTester
{
    /// <summary>
    /// The About dialog: the program's name and version.
    /// </summary>
    public class AboutForm : Form
    {
        private Label lblProduct;
        private Button cmdOK;

        public AboutForm()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.lblProduct = new Label();
            this.cmdOK = new Button();
            this.SuspendLayout();
            // 
            // lblProduct
            // 
            this.lblProduct.Location = new Point(16, 16);
            this.lblProduct.Size = new Size(264, 40);
            this.lblProduct.Text = "Smart Tag Recognize Tester\nVersion " + typeof(AboutForm).Assembly.GetName().Version;
            // 
            // cmdOK
            // 
            this.cmdOK.DialogResult = DialogResult.OK;
            this.cmdOK.Location = new Point(200, 64);
            this.cmdOK.Size = new Size(80, 24);
            this.cmdOK.Text = "OK";
            // 
            // AboutForm
            // 
            this.AcceptButton = this.cmdOK;
            this.CancelButton = this.cmdOK;
            this.ClientSize = new Size(296, 100);
            this.Controls.Add(this.lblProduct);
            this.Controls.Add(this.cmdOK);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "About";
            this.ResumeLayout(false);
        }
    }
}
