/*
 * Shows one property value in a read-only, scrolling, multiline text box on a fixed dialog; the
 * text is set only after InitializeComponent has created the box.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Microsoft.Samples.Office.RecognizeTester
{
    /// <summary>
    /// Shows the property value of the selected result row.
    /// </summary>
    public class PropertiesViewer : Form
    {
        private TextBox txtProperty;
        private Button cmdClose;

        public PropertiesViewer(string property)
        {
            InitializeComponent();
            this.txtProperty.Text = property;
        }

        private void InitializeComponent()
        {
            this.txtProperty = new TextBox();
            this.cmdClose = new Button();
            this.SuspendLayout();
            // 
            // txtProperty
            // 
            this.txtProperty.Location = new Point(8, 8);
            this.txtProperty.Multiline = true;
            this.txtProperty.ReadOnly = true;
            this.txtProperty.ScrollBars = ScrollBars.Both;
            this.txtProperty.Size = new Size(400, 200);
            // 
            // cmdClose
            // 
            this.cmdClose.DialogResult = DialogResult.OK;
            this.cmdClose.Location = new Point(328, 216);
            this.cmdClose.Size = new Size(80, 24);
            this.cmdClose.Text = "Close";
            // 
            // PropertiesViewer
            // 
            this.AcceptButton = this.cmdClose;
            this.CancelButton = this.cmdClose;
            this.ClientSize = new Size(416, 248);
            this.Controls.Add(this.txtProperty);
            this.Controls.Add(this.cmdClose);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Property Value";
            this.ResumeLayout(false);
        }
    }
}
