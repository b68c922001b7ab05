/*
 * Windows Forms window that runs smart tag recognizers against text the user types and shows their
 * responses in a grid. On load it lists the recognizers that can be displayed in a checked list,
 * fills the pass-by type dropdown and restores saved settings, and closing saves them again. A
 * recognize request fetches the recognizers again through CrossDomainRecognizerCollectionAdapter.
 * It calls Recognize and, where supported, Recognize2 on each checked one, flattens every response
 * into rows of one string table named responses, binds that table and sizes its columns. That
 * table name links CreateEmtpyDataSet, the table style added on load and the column sizing lookup,
 * so all three must change together.
 */
using Microsoft.Samples.Office.DORTATOR;
using Microsoft.Samples.Office.DORTATOR.Exceptions;
using Microsoft.Samples.Office.DORTATOR.Recognizers;
using Microsoft.Samples.Office.RecognizeTester.AppSettings;
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Data;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace Microsoft.Samples.Office.RecognizeTester
{
    /// <summary>
    /// Main window of the Smart Tag recognize tester.
    /// </summary>
    public class RecognizeTester : System.Windows.Forms.Form
    {            
        #region Public Methods

        /// <summary>
        /// Only builds the controls; recognizers, dropdown items and saved settings are loaded
        /// later in RecognizeTester_Load.
        /// </summary>
        public RecognizeTester()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        #endregion Public Methods

        #region Protected Methods

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // InitializeComponent never assigns components, so the null check keeps Dispose from
            // failing, and base.Dispose still releases the form and its controls.
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion Protected Methods

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(RecognizeTester));
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.miFile = new System.Windows.Forms.MenuItem();
            this.miRefresh = new System.Windows.Forms.MenuItem();
            this.miDoRecognize = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.miExit = new System.Windows.Forms.MenuItem();
            this.miEdit = new System.Windows.Forms.MenuItem();
            this.miFont = new System.Windows.Forms.MenuItem();
            this.miShowProperties = new System.Windows.Forms.MenuItem();
            this.miHelp = new System.Windows.Forms.MenuItem();
            this.miAbout = new System.Windows.Forms.MenuItem();
            this.sbrStatus = new System.Windows.Forms.StatusBar();
            this.recognizerListPopup = new System.Windows.Forms.ContextMenu();
            this.miSelectAll = new System.Windows.Forms.MenuItem();
            this.miDeSelectAll = new System.Windows.Forms.MenuItem();
            this.panelResults = new System.Windows.Forms.Panel();
            this.gridResponses = new System.Windows.Forms.DataGrid();
            this.splitHorizontal = new System.Windows.Forms.Splitter();
            this.panelRecognizers = new System.Windows.Forms.Panel();
            this.lstRecognizers = new System.Windows.Forms.CheckedListBox();
            this.lblRecognizers = new System.Windows.Forms.Label();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.panelInput = new System.Windows.Forms.Panel();
            this.lblDataType = new System.Windows.Forms.Label();
            this.panelTextEntry = new System.Windows.Forms.Panel();
            this.txtTextToRecognize = new System.Windows.Forms.TextBox();
            this.lblTextToRecognize = new System.Windows.Forms.Label();
            this.cmbTextPassedType = new System.Windows.Forms.ComboBox();
            this.cmdRecognize = new System.Windows.Forms.Button();
            this.panelResults.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridResponses)).BeginInit();
            this.panelRecognizers.SuspendLayout();
            this.panelInput.SuspendLayout();
            this.panelTextEntry.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                this.miFile,
                this.miEdit,
                this.miHelp});
            // 
            // miFile
            // 
            this.miFile.Index = 0;
            this.miFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                this.miRefresh,
                this.miDoRecognize,
                this.menuItem2,
                this.miExit});
            this.miFile.Text = "File";
            // 
            // miRefresh
            // 
            this.miRefresh.Index = 0;
            this.miRefresh.Shortcut = System.Windows.Forms.Shortcut.F5;
            this.miRefresh.Text = "Refresh";
            this.miRefresh.Click += new System.EventHandler(this.miRefresh_Click);
            // 
            // miDoRecognize
            // 
            this.miDoRecognize.Index = 1;
            this.miDoRecognize.Shortcut = System.Windows.Forms.Shortcut.CtrlR;
            this.miDoRecognize.Text = "Recognize";
            this.miDoRecognize.Click += new System.EventHandler(this.DoRecognize_Click);
            // 
            // menuItem2
            // 
            this.menuItem2.Index = 2;
            this.menuItem2.Text = "-";
            // 
            // miExit
            // 
            this.miExit.Index = 3;
            this.miExit.Text = "E&xit";
            this.miExit.Click += new System.EventHandler(this.miExit_Click);
            // 
            // miEdit
            // 
            this.miEdit.Index = 1;
            this.miEdit.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                this.miFont,
                this.miShowProperties});
            this.miEdit.Text = "&Edit";
            this.miEdit.Popup += new System.EventHandler(this.miEdit_Popup);
            // 
            // miFont
            // 
            this.miFont.Index = 0;
            this.miFont.Text = "&Font";
            this.miFont.Click += new System.EventHandler(this.miFont_Click);
            // 
            // miShowProperties
            // 
            this.miShowProperties.Index = 1;
            this.miShowProperties.Shortcut = System.Windows.Forms.Shortcut.CtrlP;
            this.miShowProperties.Text = "&Show Properties";
            this.miShowProperties.Click += new System.EventHandler(this.ShowPropertiesHandler);
            // 
            // miHelp
            // 
            this.miHelp.Index = 2;
            this.miHelp.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                this.miAbout});
            this.miHelp.Text = "Help";
            // 
            // miAbout
            // 
            this.miAbout.Index = 0;
            this.miAbout.Text = "About";
            this.miAbout.Click += new System.EventHandler(this.miAbout_Click);
            // 
            // sbrStatus
            // 
            this.sbrStatus.Location = new System.Drawing.Point(0, 475);
            this.sbrStatus.Name = "sbrStatus";
            this.sbrStatus.Size = new System.Drawing.Size(800, 22);
            this.sbrStatus.TabIndex = 1;
            this.sbrStatus.Text = "Ready";
            // 
            // recognizerListPopup
            // 
            this.recognizerListPopup.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                this.miSelectAll,
                this.miDeSelectAll});
            this.recognizerListPopup.Popup += new System.EventHandler(this.lstRecognizerContextMenu_Popup);
            // 
            // miSelectAll
            // 
            this.miSelectAll.Index = 0;
            this.miSelectAll.Text = "Select All";
            this.miSelectAll.Click += new System.EventHandler(this.lstRecognizers_SelectAll);
            // 
            // miDeSelectAll
            // 
            this.miDeSelectAll.Index = 1;
            this.miDeSelectAll.Text = "DeSelect All";
            this.miDeSelectAll.Click += new System.EventHandler(this.lstRecognizers_DeSelectAll);
            // 
            // panelResults
            // 
            this.panelResults.BackColor = System.Drawing.SystemColors.Control;
            this.panelResults.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panelResults.Controls.Add(this.gridResponses);
            this.panelResults.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelResults.Location = new System.Drawing.Point(0, 299);
            this.panelResults.Name = "panelResults";
            this.panelResults.Size = new System.Drawing.Size(800, 176);
            this.panelResults.TabIndex = 4;
            // 
            // gridResponses
            // 
            this.gridResponses.AllowNavigation = false;
            this.gridResponses.AllowSorting = false;
            this.gridResponses.CaptionText = "Recognizer Results";
            this.gridResponses.DataMember = "";
            this.gridResponses.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridResponses.HeaderForeColor = System.Drawing.SystemColors.ControlText;
            this.gridResponses.Location = new System.Drawing.Point(0, 0);
            this.gridResponses.Name = "gridResponses";
            this.gridResponses.ReadOnly = true;
            this.gridResponses.Size = new System.Drawing.Size(796, 172);
            this.gridResponses.TabIndex = 5;
            // 
            // splitHorizontal
            // 
            this.splitHorizontal.Cursor = System.Windows.Forms.Cursors.HSplit;
            this.splitHorizontal.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.splitHorizontal.Location = new System.Drawing.Point(0, 293);
            this.splitHorizontal.Name = "splitHorizontal";
            this.splitHorizontal.Size = new System.Drawing.Size(800, 6);
            this.splitHorizontal.TabIndex = 5;
            this.splitHorizontal.TabStop = false;
            // 
            // panelRecognizers
            // 
            this.panelRecognizers.BackColor = System.Drawing.SystemColors.Control;
            this.panelRecognizers.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panelRecognizers.Controls.Add(this.lstRecognizers);
            this.panelRecognizers.Controls.Add(this.lblRecognizers);
            this.panelRecognizers.Dock = System.Windows.Forms.DockStyle.Left;
            this.panelRecognizers.Location = new System.Drawing.Point(0, 0);
            this.panelRecognizers.Name = "panelRecognizers";
            this.panelRecognizers.Size = new System.Drawing.Size(224, 293);
            this.panelRecognizers.TabIndex = 7;
            // 
            // lstRecognizers
            // 
            this.lstRecognizers.CheckOnClick = true;
            this.lstRecognizers.ContextMenu = this.recognizerListPopup;
            this.lstRecognizers.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lstRecognizers.IntegralHeight = false;
            this.lstRecognizers.Location = new System.Drawing.Point(0, 21);
            this.lstRecognizers.Name = "lstRecognizers";
            this.lstRecognizers.Size = new System.Drawing.Size(220, 268);
            this.lstRecognizers.TabIndex = 1;
            // 
            // lblRecognizers
            // 
            this.lblRecognizers.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this.lblRecognizers.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblRecognizers.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblRecognizers.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblRecognizers.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.lblRecognizers.Location = new System.Drawing.Point(0, 0);
            this.lblRecognizers.Name = "lblRecognizers";
            this.lblRecognizers.Size = new System.Drawing.Size(220, 21);
            this.lblRecognizers.TabIndex = 2;
            this.lblRecognizers.Text = "Recognizers To Test";
            this.lblRecognizers.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // splitter1
            // 
            this.splitter1.Location = new System.Drawing.Point(224, 0);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(6, 293);
            this.splitter1.TabIndex = 8;
            this.splitter1.TabStop = false;
            // 
            // panelInput
            // 
            this.panelInput.BackColor = System.Drawing.SystemColors.Control;
            this.panelInput.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panelInput.Controls.Add(this.lblDataType);
            this.panelInput.Controls.Add(this.panelTextEntry);
            this.panelInput.Controls.Add(this.cmbTextPassedType);
            this.panelInput.Controls.Add(this.cmdRecognize);
            this.panelInput.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelInput.Location = new System.Drawing.Point(230, 0);
            this.panelInput.Name = "panelInput";
            this.panelInput.Size = new System.Drawing.Size(570, 293);
            this.panelInput.TabIndex = 9;
            // 
            // lblDataType
            // 
            this.lblDataType.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.lblDataType.Location = new System.Drawing.Point(82, 248);
            this.lblDataType.Name = "lblDataType";
            this.lblDataType.Size = new System.Drawing.Size(168, 24);
            this.lblDataType.TabIndex = 6;
            this.lblDataType.Text = "Data type to pass in:";
            this.lblDataType.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // panelTextEntry
            // 
            this.panelTextEntry.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
                | System.Windows.Forms.AnchorStyles.Left) 
                | System.Windows.Forms.AnchorStyles.Right)));
            this.panelTextEntry.Controls.Add(this.txtTextToRecognize);
            this.panelTextEntry.Controls.Add(this.lblTextToRecognize);
            this.panelTextEntry.Location = new System.Drawing.Point(0, 0);
            this.panelTextEntry.Name = "panelTextEntry";
            this.panelTextEntry.Size = new System.Drawing.Size(566, 230);
            this.panelTextEntry.TabIndex = 5;
            // 
            // txtTextToRecognize
            // 
            this.txtTextToRecognize.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtTextToRecognize.Location = new System.Drawing.Point(0, 21);
            this.txtTextToRecognize.Multiline = true;
            this.txtTextToRecognize.Name = "txtTextToRecognize";
            this.txtTextToRecognize.Size = new System.Drawing.Size(566, 209);
            this.txtTextToRecognize.TabIndex = 5;
            this.txtTextToRecognize.Text = "";
            // 
            // lblTextToRecognize
            // 
            this.lblTextToRecognize.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this.lblTextToRecognize.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblTextToRecognize.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblTextToRecognize.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTextToRecognize.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.lblTextToRecognize.Location = new System.Drawing.Point(0, 0);
            this.lblTextToRecognize.Name = "lblTextToRecognize";
            this.lblTextToRecognize.Size = new System.Drawing.Size(566, 21);
            this.lblTextToRecognize.TabIndex = 4;
            this.lblTextToRecognize.Text = "Text To Recognize";
            this.lblTextToRecognize.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // cmbTextPassedType
            // 
            this.cmbTextPassedType.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbTextPassedType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbTextPassedType.Location = new System.Drawing.Point(258, 250);
            this.cmbTextPassedType.Name = "cmbTextPassedType";
            this.cmbTextPassedType.Size = new System.Drawing.Size(184, 21);
            this.cmbTextPassedType.TabIndex = 3;
            // 
            // cmdRecognize
            // 
            this.cmdRecognize.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdRecognize.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cmdRecognize.Location = new System.Drawing.Point(462, 246);
            this.cmdRecognize.Name = "cmdRecognize";
            this.cmdRecognize.Size = new System.Drawing.Size(88, 32);
            this.cmdRecognize.TabIndex = 4;
            this.cmdRecognize.Text = "&Recognize";
            this.cmdRecognize.Click += new System.EventHandler(this.DoRecognize_Click);
            // 
            // RecognizeTester
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(800, 497);
            this.Controls.Add(this.panelInput);
            this.Controls.Add(this.splitter1);
            this.Controls.Add(this.panelRecognizers);
            this.Controls.Add(this.splitHorizontal);
            this.Controls.Add(this.panelResults);
            this.Controls.Add(this.sbrStatus);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Menu = this.mainMenu1;
            this.Name = "RecognizeTester";
            this.Text = "Smart Tag Recognize Tester";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.RecognizeTester_Closing);
            this.Load += new System.EventHandler(this.RecognizeTester_Load);
            this.panelResults.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridResponses)).EndInit();
            this.panelRecognizers.ResumeLayout(false);
            this.panelInput.ResumeLayout(false);
            this.panelTextEntry.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion Windows Form Designer generated code

        #region Private Methods

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            // Visual styles are enabled before the form is constructed, since controls created
            // before this call do not get themed rendering.
            Application.EnableVisualStyles();
            Application.DoEvents();
            Application.Run(new RecognizeTester());
        }

        /// <summary>
        /// Reports whether the recognizer with the given name is checked in the recognizer list.
        /// </summary>
        /// <param name="stName">name of the recognizer to look for</param>
        /// <returns>true if the recognizer is checked</returns>
        private bool IsSelectedRecognizer(string stName)
        {
            // RefreshRecognizerList adds items as strings, so the string cast in the loop holds;
            // CompareTo is case-sensitive and culture-aware, and the first match ends the search.
            CheckedListBox.CheckedItemCollection items = lstRecognizers.CheckedItems;
            foreach (string s in items)
            {
                if (s.CompareTo(stName) == 0)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns a string collection of each selected recognizer name
        /// </summary>
        /// <returns></returns>
        private StringCollection GetSelectedRecognizerNames()
        {
            // Names are copied out so they survive lstRecognizers.Items.Clear() in
            // RefreshRecognizerList; an empty collection comes back when nothing is checked.
            StringCollection col = new StringCollection();
            CheckedListBox.CheckedItemCollection items = lstRecognizers.CheckedItems;
            foreach (object o in items)
            {
                col.Add(o.ToString());
            }

            return col;
        }

        /// <summary>
        /// Hides unloaded recognizers, the one whose name matches the smart tag lists text ignoring
        /// case, and any whose LibraryType equals the loader text exactly. DoRecognize_Click does
        /// not call this filter, but it only tests names that appear checked in the list.
        /// </summary>
        private bool ShouldDisplay(Recognizer rec)
        {
            if (!rec.IsLoaded)
            {
                return false;
            }

            // Get rid of Microsoft Smart Tag List Recoginzers
            if (string.Compare(rec.ToString(), "Smart tag lists", true) == 0)
            {
                return false;
            }

            // Get rid of the Loader recoginzer
            if (rec.LibraryType == "Information Bridge - using loader")
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Loads the list of available recognizers
        /// </summary>
        private void RefreshRecognizerList()
        {
            try
            {
                // Checked names are captured before clearing, since Clear drops all check states;
                // they are re-applied by name after the reload, so a recognizer that no longer
                // appears simply stays absent.
                StringCollection original = GetSelectedRecognizerNames();
                lstRecognizers.Items.Clear();
                using (CrossDomainRecognizerCollectionAdapter cda = new CrossDomainRecognizerCollectionAdapter())
                {
                    RecognizerCollection rc = cda.GetRecognizers();
                    foreach (Recognizer rec in rc)
                    {
                        if (ShouldDisplay(rec))
                        {
                            // Entries are added unchecked, as the recognizer's display string,
                            // which is the key later used by IsSelectedRecognizer and
                            // selectRecognizersByString.
                            lstRecognizers.Items.Add(rec.ToString(), CheckState.Unchecked);
                        }
                    }

                    rc = null;
                }

                // Restore previous settings
                if (original.Count > 0)
                {
                    selectRecognizersByString(original);
                }
            }
            catch (FileNotFoundException fNotFound)
            {
                // Pass this along to the caller, they might have a friendlier explanation for this scenario
                throw fNotFound;
            }
            catch (Exception e)
            {
                // Any other failure leaves the list with whatever items were added so far and
                // reports only on the status bar, with no dialog.
                sbrStatus.Text = "Exception refreshing recognizers: " + e.Message;
            }
        }

        /// <summary>
        /// Returns null when the recognizer lacks ISmartTagRecognizer2, which DoRecognizerOnTag
        /// treats as no response; text and pass-by type come straight from the form controls.
        /// </summary>
        private RecognizerResponses DoRecognize2(Recognizer rec)
        {
            if (!rec.SupportsISmartTagRecognizer2)
            {
                return null;
            }

            return rec.Recognize2(txtTextToRecognize.Text, ((IFTypeAdapter)cmbTextPassedType.SelectedItem).Type);
        }

        private RecognizerResponses DoRecognize(Recognizer rec)
        {
            // The cast needs a selected item in cmbTextPassedType, which
            // LoadTextPassedTypeDropDown provides by selecting index 0.
            return rec.Recognize(txtTextToRecognize.Text, ((IFTypeAdapter)cmbTextPassedType.SelectedItem).Type);
        }

        /// <summary>
        /// Builds the seven-column table named responses, all typed string, so Start and Length are
        /// stored as text. The name must match the table style MappingName set on load, and the
        /// column count must match GetNewRow.
        /// </summary>
        protected DataSet CreateEmtpyDataSet()
        {
            DataSet ds = new DataSet();
            DataTable dt = ds.Tables.Add("responses");
            dt.Columns.Add("Recognizer Name", typeof(string));
            dt.Columns.Add("Smart Tag", typeof(string));
            dt.Columns.Add("Text", typeof(string));
            dt.Columns.Add("Start", typeof(string));
            dt.Columns.Add("Length", typeof(string));
            dt.Columns.Add("Property Key", typeof(string));
            dt.Columns.Add("Property Name", typeof(string));
            return ds;
        }

        private string GetMatchedText(RecognizerResponse r)
        {
            string sourceText = txtTextToRecognize.Text;

            // Empty input yields an empty match instead of reaching Substring.
            if (sourceText == null || sourceText.Length == 0)
            {
                return string.Empty;
            }

            try
            {
                // Start is treated as 1-based: Start 5 with Length 3 returns the characters at
                // indexes 4 to 6. A range outside the text, such as Start 0, makes Substring throw
                // and the cell is left empty.
                return sourceText.Substring((int)r.Start - 1, (int)r.Length);
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        private string[] GetNewRow()
        {
            // Seven slots, one per column of CreateEmtpyDataSet, preset to empty strings so any
            // cell a caller leaves unset shows as blank text.
            string[] row = new string[7];
            for (int i = 0; i < row.Length; i++)
            {
                row[i] = string.Empty;
            }

            return row;
        }

        public void BestFitColumns(DataGrid grid)
        {
            // Only a DataTable source is handled; any other binding leaves widths unchanged.
            // d.TableName serves as the style name, which works because the style added on load
            // maps the responses table.
            DataTable d = grid.DataSource as DataTable;
            if (d != null)
            {
                int rowCount = d.Rows.Count;
                int colCount = d.Columns.Count;
                for (int col = 0; col < colCount; col++)
                {
                    this.BestFitColumn(grid, d.TableName, col, rowCount);
                }
            }
        }

        /// <summary>
        /// Pass in a DataGrid and a table style name, this method will iterate over all close to ensure
        /// the columns are sized appropriately.
        /// </summary>
        /// <param name="grid">The target grid to resize</param>
        /// <param name="tableStyleName">the columns in the grid to fit</param>
        /// <param name="col">The actual column from the backing tabled to measure.  Typically
        /// refered to as just "col".  The style representing the columns need not be sequential
        /// so they column number in the style and the column number need not be the same</param>
        public void BestFitColumn(DataGrid grid, string tableStyleName, int col, int rowCount)
        {
            // 75 is the default for grid cells
            float maxSize = 75;
            Graphics g;
            SizeF measureSize;
            string cellText;

            // Text is measured with the grid's own window Graphics and Font, so widths follow what
            // the grid draws.
            using (g = Graphics.FromHwnd(grid.Handle))
            using (StringFormat format = new StringFormat(StringFormat.GenericTypographic))
            {
                // Every row is scanned and the widest non-empty text wins, but the result never
                // drops below the starting value of 75.
                for (int row = 0; row < rowCount; row++)
                {
                    cellText = grid[row, col].ToString();
                    if (cellText.Length != 0)
                    {
                        // Must be of type SizeF (note the lack of 's') or the measureable width of a string
                        // will be lost when it is being passed in as an argument
                        measureSize = g.MeasureString(cellText, grid.Font);
                        if (measureSize.Width > maxSize)
                        {
                            maxSize = measureSize.Width;
                        }
                    }
                }
            }

            // Eight pixels of padding are added: a widest text of 120.6 gives (int)120.6 + 8 =
            // 128, and a column whose texts are all narrower than 75 gets 83. The lookup needs a
            // style named tableStyleName with a column style at index col.
            grid.TableStyles[tableStyleName].GridColumnStyles[col].Width = (int)maxSize + 8;
        }

        private DataSet ConvertRecognizerResponsesToDataSet(ArrayList resps)
        {
            // Flattens every RecognizerResponses in resps into rows; entries of any other type
            // fail the as cast and are skipped.
            DataSet ds = CreateEmtpyDataSet();
            DataTable dt = ds.Tables["responses"];

            foreach (object o in resps)
            {
                RecognizerResponses rs = o as RecognizerResponses;
                if (rs != null)
                {
                    int count = rs.Count;
                    for (int i = 0; i < count; i++)
                    {
                        RecognizerResponse r = rs[i];
                        // Columns 0 to 4 describe the match: recognizer name, tag name, matched
                        // text, and Start and Length as text.
                        string[] row = GetNewRow();
                        row[0] = rs.RecognizerName;
                        row[1] = r.TagName;
                        row[2] = GetMatchedText(r);
                        row[3] = r.Start.ToString();
                        row[4] = r.Length.ToString();

                        // Only the first of a response's property rows carries columns 0 to 4,
                        // since each later row starts from a fresh GetNewRow; a response with two
                        // properties shows a full row, then a row holding only key and value.
                        if (r.Properties != null && r.Properties.Count > 0)
                        {
                            // Add this row more than once if need be, we need a row entry for each property key/value pair
                            for (int pcount = 0; pcount < r.Properties.Count; pcount++)
                            {
                                row[5] = r.Properties.get_KeyFromIndex(pcount);
                                row[6] = r.Properties.get_ValueFromIndex(pcount);
                                dt.Rows.Add(row);
                                // Prepare the next row to be added
                                row = GetNewRow();
                            }
                        }
                        else
                        {
                            // A response without properties still gets one row, with both property
                            // columns empty.
                            dt.Rows.Add(row);
                        }
                    }
                }
            }

            return ds;
        }

        /// <summary>
        /// Calls Recognize and then Recognize2 on one recognizer, appending each non-null result to
        /// resps, so one recognizer can add two response sets. A failure in either call shows a
        /// warning and does not stop the other call or the loop in DoRecognize_Click.
        /// </summary>
        private void DoRecognizerOnTag(Recognizer rec, ArrayList resps)
        {
            RecognizerResponses r = null;

            // Call Recognize
            try
            {
                r = this.DoRecognize(rec);
            }
            catch (Exception ex)
            {
                // Handle Recognize/Recognize2 differently, in this case we should 
                // inform the user that one call failed, but we will still attempt it even if the first call failed.
                MessageBox.Show(this, $"While calling the Recognize method on the object {rec.ToString()}, a(n) {ex.GetType().ToString()} exception occured with the message {ex.Message}", "Recognize Exception", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            if (r != null)
            {
                resps.Add(r);
            }

            // Reset so that a failing Recognize2 call cannot append the Recognize result a second
            // time.
            r = null;

            // Call Recognize2
            try
            {
                // The support check skips DoRecognize2 entirely for recognizers without
                // ISmartTagRecognizer2.
                if (rec.SupportsISmartTagRecognizer2)
                {
                    r = this.DoRecognize2(rec);
                }
            }
            catch (OZSmartTagTokenNotRegistered)
            {
                // This specific exception is caught before the general handler below, so it gets
                // its own dialog about registering the token library.
                MessageBox.Show(this, "The COM library (OZSmartTagToken.dll) is not registered and/or an attempt to register the library in the same directory as the application failed.  Please locate this DLL, register it (regsvr32) and re-attempt this operation.", "OZSmartTagToken Not Registered", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            catch (Exception ex)
            {
                // Handle Recognize/Recognize2 differently, in this case we should 
                // inform the user that one call failed, but we will still attempt it even if the first call failed.
                MessageBox.Show(this, $"While calling the Recognize2 method on the object {rec.ToString()}, a(n) {ex.GetType().ToString()} exception occured with the message {ex.Message}", "Recognize2 Exception", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            if (r != null)
            {
                resps.Add(r);
            }
        }

        /// <summary>
        /// The table style is added before any results are bound, so BestFitColumn can find it by
        /// name; the recognizer list and dropdown are filled before RestoreSettings runs.
        /// </summary>
        private void RecognizeTester_Load(object sender, EventArgs e)
        {
            DataGridTableStyle dts = new DataGridTableStyle();
            // MappingName matches the responses table from CreateEmtpyDataSet, so this style
            // applies to bound results.
            dts.MappingName = "responses";
            gridResponses.TableStyles.Add(dts);
            // Mono's DataGrid throws when it gets or loses the focus with no rows: it stays disabled until it has some.
            gridResponses.Enabled = false;

            try
            {
                // If RefreshRecognizerList throws FileNotFoundException,
                // LoadTextPassedTypeDropDown is skipped and the dependency dialog below appears.
                RefreshRecognizerList();
                LoadTextPassedTypeDropDown();
            }
            catch (FileNotFoundException fnfe)
            {
                // The missing file is identified only by searching the exception message for the
                // interop assembly name; any other missing file gets a generic message quoting
                // that text.
                string cause = string.Empty;
                string title = "Missing Dependency";
                
                // Office Primary Interop Assembly is introduced in Office 2003 to do early binding into the object model
                if (fnfe.Message.IndexOf("Microsoft.Office.Interop.SmartTag") >= 0)
                {
                    cause = "The Primary Interop Assembly (PIA) for Office 2003 Smart Tags must be installed in order to use the Recognize Tester utility.  The PIAs can be installed from the Microsoft Office 2003 setup.";
                }
                else
                {
                    cause = "While attempting to load/refresh the list of Smart Tags, a dependency file was not found.  The message includes the text: " + fnfe.Message;
                }

                MessageBox.Show(this, cause, title, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                Close();
            }

            using (RecognizerTesterSettings rSettings = new RecognizerTesterSettings())
            {
                rSettings.RestoreSettings(this);
            }
        }

        private void LoadTextPassedTypeDropDown()
        {
            // Each entry wraps an IF_TYPE value with its display text, read back through
            // IFTypeAdapter.Type in DoRecognize and DoRecognize2; selecting index 0 makes
            // paragraph passing the default and keeps SelectedItem non-null.
            cmbTextPassedType.Items.Add(new IFTypeAdapter(Microsoft.Office.Interop.SmartTag.IF_TYPE.IF_TYPE_PARA, "Pass by paragraph (Default)"));
            cmbTextPassedType.Items.Add(new IFTypeAdapter(Microsoft.Office.Interop.SmartTag.IF_TYPE.IF_TYPE_CELL, "Pass by Cell (Excel)"));
            cmbTextPassedType.SelectedIndex = 0;
        }

        private void RecognizeTester_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Runs however the form closes, including the Exit menu; any failure while saving is
            // ignored so it cannot cancel the close.
            try
            {
                using (RecognizerTesterSettings rSettings = new RecognizerTesterSettings())
                {
                    rSettings.SaveSettings(this);
                }
            }
            // Settings are optional, ignore any exceptions
            catch (Exception) { }
        }

        private void miRefresh_Click(object sender, System.EventArgs e)
        {
            // CursorToggle wraps the refresh and is disposed when the block ends, including when
            // RefreshRecognizerList throws.
            using (CursorToggle ct = new CursorToggle(this))
            {
                this.RefreshRecognizerList();
            }
        }

        private void lstRecognizers_SelectAll(object sender, System.EventArgs e)
        {
            // Checks every index in turn; an empty list does nothing.
            int count = lstRecognizers.Items.Count;
            for (int i = 0; i < count; i++)
            {
                lstRecognizers.SetItemChecked(i, true);
            }
        }

        private void lstRecognizers_DeSelectAll(object sender, System.EventArgs e)
        {
            // CheckedIndices is a live view that shrinks as items are unchecked, so it is copied
            // into an ArrayList first; enumerating it directly while changing checks would fail.
            foreach (int idx in new ArrayList(lstRecognizers.CheckedIndices))
            {
                lstRecognizers.SetItemChecked(idx, false);
            }
        }

        /// <summary>
        /// With an empty list both options end up disabled, since zero checked equals zero items.
        /// </summary>
        private void lstRecognizerContextMenu_Popup(object sender, System.EventArgs e)
        {
            // Only if something is selected should the DeSelect all option be valid
            if (lstRecognizers.CheckedItems.Count > 0)
            {
                this.miDeSelectAll.Enabled = true;
            }
            else
            {
                this.miDeSelectAll.Enabled = false;
            }

            // If everything is already selected, no need for the Select All option
            if (lstRecognizers.CheckedItems.Count == lstRecognizers.Items.Count)
            {
                this.miSelectAll.Enabled = false;
                return;
            }

            this.miSelectAll.Enabled = true;
        }

        /// <summary>
        /// The outer finally resets the status to Ready even on the early returns for missing text
        /// or selection, and the inner catch turns any other failure into a warning dialog.
        /// </summary>
        private void DoRecognize_Click(object sender, System.EventArgs e)
        {
            ArrayList resps = new ArrayList();

            // Ensure the status gets reset
            try
            {
                try
                {
                    using (new CursorToggle(this))
                    {
                        // Grab the selected recoginzers
                        CheckedListBox.CheckedItemCollection items = lstRecognizers.CheckedItems;

                        // Text is checked before the selection, so when both are missing only the
                        // text prompt appears.
                        if (txtTextToRecognize.Text.Length == 0)
                        {
                            MessageBox.Show(this, "Please enter the text that you would like to use to test.", "Recognizer Text", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            return;
                        }
                        if (items.Count == 0)
                        {
                            MessageBox.Show(this, "Please select which recognizers to test this text against.", "Select Recognizers", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            return;
                        }

                        using (CrossDomainRecognizerCollectionAdapter cda = new CrossDomainRecognizerCollectionAdapter())
                        {
                            // Recognizers are fetched again for each request and matched to the
                            // checks by display name, so the objects tested are not the ones
                            // listed at refresh time.
                            RecognizerCollection rc = cda.GetRecognizers();

                            // Loop through each available tag - even though the tag may not be on the Picker Control
                            foreach (Recognizer rec in rc)
                            {
                                // Show recognizer tags each tag selected
                                if (IsSelectedRecognizer(rec.ToString()))
                                {
                                    // The status names each recognizer while it is tested; the
                                    // finally block below replaces it with Ready.
                                    sbrStatus.Text = "Testing: " + rec.ToString();
                                    this.DoRecognizerOnTag(rec, resps);
                                }
                            }

                            // Results are bound even when resps is empty, which replaces earlier
                            // results with an empty table.
                            DataSet ds = ConvertRecognizerResponsesToDataSet(resps);
                            if (ds != null)
                            {
                                this.gridResponses.SetDataBinding(ds.Tables[0], string.Empty);
                                // The grid stays disabled when no rows came back, matching its
                                // initial state from RecognizeTester_Load.
                                this.gridResponses.Enabled = ds.Tables[0].Rows.Count > 0;
                                // Sizing runs after binding, since BestFitColumns reads the grid's
                                // DataSource.
                                this.BestFitColumns(gridResponses);
                            }

                            rc = null;
                        }
                    }
                }
                catch (Exception ex)
                {
                    string msg = string.Format("An {0} exception occured with the message [{1}] while attempting to process the recognize request", ex.GetType().ToString(), ex.Message);
                    MessageBox.Show(this, msg, "Unhandled Exception", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            finally
            {
                sbrStatus.Text = "Ready";
            }
        }

        /// <summary>
        /// Pass in a string collection containing the names of the recognizers to check in the checked list box
        /// </summary>
        /// <param name="items"></param>
        internal void selectRecognizersByString(StringCollection items)
        {
            // Checks every list entry whose text equals a requested name; unmatched names are
            // ignored, and nothing is unchecked, so existing checks remain. Being internal, it can
            // be called from other types in this assembly.
            int count = this.lstRecognizers.Items.Count;

            // Arguably not the best, O(n^2) runs, but
            // the number of recognizers is fairly small
            // so it will do for now
            foreach (string s in items)
            {
                for (int i = 0; i < count; i++)
                {
                    if (this.lstRecognizers.Items[i].ToString().CompareTo(s) == 0)
                    {
                        this.lstRecognizers.SetItemChecked(i, true);
                    }
                }
            }
        }

        private void miAbout_Click(object sender, System.EventArgs e)
        {
            // A form shown with ShowDialog is not disposed when it closes, so the dialog is
            // disposed explicitly after it returns.
            AboutForm dlg = new AboutForm();
            dlg.ShowDialog(this);
            dlg.Dispose();
        }

        private void miExit_Click(object sender, System.EventArgs e)
        {
            try
            {
                // Close raises Closing, so settings are saved through RecognizeTester_Closing.
                this.Close();
            }
            catch (Exception) { }
        }

        private void miFont_Click(object sender, System.EventArgs e)
        {
            try
            {
                // The options limit the choice to existing, non-vector, non-simulated fonts,
                // without color, effects or an Apply button.
                using (FontDialog fd = new FontDialog())
                {
                    fd.AllowVectorFonts = false;
                    fd.AllowSimulations = false;
                    fd.FontMustExist = true;
                    fd.AllowVerticalFonts = false;
                    fd.ShowColor = false;
                    fd.ShowApply = false;
                    fd.ShowEffects = false;

                    fd.Font = this.Font;
                    if (DialogResult.OK == fd.ShowDialog(this))
                    {
                        // The new font flows to child controls that set none of their own, so both
                        // caption labels keep their explicit bold font while the grid follows, and
                        // later column sizing measures with it.
                        this.Font = fd.Font;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "The following exception occured attempting to process this request: " + ex.Message, "Font Settings", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        private void ShowPropertiesHandler(object sender, System.EventArgs e)
        {
            try
            {
                // Any exception, such as a null DataSource before the first recognize, is
                // swallowed and no dialog opens.
                if (this.gridResponses.CurrentCell.RowNumber >= 0)
                {
                    // The grid row number indexes the table directly, which holds because sorting
                    // and navigation are disabled on gridResponses.
                    DataTable dataViewDataTable = (DataTable)this.gridResponses.DataSource;

                    // Column 6 holds the property value that ConvertRecognizerResponsesToDataSet
                    // writes from get_ValueFromIndex.
                    string propString = dataViewDataTable.Rows[this.gridResponses.CurrentCell.RowNumber][6].ToString();
                    using (PropertiesViewer pViewer = new PropertiesViewer(propString))
                    {
                        pViewer.ShowDialog(this);
                    }
                }
            }
            catch (Exception) { }
        }

        private void miEdit_Popup(object sender, System.EventArgs e)
        {
            // Show Properties is enabled only after results are bound and the grid has a current
            // row.
            if (this.gridResponses.DataSource != null)
            {
                if (this.gridResponses.CurrentCell.RowNumber >= 0)
                {
                    this.miShowProperties.Enabled = true;
                    return;
                }
            }

            this.miShowProperties.Enabled = false;
        }

        #endregion Private Methods

        #region Private Fields

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        // UI Components
        private MainMenu mainMenu1;
        private MenuItem miFile;
        private MenuItem miRefresh;
        private StatusBar sbrStatus;
        /// <summary>
        /// Fields marked internal can be reached by other types in this assembly, unlike the
        /// private designer fields.
        /// </summary>
        internal Panel panelResults;
        private Splitter splitHorizontal;
        private DataGrid gridResponses;
        private ContextMenu recognizerListPopup;
        private MenuItem miSelectAll;
        private MenuItem miDeSelectAll;
        internal Panel panelRecognizers;
        private Splitter splitter1;
        private Panel panelInput;
        internal ComboBox cmbTextPassedType;
        private Button cmdRecognize;
        private Label lblRecognizers;
        internal CheckedListBox lstRecognizers;
        private MenuItem miDoRecognize;
        private Panel panelTextEntry;
        private Label lblTextToRecognize;
        internal TextBox txtTextToRecognize;
        private Label lblDataType;
        private MenuItem miHelp;
        private MenuItem miAbout;
        private MenuItem menuItem2;
        private MenuItem miEdit;
        private MenuItem miFont;
        private MenuItem miExit;
        private MenuItem miShowProperties;
        #endregion Private Fields
    }
}
