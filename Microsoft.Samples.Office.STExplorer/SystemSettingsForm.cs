/*
 * A modal dialog that shows Word, Excel and global smart tag settings and writes back only the
 * groups the user changed. On Load it creates a separate AppDomain. Each Load method then builds a
 * settings object in that domain and copies every value into both a control's value and its Tag.
 * The Tag keeps the loaded value, so the Changed methods can compare it with what is on screen. A
 * group whose load fails stays disabled, and the change checks skip disabled groups. OK saves
 * Word, Excel and then system settings; Cancel or Escape hides the form, first asking whether to
 * drop unsaved edits. Dispose unloads the domain.
 */
using System;
using System.Windows.Forms;
using Microsoft.Samples.Office.DORTATOR;
using Microsoft.Samples.Office.STExplorer.Exceptions;
using Microsoft.Samples.Office.DORTATOR.Settings;
using System.Security;
using System.Runtime.Remoting;

namespace Microsoft.Samples.Office.STExplorer
{

	public class SystemSettingsForm : Form
	{
		private System.Windows.Forms.GroupBox fraWordLevelSettings;
		private System.Windows.Forms.CheckBox chkLabelSmartTags;
		private System.Windows.Forms.CheckBox chkEmbedSmartTags;
		private System.Windows.Forms.CheckBox chkShowActions;
		private System.Windows.Forms.CheckBox chkSmartTagsAsXMLProperties;
		private System.Windows.Forms.CheckBox chkEmbedSmartTagsInEmail;
		private System.Windows.Forms.CheckBox chkFilterHTMLinEmail;
		private System.Windows.Forms.Button cmdOK;
		private System.Windows.Forms.GroupBox fraExcelSettings;
		private System.Windows.Forms.CheckBox chkExcelLabelData;
		private System.Windows.Forms.GroupBox fraGlobalApplicationSettings;
		private System.Windows.Forms.TextBox txtCheckForSmartTagsAt;
		private System.Windows.Forms.Label lblCheckForSmartTagsAt;
		private System.Windows.Forms.Label lblSmartTagOptions;
		private System.Windows.Forms.TextBox txtSmartTagColor;
		private System.Windows.Forms.Label lblSmartTagUnderlineColor;
		private System.Windows.Forms.Button cmdSelectColor;
		private System.Windows.Forms.TextBox txtCheckForSmartTagActions;
		private System.Windows.Forms.Button cmdCancel;
		private System.Windows.Forms.CheckBox chkEnableRecognizerCheckbox;
		private System.Windows.Forms.CheckBox chkEnableActionCheckbox;
		private System.ComponentModel.Container components = null;

		private System.Windows.Forms.ErrorProvider invalidUrlErrorProvider;
		/// <summary>
		/// Domain that hosts the settings objects; it is set in the Load handler, null if its
		/// creation failed, and unloaded in Dispose.
		/// </summary>
		private AppDomain _loadingDomain = null;

