/*
 * Drives the recognize tester form without user input. Each test builds the form and shows it,
 * then sets its private controls by field name with Field and calls its private handlers with
 * Raise. The constructor registers CompanyRecognizer as a managed recognizer before every test. It
 * also creates the settings key through CreateKey, so RegistryTest.Dispose removes both
 * afterwards. The expected rows come from the recognizers in SmartTags.cs, so changing what those
 * commit changes these strings.
 */
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Samples.Office.RecognizeTester;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The Recognize Tester's window, as its Main starts it.
    /// </summary>
    public class RecognizeTesterTests : RegistryTest
    {
        private const string SettingsKey = @"Software\Microsoft\Samples\Office\RecognizeTester";

        public RecognizeTesterTests()
        {
            // Made through CreateKey only so the key is on the cleanup list; the handle is closed
            // at once because nothing is written to it here.
            CreateKey(Registry.CurrentUser, SettingsKey).Close();
            RegisterManaged(Registry.CurrentUser, "Recognizers", typeof(CompanyRecognizer));
        }

        [Fact]
        public void CheckedRecognizersRunByRecognizeAndRecognize2()
        {
            // A second recognizer that lacks ISmartTagRecognizer2, so only the Recognize pass can
            // report it.
            RegisterManaged(Registry.CurrentUser, "Recognizers", typeof(PlainRecognizer));
            using (RecognizeTester form = new RecognizeTester())
            {
                form.Show();
                CheckedListBox recognizers = Field<CheckedListBox>(form, "lstRecognizers");
                Field<TextBox>(form, "txtTextToRecognize").Text = "Contoso buys Contoso";
                // Items are found by display name, so these strings must match what get_Name
                // returns in SmartTags.cs.
                recognizers.SetItemChecked(recognizers.Items.IndexOf("Company recognizer"), true);
                recognizers.SetItemChecked(recognizers.Items.IndexOf("Plain recognizer"), true);

                Raise(form, "DoRecognize_Click", System.EventArgs.Empty);

                DataTable results = (DataTable)Field<DataGrid>(form, "gridResponses").DataSource;
                // Each row is joined as recognizer, tag type, text, start, length, property key
                // and property value. Starts are 1-based: in the test text the matches sit at
                // indexes 0 and 13 and are committed as 1 and 14, each with length 7. The company
                // recognizer shows under both passes because it inherits Recognize and adds
                // Recognize2, and its inherited Recognize commits the company tag type.
                Assert.Equal(new[]
                {
                    "Company recognizer|urn:tests#company|Contoso|1|7|found by|Recognize",
                    "Company recognizer|urn:tests#company|Contoso|14|7|found by|Recognize",
                    "Company recognizer|urn:tests#company|Contoso|1|7|found by|Recognize2",
                    "Company recognizer|urn:tests#company|Contoso|14|7|found by|Recognize2",
                    "Plain recognizer|urn:tests#plain|Contoso|1|7|found by|Recognize",
                    "Plain recognizer|urn:tests#plain|Contoso|14|7|found by|Recognize",
                }, results.Rows.Cast<DataRow>().Select(row => string.Join("|", row.ItemArray)));
                form.Close();
            }
        }

        [Fact]
        public void SelectAllAndDeSelectAllCheckEveryRecognizer()
        {
            RegisterManaged(Registry.CurrentUser, "Recognizers", typeof(PlainRecognizer));
            using (RecognizeTester form = new RecognizeTester())
            {
                form.Show();
                CheckedListBox recognizers = Field<CheckedListBox>(form, "lstRecognizers");

                Raise(form, "lstRecognizers_SelectAll", System.EventArgs.Empty);
                // Sorted before comparing so the assertion does not depend on the order in which
                // the list holds its items.
                Assert.Equal(new object[] { "Company recognizer", "Plain recognizer" }, recognizers.CheckedItems.Cast<object>().OrderBy(item => item.ToString()));

                Raise(form, "lstRecognizers_DeSelectAll", System.EventArgs.Empty);
                Assert.Empty(recognizers.CheckedItems);
                form.Close();
            }
        }

        [Fact]
        public void NextStartRestoresTheSettings()
        {
            using (RecognizeTester form = new RecognizeTester())
            {
                form.Show();
                Field<TextBox>(form, "txtTextToRecognize").Text = "kept text";
                Field<ComboBox>(form, "cmbTextPassedType").SelectedIndex = 1;
                CheckedListBox recognizers = Field<CheckedListBox>(form, "lstRecognizers");
                recognizers.SetItemChecked(recognizers.Items.IndexOf("Company recognizer"), true);
                Field<Panel>(form, "panelRecognizers").Width = 300;
                Field<Panel>(form, "panelResults").Height = 150;
                form.Close();
            }

            // The second form is a new instance, so every value asserted below reaches it only
            // through state the first form left behind at Close.
            using (RecognizeTester form = new RecognizeTester())
            {
                form.Show();
                Assert.Equal("kept text", Field<TextBox>(form, "txtTextToRecognize").Text);
                Assert.Equal(1, Field<ComboBox>(form, "cmbTextPassedType").SelectedIndex);
                Assert.Equal(new object[] { "Company recognizer" }, Field<CheckedListBox>(form, "lstRecognizers").CheckedItems.Cast<object>());
                Assert.Equal(300, Field<Panel>(form, "panelRecognizers").Width);
                Assert.Equal(150, Field<Panel>(form, "panelResults").Height);
                form.Close();
            }
        }
    }
}
