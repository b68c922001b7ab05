/*
 * Saves the tester form's text, pass-type index, checked recognizer names and panel sizes to one
 * per-user registry key, and reads them back into the form. The key is created or opened when the
 * object is constructed and closed by Dispose, so SaveSettings and RestoreSettings must both come
 * before Dispose. Every read falls back to the form's current value, so a first run with no saved
 * values leaves the form as it is.
 */
using System;
using System.Collections.Specialized;
using Microsoft.Win32;

namespace Microsoft.Samples.Office.RecognizeTester.AppSettings
{
    /// <summary>
    /// Keeps the tester's text, pass type, checked recognizers and panel sizes
    /// between runs, in the current user's registry.
    /// </summary>
    public class RecognizerTesterSettings : IDisposable
    {
        private const string SettingsKeyName = @"Software\Microsoft\Samples\Office\RecognizeTester";
        private RegistryKey _settingsKey = Registry.CurrentUser.CreateSubKey(SettingsKeyName);

        public void SaveSettings(RecognizeTester form)
        {
            // CopyTo into a string array needs every checked item to be a string; the array is
            // stored as a multi-string value that RestoreSettings reads back as string[].
            string[] recognizers = new string[form.lstRecognizers.CheckedItems.Count];
            form.lstRecognizers.CheckedItems.CopyTo(recognizers, 0);

            _settingsKey.SetValue("Text", form.txtTextToRecognize.Text);
            // SelectedIndex is stored as a DWORD and is -1 when nothing was selected.
            _settingsKey.SetValue("PassType", form.cmbTextPassedType.SelectedIndex);
            _settingsKey.SetValue("Recognizers", recognizers);
            _settingsKey.SetValue("RecognizersWidth", form.panelRecognizers.Width);
            _settingsKey.SetValue("ResultsHeight", form.panelResults.Height);
        }

        /// <summary>
        /// Restores what was saved; what was not keeps the form's own value.
        /// </summary>
        public void RestoreSettings(RecognizeTester form)
        {
            form.txtTextToRecognize.Text = (string)_settingsKey.GetValue("Text", form.txtTextToRecognize.Text);

            // The casts assume the values were written by SaveSettings as the types it uses
            // (DWORD, multi-string).
            int passType = (int)_settingsKey.GetValue("PassType", form.cmbTextPassedType.SelectedIndex);
            // An index saved when the combo held more items is skipped, which keeps the current
            // selection; for example, a saved 3 with only 2 items is ignored.
            if (passType < form.cmbTextPassedType.Items.Count)
            {
                form.cmbTextPassedType.SelectedIndex = passType;
            }

            StringCollection recognizers = new StringCollection();
            recognizers.AddRange((string[])_settingsKey.GetValue("Recognizers", new string[0]));
            form.selectRecognizersByString(recognizers);

            form.panelRecognizers.Width = (int)_settingsKey.GetValue("RecognizersWidth", form.panelRecognizers.Width);
            form.panelResults.Height = (int)_settingsKey.GetValue("ResultsHeight", form.panelResults.Height);
        }

        public void Dispose()
        {
            _settingsKey.Close();
        }
    }
}