		public SystemSettingsForm()
		{
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
				// The domain exists only while the form is alive, so it is unloaded here together
				// with the components.
				if (_loadingDomain != null)
				{
					try
					{
						// Any failure to unload is ignored so that base disposal still runs.
						AppDomain.Unload(_loadingDomain);
					}
					catch (Exception )
					{
					}
					finally
					{
						// Clearing the field in finally means a second Dispose call does not try
						// to unload again.
						_loadingDomain = null;
					}
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.fraWordLevelSettings = new System.Windows.Forms.GroupBox();
			this.chkEnableActionCheckbox = new System.Windows.Forms.CheckBox();
			this.chkEnableRecognizerCheckbox = new System.Windows.Forms.CheckBox();
			this.chkFilterHTMLinEmail = new System.Windows.Forms.CheckBox();
			this.chkEmbedSmartTagsInEmail = new System.Windows.Forms.CheckBox();
			this.chkSmartTagsAsXMLProperties = new System.Windows.Forms.CheckBox();
			this.chkShowActions = new System.Windows.Forms.CheckBox();
			this.chkEmbedSmartTags = new System.Windows.Forms.CheckBox();
			this.chkLabelSmartTags = new System.Windows.Forms.CheckBox();
			this.cmdOK = new System.Windows.Forms.Button();
			this.fraExcelSettings = new System.Windows.Forms.GroupBox();
			this.chkExcelLabelData = new System.Windows.Forms.CheckBox();
			this.fraGlobalApplicationSettings = new System.Windows.Forms.GroupBox();
			this.cmdSelectColor = new System.Windows.Forms.Button();
			this.lblSmartTagUnderlineColor = new System.Windows.Forms.Label();
			this.txtSmartTagColor = new System.Windows.Forms.TextBox();
			this.lblSmartTagOptions = new System.Windows.Forms.Label();
			this.txtCheckForSmartTagActions = new System.Windows.Forms.TextBox();
			this.lblCheckForSmartTagsAt = new System.Windows.Forms.Label();
			this.txtCheckForSmartTagsAt = new System.Windows.Forms.TextBox();
			this.cmdCancel = new System.Windows.Forms.Button();
			this.invalidUrlErrorProvider = new System.Windows.Forms.ErrorProvider();
			this.fraWordLevelSettings.SuspendLayout();
			this.fraExcelSettings.SuspendLayout();
			this.fraGlobalApplicationSettings.SuspendLayout();
			this.SuspendLayout();
			// 
			// fraWordLevelSettings
			// 
			this.fraWordLevelSettings.Controls.Add(this.chkEnableActionCheckbox);
			this.fraWordLevelSettings.Controls.Add(this.chkEnableRecognizerCheckbox);
			this.fraWordLevelSettings.Controls.Add(this.chkFilterHTMLinEmail);
			this.fraWordLevelSettings.Controls.Add(this.chkEmbedSmartTagsInEmail);
			this.fraWordLevelSettings.Controls.Add(this.chkSmartTagsAsXMLProperties);
			this.fraWordLevelSettings.Controls.Add(this.chkShowActions);
			this.fraWordLevelSettings.Controls.Add(this.chkEmbedSmartTags);
			this.fraWordLevelSettings.Controls.Add(this.chkLabelSmartTags);
			this.fraWordLevelSettings.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.fraWordLevelSettings.Location = new System.Drawing.Point(8, 136);
			this.fraWordLevelSettings.Name = "fraWordLevelSettings";
			this.fraWordLevelSettings.Size = new System.Drawing.Size(440, 216);
			this.fraWordLevelSettings.TabIndex = 0;
			this.fraWordLevelSettings.TabStop = false;
			this.fraWordLevelSettings.Text = "Word Application Level Settings";
			// 
			// chkEnableActionCheckbox
			// 
			this.chkEnableActionCheckbox.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.chkEnableActionCheckbox.Location = new System.Drawing.Point(16, 96);
			this.chkEnableActionCheckbox.Name = "chkEnableActionCheckbox";
			this.chkEnableActionCheckbox.Size = new System.Drawing.Size(392, 16);
			this.chkEnableActionCheckbox.TabIndex = 8;
			this.chkEnableActionCheckbox.Text = "Disable Ability To Enable/Disable Actions in Word";
			// 
			// chkEnableRecognizerCheckbox
			// 
			this.chkEnableRecognizerCheckbox.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.chkEnableRecognizerCheckbox.Location = new System.Drawing.Point(16, 48);
			this.chkEnableRecognizerCheckbox.Name = "chkEnableRecognizerCheckbox";
			this.chkEnableRecognizerCheckbox.Size = new System.Drawing.Size(392, 16);
			this.chkEnableRecognizerCheckbox.TabIndex = 7;
			this.chkEnableRecognizerCheckbox.Text = "Disable Ability To Enable/Disable Recognizers in Word";
			// 
			// chkFilterHTMLinEmail
			// 
			this.chkFilterHTMLinEmail.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.chkFilterHTMLinEmail.Location = new System.Drawing.Point(16, 168);
			this.chkFilterHTMLinEmail.Name = "chkFilterHTMLinEmail";
			this.chkFilterHTMLinEmail.Size = new System.Drawing.Size(416, 16);
			this.chkFilterHTMLinEmail.TabIndex = 6;
			this.chkFilterHTMLinEmail.Text = "&Filter HTML in Email (when using Word Mail, Warning: strips out XML properties)";
			// 
			// chkEmbedSmartTagsInEmail
			// 
			this.chkEmbedSmartTagsInEmail.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.chkEmbedSmartTagsInEmail.Location = new System.Drawing.Point(16, 144);
			this.chkEmbedSmartTagsInEmail.Name = "chkEmbedSmartTagsInEmail";
			this.chkEmbedSmartTagsInEmail.Size = new System.Drawing.Size(392, 16);
			this.chkEmbedSmartTagsInEmail.TabIndex = 5;
			this.chkEmbedSmartTagsInEmail.Text = "Embed Smart Tags in E&mail (when using Word Mail)";
			// 
			// chkSmartTagsAsXMLProperties
			// 
			this.chkSmartTagsAsXMLProperties.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.chkSmartTagsAsXMLProperties.Location = new System.Drawing.Point(16, 120);
			this.chkSmartTagsAsXMLProperties.Name = "chkSmartTagsAsXMLProperties";
			this.chkSmartTagsAsXMLProperties.Size = new System.Drawing.Size(392, 16);
			this.chkSmartTagsAsXMLProperties.TabIndex = 4;
			this.chkSmartTagsAsXMLProperties.Text = "Smart Tags as &XML Properties (saved in HTML documents)";
			// 
			// chkShowActions
			// 
			this.chkShowActions.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.chkShowActions.Location = new System.Drawing.Point(16, 72);
			this.chkShowActions.Name = "chkShowActions";
			this.chkShowActions.Size = new System.Drawing.Size(392, 16);
			this.chkShowActions.TabIndex = 3;
			this.chkShowActions.Text = "Actions Enabled in Word";
			// 
			// chkEmbedSmartTags
			// 
			this.chkEmbedSmartTags.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.chkEmbedSmartTags.Location = new System.Drawing.Point(16, 192);
			this.chkEmbedSmartTags.Name = "chkEmbedSmartTags";
			this.chkEmbedSmartTags.Size = new System.Drawing.Size(392, 16);
			this.chkEmbedSmartTags.TabIndex = 2;
			this.chkEmbedSmartTags.Text = "&Embed Smart Tags (save with document)";
			// 
			// chkLabelSmartTags
			// 
			this.chkLabelSmartTags.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.chkLabelSmartTags.Location = new System.Drawing.Point(16, 24);
			this.chkLabelSmartTags.Name = "chkLabelSmartTags";
			this.chkLabelSmartTags.Size = new System.Drawing.Size(392, 16);
			this.chkLabelSmartTags.TabIndex = 1;
			this.chkLabelSmartTags.Text = "Recognizers Enabled in Word";
			// 
			// cmdOK
			// 
			this.cmdOK.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.cmdOK.Location = new System.Drawing.Point(472, 360);
			this.cmdOK.Name = "cmdOK";
			this.cmdOK.Size = new System.Drawing.Size(96, 40);
			this.cmdOK.TabIndex = 2;
			this.cmdOK.Text = "OK";
			this.cmdOK.Click += new System.EventHandler(this.cmdOK_Click);
			// 
			// fraExcelSettings
			// 
			this.fraExcelSettings.Controls.Add(this.chkExcelLabelData);
			this.fraExcelSettings.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.fraExcelSettings.Location = new System.Drawing.Point(456, 136);
			this.fraExcelSettings.Name = "fraExcelSettings";
			this.fraExcelSettings.Size = new System.Drawing.Size(216, 216);
			this.fraExcelSettings.TabIndex = 3;
			this.fraExcelSettings.TabStop = false;
			this.fraExcelSettings.Text = "Excel Application Level Settings";
			// 
			// chkExcelLabelData
			// 
			this.chkExcelLabelData.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.chkExcelLabelData.Location = new System.Drawing.Point(8, 20);
			this.chkExcelLabelData.Name = "chkExcelLabelData";
			this.chkExcelLabelData.Size = new System.Drawing.Size(192, 24);
			this.chkExcelLabelData.TabIndex = 1;
			this.chkExcelLabelData.Text = "Label &Data (enable recognizers)";
			// 
			// fraGlobalApplicationSettings
			// 
			this.fraGlobalApplicationSettings.Controls.Add(this.cmdSelectColor);
			this.fraGlobalApplicationSettings.Controls.Add(this.lblSmartTagUnderlineColor);
			this.fraGlobalApplicationSettings.Controls.Add(this.txtSmartTagColor);
			this.fraGlobalApplicationSettings.Controls.Add(this.lblSmartTagOptions);
			this.fraGlobalApplicationSettings.Controls.Add(this.txtCheckForSmartTagActions);
			this.fraGlobalApplicationSettings.Controls.Add(this.lblCheckForSmartTagsAt);
			this.fraGlobalApplicationSettings.Controls.Add(this.txtCheckForSmartTagsAt);
			this.fraGlobalApplicationSettings.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.fraGlobalApplicationSettings.Location = new System.Drawing.Point(8, 8);
			this.fraGlobalApplicationSettings.Name = "fraGlobalApplicationSettings";
			this.fraGlobalApplicationSettings.Size = new System.Drawing.Size(664, 120);
			this.fraGlobalApplicationSettings.TabIndex = 4;
			this.fraGlobalApplicationSettings.TabStop = false;
			this.fraGlobalApplicationSettings.Text = "Global Settings";
			// 
			// cmdSelectColor
			// 
			this.cmdSelectColor.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.cmdSelectColor.Location = new System.Drawing.Point(368, 86);
			this.cmdSelectColor.Name = "cmdSelectColor";
			this.cmdSelectColor.Size = new System.Drawing.Size(40, 24);
			this.cmdSelectColor.TabIndex = 6;
			this.cmdSelectColor.Text = "...";
			this.cmdSelectColor.Click += new System.EventHandler(this.cmdSelectColor_Click);
			// 
			// lblSmartTagUnderlineColor
			// 
			this.lblSmartTagUnderlineColor.Location = new System.Drawing.Point(16, 90);
			this.lblSmartTagUnderlineColor.Name = "lblSmartTagUnderlineColor";
			this.lblSmartTagUnderlineColor.Size = new System.Drawing.Size(184, 16);
			this.lblSmartTagUnderlineColor.TabIndex = 5;
			this.lblSmartTagUnderlineColor.Text = "Smart tag underline color:";
			this.lblSmartTagUnderlineColor.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// txtSmartTagColor
			// 
			this.txtSmartTagColor.Location = new System.Drawing.Point(208, 88);
			this.txtSmartTagColor.Name = "txtSmartTagColor";
			this.txtSmartTagColor.ReadOnly = true;
			this.txtSmartTagColor.Size = new System.Drawing.Size(152, 20);
			this.txtSmartTagColor.TabIndex = 4;
			this.txtSmartTagColor.Text = "";
			// 
			// lblSmartTagOptions
			// 
			this.lblSmartTagOptions.Location = new System.Drawing.Point(16, 56);
			this.lblSmartTagOptions.Name = "lblSmartTagOptions";
			this.lblSmartTagOptions.Size = new System.Drawing.Size(184, 16);
			this.lblSmartTagOptions.TabIndex = 3;
			this.lblSmartTagOptions.Text = "Check for new smart tag actions at:";
			this.lblSmartTagOptions.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// txtCheckForSmartTagActions
			// 
			this.txtCheckForSmartTagActions.Location = new System.Drawing.Point(208, 54);
			this.txtCheckForSmartTagActions.Name = "txtCheckForSmartTagActions";
			this.txtCheckForSmartTagActions.Size = new System.Drawing.Size(416, 20);
			this.txtCheckForSmartTagActions.TabIndex = 2;
			this.txtCheckForSmartTagActions.Text = "";
			// 
			// lblCheckForSmartTagsAt
			// 
			this.lblCheckForSmartTagsAt.Location = new System.Drawing.Point(24, 24);
			this.lblCheckForSmartTagsAt.Name = "lblCheckForSmartTagsAt";
			this.lblCheckForSmartTagsAt.Size = new System.Drawing.Size(176, 16);
			this.lblCheckForSmartTagsAt.TabIndex = 1;
			this.lblCheckForSmartTagsAt.Text = "Check for smart tags at:";
			this.lblCheckForSmartTagsAt.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// txtCheckForSmartTagsAt
			// 
			this.txtCheckForSmartTagsAt.Location = new System.Drawing.Point(208, 22);
			this.txtCheckForSmartTagsAt.Name = "txtCheckForSmartTagsAt";
			this.txtCheckForSmartTagsAt.Size = new System.Drawing.Size(416, 20);
			this.txtCheckForSmartTagsAt.TabIndex = 0;
			this.txtCheckForSmartTagsAt.Text = "";
			// 
			// cmdCancel
			// 
			this.cmdCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.cmdCancel.Location = new System.Drawing.Point(576, 360);
			this.cmdCancel.Name = "cmdCancel";
			this.cmdCancel.Size = new System.Drawing.Size(96, 40);
			this.cmdCancel.TabIndex = 5;
			this.cmdCancel.Text = "Cancel";
			this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
			// 
			// invalidUrlErrorProvider
			// 
			this.invalidUrlErrorProvider.ContainerControl = this;
			// 
			// SystemSettingsForm
			// 
			this.AcceptButton = this.cmdOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(730, 408);
			this.ControlBox = false;
			this.Controls.Add(this.cmdCancel);
			this.Controls.Add(this.fraGlobalApplicationSettings);
			this.Controls.Add(this.fraExcelSettings);
			this.Controls.Add(this.cmdOK);
			this.Controls.Add(this.fraWordLevelSettings);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SystemSettingsForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Global Smart Tag settings";
			this.Load += new System.EventHandler(this.SystemSettingsForm_Load);
			this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.SystemSettingsForm_KeyUp);
			this.fraWordLevelSettings.ResumeLayout(false);
			this.fraExcelSettings.ResumeLayout(false);
			this.fraGlobalApplicationSettings.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		private void cmdCancel_Click(object sender, System.EventArgs e)
		{
			// The checks are joined with ||, so they stop at the first group that reports a
			// change; with no changes the form closes without asking.
			if (WordSettingsChanged() || ExcelSettingsChanged() || SystemSettingsChanged())
			{
				if (DialogResult.No == MessageBox.Show(this, "There are unsaved items on this page.  Would you like to abandon these changes?", "Abandon changes" , MessageBoxButtons.YesNo, MessageBoxIcon.Question))
				{
					// Answering No keeps the form open with the edits untouched.
					return;
				}
			}
			this.DialogResult = DialogResult.Cancel;
			this.Hide();
		}

		/// <summary>
		/// Runs once when the form loads: first the domain, then the three groups, each loaded on
		/// its own.
		/// </summary>
		private void SystemSettingsForm_Load(object sender, System.EventArgs e)
		{
			try
			{
				AppDomainSetup domainSetup = new AppDomainSetup();
				// Sharing the current ApplicationBase lets the new domain resolve the "mstdsl"
				// assembly from the application's own folder.
				domainSetup.ApplicationBase = AppDomain.CurrentDomain.BaseDirectory;
				domainSetup.ApplicationName = "TempSettingsDomain";
				_loadingDomain = AppDomain.CreateDomain("TempSettingsDomain", null, domainSetup);
			}
			catch (Exception )
			{
				// A failed domain is left null; CreateSettingsObject then fails for every group,
				// so each group shows its warning and stays disabled.
				_loadingDomain = null;
			}
			// Each load disables its group before trying and re-enables it only on success, so a
			// failure in one group does not affect the other two.
			LoadWordSettings();
			LoadExcelSettings();
			LoadSystemSettings();
		}

		/// <summary>
		/// Creates the named type from the "mstdsl" assembly inside _loadingDomain and unwraps the
		/// handle for use here.
		/// </summary>
		private object CreateSettingsObject(string objectName)
		{
			try
			{
				ObjectHandle o = _loadingDomain.CreateInstance("mstdsl", objectName);
				return o.Unwrap();
			}
			catch (Exception e)
			{
				// Every failure, including the NullReferenceException from a null domain, is
				// wrapped in ObjectCreationException. The callers build their messages from its
				// InnerException.
				throw new ObjectCreationException("Error creating object", e );
			}
		}

		private void LoadSystemSettings()
		{
			// Disabled first, so a failed load leaves the group disabled and SystemSettingsChanged
			// ignores it.
			this.fraGlobalApplicationSettings.Enabled = false;

			try
			{
				DORTATOR.Settings.SystemSettings systemSettings = (DORTATOR.Settings.SystemSettings)CreateSettingsObject("Microsoft.Samples.Office.DORTATOR.Settings.SystemSettings");
				// The underline color is kept as its decimal string; the Save path and the color
				// button both parse it back with int.Parse.
				this.txtSmartTagColor.Tag = this.txtSmartTagColor.Text = systemSettings.SmartTagUnderlineColor.ToString();
				this.txtCheckForSmartTagActions.Tag = this.txtCheckForSmartTagActions.Text = systemSettings.CheckForNewActionsAt;
				this.txtCheckForSmartTagsAt.Tag = this.txtCheckForSmartTagsAt.Text = systemSettings.CheckForNewSmartTagsAt;
				// Reached only after all three Tags are set, so the string casts in
				// SystemSettingsChanged are never applied to a missing Tag.
				this.fraGlobalApplicationSettings.Enabled = true;
			}
			catch (ObjectCreationException objectCreateException)
			{
				string errorMessage = string.Format("While attempting to get the Settings object, and exception occured that will prevent retrieving some system settings\n{0}\n\n{1}", objectCreateException.InnerException.Message, objectCreateException.InnerException.StackTrace);
				MessageBox.Show(this, errorMessage, "System Settings", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			catch(SecurityException securityException)
			{
				MessageBox.Show(this, "The following error occured attempting to get the requested registry information.  This is most likely because the user running this application does not have the necessary access to the required registry key: " + securityException.Message, "Registry exception", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			catch(Exception generalException)
			{
				MessageBox.Show(this, "The following error occured attempting to get the requested registry information.  This could be because the requested key does not exist, or other system problems.the required registry key: " + generalException.Message, "Registry exception", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		private void LoadExcelSettings()
		{
			// Declared outside try so that finally can release the object whether or not reading
			// it failed.
			ExcelSettings excelSettings = null;
			this.fraExcelSettings.Enabled = false; 

			try
			{
				excelSettings = (DORTATOR.Settings.ExcelSettings)CreateSettingsObject("Microsoft.Samples.Office.DORTATOR.Settings.ExcelSettings");
				// The bool goes into Tag as well as Checked, giving CheckBoxChanged the original
				// value to compare against.
				this.chkExcelLabelData.Tag = this.chkExcelLabelData.Checked = excelSettings.LabelDataWithSmartTags;
				this.fraExcelSettings.Enabled = true;
			}
			catch ( ObjectCreationException objectCreateException )
			{
				string errorMessage = string.Format("While attempting to get the ExcelSettings object, and exception occured that will prevent access any Excel settings\n{0}\n\n{1}", objectCreateException.InnerException.Message, objectCreateException.InnerException.StackTrace);
				MessageBox.Show(this, errorMessage, "Excel Settings", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			catch ( Exception excelApplicationException )
			{
				MessageBox.Show(this, "The following problem occured attempting to access your Excel settings, please close this form and attempt to re-open: \n" + excelApplicationException.Message, "Excel Settings", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			finally
			{
				if (excelSettings != null)
				{
					// Runs on success and on a failure after creation; when creation itself failed
					// the variable is still null and nothing is released.
					excelSettings.Release();
					excelSettings = null;
				}
			}
		}

		/// <summary>
		/// Same pattern as the Excel load, with eight checkboxes each taking its value and its Tag
		/// from one WordSettings property.
		/// </summary>
		private void LoadWordSettings()
		{
			WordSettings wordSettings = null;
			this.fraWordLevelSettings.Enabled = false;

			try
			{
				wordSettings = (DORTATOR.Settings.WordSettings)CreateSettingsObject("Microsoft.Samples.Office.DORTATOR.Settings.WordSettings");
				this.chkEnableActionCheckbox.Tag = this.chkEnableActionCheckbox.Checked = wordSettings.ActionCheckboxEnabled;
				this.chkEnableRecognizerCheckbox.Tag = this.chkEnableRecognizerCheckbox.Checked = wordSettings.RecognizerCheckboxEnabled;
				this.chkEmbedSmartTags.Tag = this.chkEmbedSmartTags.Checked = wordSettings.EmbedSmartTags ;
				this.chkEmbedSmartTagsInEmail.Tag = this.chkEmbedSmartTagsInEmail.Checked = wordSettings.EmailOptionsEmbedSmartTags ;
				this.chkLabelSmartTags.Tag = this.chkLabelSmartTags.Checked = wordSettings.LabelTextWithSmartTags;
				this.chkFilterHTMLinEmail.Tag = this.chkFilterHTMLinEmail.Checked = wordSettings.EmailOptionsFilterHTMLBeforeSending;
				this.chkShowActions.Tag = this.chkShowActions.Checked = wordSettings.ShowSmartTagActionButtons;
				this.chkSmartTagsAsXMLProperties.Tag = this.chkSmartTagsAsXMLProperties.Checked = wordSettings.SmartTagsAsXMLProperties;
				this.fraWordLevelSettings.Enabled = true;
			}
			catch ( ObjectCreationException objectCreateException )
			{
				string errorMessage = string.Format("While attempting to get the WordSettings object, and exception occured that will prevent any Word settings\n{0}\n\n{1}", objectCreateException.InnerException.Message, objectCreateException.InnerException.StackTrace);
				MessageBox.Show(this, errorMessage, "Word Settings", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			catch ( Exception wordApplicationException )
			{
				MessageBox.Show(this, "The following problem occured attempting to access your Word settings, please close this form and attempt to re-open: \n" + wordApplicationException.Message, "Word Settings", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			finally
			{
				if (wordSettings != null)
				{
					// Word objects are released with Release(false), unlike the Excel ones.
					wordSettings.Release(false);
					wordSettings = null;
				}
			}
		}

		/// <summary>
		/// Unboxes the Tag set at load time and reports whether the box now differs from it. It
		/// must only be called for a group that loaded successfully, or the unbox of a null Tag
		/// throws.
		/// </summary>
		private bool CheckBoxChanged(CheckBox cb)
		{
			if ((bool)cb.Tag == cb.Checked)
				return false;
			else
				return true;
		}

		private bool SystemSettingsChanged()
		{
			// A disabled group never loaded, so its Tags are empty and it counts as unchanged.
			if (this.fraGlobalApplicationSettings.Enabled)
			{
				// Each field is compared as a string with its loaded text; the first mismatch
				// returns true.
				if (this.txtSmartTagColor.Text.CompareTo((string)this.txtSmartTagColor.Tag) != 0)
					return true;

				if (this.txtCheckForSmartTagActions.Text.CompareTo((string)this.txtCheckForSmartTagActions.Tag) != 0)
					return true;

				if (this.txtCheckForSmartTagsAt.Text.CompareTo((string)this.txtCheckForSmartTagsAt.Tag) != 0)
					return true;
			}
			return false;
		}

		private bool ExcelSettingsChanged()
		{
			// Skipped while the group is disabled, for the same reason as in
			// SystemSettingsChanged.
			if ( this.fraExcelSettings.Enabled )
			{
				if ( CheckBoxChanged(this.chkExcelLabelData) )
					return true;
			}

			return false;
		}

		private bool WordSettingsChanged()
		{
			// Any one of the eight boxes differing from its Tag marks the whole Word group as
			// changed.
			if (this.fraWordLevelSettings.Enabled)
			{
				if (CheckBoxChanged(this.chkEnableActionCheckbox))
					return true;
				if (CheckBoxChanged(this.chkEnableRecognizerCheckbox))
					return true;
				if (CheckBoxChanged(this.chkEmbedSmartTags))
					return true;
				if (CheckBoxChanged(this.chkEmbedSmartTagsInEmail))
					return true;
				if (CheckBoxChanged(this.chkLabelSmartTags))
					return true;
				if (CheckBoxChanged(this.chkFilterHTMLinEmail))
					return true;
				if (CheckBoxChanged(this.chkShowActions))
					return true;
				if (CheckBoxChanged(this.chkSmartTagsAsXMLProperties))
					return true;
			}
			return false;
		}

		private void SaveSystemSettings()
		{
			SystemSettings systemSettings = null;
			//only save the related system settings
			if (SystemSettingsChanged())
			{

				try
				{
					// A new object is created for saving rather than keeping the one used at load
					// time.
					systemSettings = (SystemSettings)CreateSettingsObject("Microsoft.Samples.Office.DORTATOR.Settings.SystemSettings");
					// Both address fields are assigned before the color is parsed, so a bad color
					// does not stop them being written.
					systemSettings.CheckForNewActionsAt = this.txtCheckForSmartTagActions.Text;
					systemSettings.CheckForNewSmartTagsAt = this.txtCheckForSmartTagsAt.Text;
					try
					{
						// An empty color field is skipped, leaving the stored color as it was.
						if (this.txtSmartTagColor.Text.Length > 0)
						{
							// For example, text "255" is written as 255, while text "abc" raises
							// FormatException and only the warning below is shown.
							int color = int.Parse(this.txtSmartTagColor.Text);
							systemSettings.SmartTagUnderlineColor = color;
						}
					}
					catch(System.FormatException)
					{
						MessageBox.Show(this, "An attempt to set the color value for the underline color failed because the data is not in the correct format.", "Format exception", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					}
				}
				catch ( ObjectCreationException objectCreateException )
				{
					string errorMessage = string.Format("While attempting to get the SystemSettings object, and exception occured that will prevent saving system settings\n{0}\n\n{1}", objectCreateException.InnerException.Message, objectCreateException.InnerException.StackTrace);
					MessageBox.Show(this, errorMessage, "System Settings", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
				catch ( Exception generalException )
				{
					MessageBox.Show(this, "An attempt to set the value for one of the system settings values failed with the following message: " + generalException.Message, "System settings", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
			}
		}

		private void SaveExcelSettings()
		{
			ExcelSettings excelSettings = null;
			// Nothing is created or written unless the Excel checkbox differs from its loaded
			// value.
			if ( this.ExcelSettingsChanged() )
			{
				try
				{
					excelSettings = (DORTATOR.Settings.ExcelSettings)CreateSettingsObject("Microsoft.Samples.Office.DORTATOR.Settings.ExcelSettings");
					excelSettings.LabelDataWithSmartTags = this.chkExcelLabelData.Checked;
				}
				catch ( ObjectCreationException objectCreateException )
				{
					string errorMessage = string.Format("While attempting to get the ExcelSettings object, and exception occured that will prevent saving any Excel based settings\n{0}\n\n{1}", objectCreateException.InnerException.Message, objectCreateException.InnerException.StackTrace);
					MessageBox.Show(this, errorMessage, "Excel Settings", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
				catch ( Exception excelApplicationException )
				{
					MessageBox.Show(this, "The following problem occured attempting to save your Excel settings, you may want to attempt to re-save your changes: \n" + excelApplicationException.Message, "Excel Settings", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
				finally
				{
					if (excelSettings != null)
					{
						excelSettings.Release();
						excelSettings = null;
					}
				}
			}
		}

		/// <summary>
		/// Writes every Word option only when at least one Word checkbox changed.
		/// </summary>
		private void SaveWordSettings()
		{
			WordSettings wordSettings = null;
			//Only save the related Word settings
			if (this.WordSettingsChanged())
			{
				try
				{
					wordSettings = (DORTATOR.Settings.WordSettings) CreateSettingsObject("Microsoft.Samples.Office.DORTATOR.Settings.WordSettings");
					// These six values are written whenever the group is saved, even when a given
					// box did not change.
					wordSettings.ActionCheckboxEnabled = this.chkEnableActionCheckbox.Checked;
					wordSettings.RecognizerCheckboxEnabled = this.chkEnableRecognizerCheckbox.Checked;
					wordSettings.EmailOptionsEmbedSmartTags = this.chkEmbedSmartTagsInEmail.Checked;
					wordSettings.LabelTextWithSmartTags = this.chkLabelSmartTags.Checked;
					wordSettings.EmailOptionsFilterHTMLBeforeSending = this.chkFilterHTMLinEmail.Checked;
					wordSettings.ShowSmartTagActionButtons = this.chkShowActions.Checked;
					// These two properties are written only when their own checkbox changed.
					if (CheckBoxChanged(this.chkEmbedSmartTags))
						wordSettings.EmbedSmartTags = this.chkEmbedSmartTags.Checked;
					if (CheckBoxChanged(this.chkSmartTagsAsXMLProperties))
						wordSettings.SmartTagsAsXMLProperties = this.chkSmartTagsAsXMLProperties.Checked;
				}
				catch ( ObjectCreationException objectCreateException )
				{
					string errorMessage = string.Format("While attempting to get the WordSettings object, and exception occured that will prevent saving any Word based settings\n{0}\n\n{1}", objectCreateException.InnerException.Message, objectCreateException.InnerException.StackTrace);
					MessageBox.Show(this, errorMessage, "Word Settings", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
				catch ( Exception wordApplicationException )
				{
					MessageBox.Show(this, "The following problem occured attempting to save your Word settings, you may want to attempt to re-save your changes: \n" + wordApplicationException.Message, "Word Settings", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
				finally
				{
					if (wordSettings != null)
					{
						wordSettings.Release(false);
						wordSettings = null;
					}
				}
			}
		}

		/// <summary>
		/// Saves in the order Word, Excel, system. Each Save method handles its own errors, so one
		/// failed group does not stop the next.
		/// </summary>
		private void cmdOK_Click(object sender, System.EventArgs e)
		{
			try
			{
				// The wait cursor is set inside the CursorToggle scope, which is disposed once the
				// saves return or throw.
				using (new CursorToggle(this))
				{
					this.Cursor = Cursors.WaitCursor;
					SaveWordSettings();
					SaveExcelSettings();
					SaveSystemSettings();
				}
				// Hides rather than closes the form; reached only when nothing escaped the saves.
				// Otherwise the warning shows and the form stays open.
				this.Hide();
			}
			catch( Exception generalException )
			{
				MessageBox.Show(this, "The following error occured attempting to save your settings.  Press OK to retry saving, or cancel to quit.\n" + generalException.Message, "Error saving", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		/// <summary>
		/// Lets the user pick an underline color and writes it back as a decimal RGB string.
		/// </summary>
		private void cmdSelectColor_Click(object sender, System.EventArgs e)
		{
			try
			{
				using (System.Windows.Forms.ColorDialog colorDialog = new System.Windows.Forms.ColorDialog())
				{
					// Parses the current text; an empty or non-numeric field throws and goes to
					// the error notification below.
					int oldcolor = int.Parse(this.txtSmartTagColor.Text);
					// The stored value has no alpha byte, so FromArgb reads it as 0x00RRGGBB.
					colorDialog.Color = System.Drawing.Color.FromArgb(oldcolor);
					colorDialog.ShowDialog(this);
					// The text is rewritten whenever the dialog's ARGB value differs from the
					// parsed number.
					if (colorDialog.Color.ToArgb() != oldcolor )
					{
						// Packs the channels as 0xRRGGBB with no alpha. For example, R=255, G=128,
						// B=0 gives 16711680 + 32768 + 0 = 16744448.
						int numcolor = colorDialog.Color.R<<16 | colorDialog.Color.G<<8 | colorDialog.Color.B;
						string newcolor = numcolor.ToString();
						this.txtSmartTagColor.Text = newcolor;
					}
				}
			}
			catch(Exception err)
			{
				Utils.ShowErrorNotification(this, err, "attempting to show the requested ColorDialog" );
			}
		}

		/// <summary>
		/// KeyPreview is set on the form, so Escape pressed in any control reaches this handler.
		/// </summary>
		private void SystemSettingsForm_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Escape)
			{
				e.Handled = true;
				// Escape follows the same path as the Cancel button, including the prompt about
				// unsaved changes.
				this.cmdCancel_Click(sender, EventArgs.Empty);
			}
		}
	}
}
