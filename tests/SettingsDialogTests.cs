/*
 * Runs the global settings dialog against the current user's registry. A first form changes
 * several controls and confirms with OK, then a second form must show those changes, and Escape on
 * it cancels. SmartTagRoot is created with Registry.CurrentUser.CreateSubKey rather than
 * CreateKey, so it is not on the cleanup list. The overridden Dispose instead clears the two
 * update addresses, then runs the base cleanup.
 */
using System.Windows.Forms;
using Microsoft.Samples.Office.DORTATOR.Settings;
using Microsoft.Samples.Office.STExplorer;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The Smart Tag Explorer's global settings dialog, with the settings objects that it creates in its AppDomain.
    /// </summary>
    public class SettingsDialogTests : RegistryTest
    {
        public override void Dispose()
        {
            SystemSettings settings = new SystemSettings();
            // Assigning an empty string removes the stored value, as SettingsTests checks for
            // CheckForNewSmartTags, so the next test starts with no address stored.
            settings.CheckForNewSmartTagsAt = settings.CheckForNewActionsAt = string.Empty;
            base.Dispose();
        }

        [Fact]
        public void OkSavesWhatChangedAndTheNextStartShowsIt()
        {
            Registry.CurrentUser.CreateSubKey(SmartTagRoot).Close();
            CreateKey(Registry.CurrentUser, @"Software\Microsoft\Office\11.0").Close();
            CreateKey(Registry.CurrentUser, @"Software\Microsoft\Shared Tools\Proofing Tools").Close();
            using (SystemSettingsForm form = new SystemSettingsForm())
            {
                form.Show();
                // The default underline color shown in decimal: 12976326 equals 0xC600C6, the
                // default that SettingsTests expects from SystemSettings.
                Assert.Equal("12976326", Field<TextBox>(form, "txtSmartTagColor").Text);
                Assert.True(Field<CheckBox>(form, "chkLabelSmartTags").Checked && Field<CheckBox>(form, "chkExcelLabelData").Checked);
                Field<TextBox>(form, "txtCheckForSmartTagsAt").Text = "http://localhost/tags";
                Field<TextBox>(form, "txtSmartTagColor").Text = "255";
                Field<CheckBox>(form, "chkLabelSmartTags").Checked = false;
                Field<CheckBox>(form, "chkEnableActionCheckbox").Checked = true;
                Field<CheckBox>(form, "chkEmbedSmartTags").Checked = false;
                Field<CheckBox>(form, "chkExcelLabelData").Checked = false;

                Raise(form, "cmdOK_Click", System.EventArgs.Empty);
                Assert.False(form.Visible);
            }

            using (SystemSettingsForm form = new SystemSettingsForm())
            {
                form.Show();
                Assert.Equal("http://localhost/tags", Field<TextBox>(form, "txtCheckForSmartTagsAt").Text);
                Assert.Equal("255", Field<TextBox>(form, "txtSmartTagColor").Text);
                Assert.False(Field<CheckBox>(form, "chkLabelSmartTags").Checked || Field<CheckBox>(form, "chkEmbedSmartTags").Checked || Field<CheckBox>(form, "chkExcelLabelData").Checked);
                Assert.True(Field<CheckBox>(form, "chkEnableActionCheckbox").Checked && Field<CheckBox>(form, "chkShowActions").Checked);

                // The handler is called directly with a KeyEventArgs for Escape, and the form is
                // expected to set DialogResult.Cancel and hide.
                Raise(form, "SystemSettingsForm_KeyUp", new KeyEventArgs(Keys.Escape));
                Assert.Equal(DialogResult.Cancel, form.DialogResult);
                Assert.False(form.Visible);
            }
        }
    }
}
