/*
 * Exercises the settings, status and entry point classes directly against the registry and an
 * in-memory XML configuration, with no forms. Most tests write through one instance, then build a
 * fresh instance to show the values were stored and not just held in memory. Keys made with
 * CreateKey or RegisterManaged are removed by RegistryTest.Dispose; SmartTagRoot itself is only
 * deleted or opened here, never recorded.
 */
using System;
using System.Data;
using System.Xml;
using Microsoft.Samples.Office.DORTATOR;
using Microsoft.Samples.Office.DORTATOR.IBF;
using Microsoft.Samples.Office.DORTATOR.Recognizers;
using Microsoft.Samples.Office.DORTATOR.Settings;
using Microsoft.Samples.Office.RecognizeTester;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
    /// <summary>
    /// mstdsl: the settings, the application status, the smart document solutions and the IBF entry points.
    /// </summary>
    public class SettingsTests : RegistryTest
    {
        [Fact]
        public void SystemSettingsKeepUpdateAddressesAndUnderlineColor()
        {
            // Deleting the whole tree first makes the defaults below come from an absent key;
            // false keeps the call from throwing when it is already gone.
            Registry.CurrentUser.DeleteSubKeyTree(SmartTagRoot, false);
            CreateKey(Registry.CurrentUser, @"Software\Microsoft\Shared Tools\Proofing Tools").Close();
            SystemSettings settings = new SystemSettings();
            Assert.Equal(0xC600C6, settings.SmartTagUnderlineColor);
            Assert.Equal(string.Empty, settings.CheckForNewSmartTagsAt);

            settings.CheckForNewSmartTagsAt = "http://localhost/tags";
            settings.CheckForNewActionsAt = "http://localhost/actions";
            settings.SmartTagUnderlineColor = 0x00FF00;
            // A new instance, so these reads show the setters on the first one wrote the values
            // out.
            SystemSettings next = new SystemSettings();
            Assert.Equal("http://localhost/tags", next.CheckForNewSmartTagsAt);
            Assert.Equal("http://localhost/actions", next.CheckForNewActionsAt);
            Assert.Equal(0x00FF00, next.SmartTagUnderlineColor);

            // Empty addresses are expected to remove the stored value rather than keep an empty
            // string, which the null read below confirms.
            next.CheckForNewSmartTagsAt = next.CheckForNewActionsAt = string.Empty;
            Assert.Null(Registry.CurrentUser.OpenSubKey(SmartTagRoot).GetValue("CheckForNewSmartTags"));
            Assert.Equal(string.Empty, new SystemSettings().CheckForNewActionsAt);
        }

        [Fact]
        public void WordAndExcelKeepTheirSettings()
        {
            CreateKey(Registry.CurrentUser, @"Software\Microsoft\Office\11.0").Close();
            WordSettings word = new WordSettings();
            ExcelSettings excel = new ExcelSettings();
            Assert.True(word.IsLoaded && !word.ExistingLoaded);
            Assert.True(word.LabelTextWithSmartTags && word.EmbedSmartTags && !word.SmartTagsAsXMLProperties && !word.EmailOptionsFilterHTMLBeforeSending);
            Assert.True(excel.LabelDataWithSmartTags);

            word.ActionCheckboxEnabled = word.RecognizerCheckboxEnabled = true;
            word.LabelTextWithSmartTags = word.ShowSmartTagActionButtons = word.EmailOptionsEmbedSmartTags = false;
            word.EmailOptionsFilterHTMLBeforeSending = true;
            word.EmbedSmartTags = false;
            word.SmartTagsAsXMLProperties = true;
            excel.LabelDataWithSmartTags = false;
            // Both instances are released before new ones are built, and the reads below check
            // that their changes were kept.
            word.Release(false);
            excel.Release(false);

            word = new WordSettings();
            Assert.True(word.ActionCheckboxEnabled && word.RecognizerCheckboxEnabled && word.EmailOptionsFilterHTMLBeforeSending && word.SmartTagsAsXMLProperties);
            Assert.False(word.LabelTextWithSmartTags || word.ShowSmartTagActionButtons || word.EmailOptionsEmbedSmartTags || word.EmbedSmartTags);
            Assert.False(new ExcelSettings().LabelDataWithSmartTags);
            word.Release(false);
        }

        [Fact]
        public void AppStatusSavesOnlyWhatChanged()
        {
            const string path = @"Software\Tests\AppStatus";
            using (RegistryKey key = CreateKey(Registry.CurrentUser, path))
            {
                key.SetValue("XLMAIN", (int)ApplicationStatus.Disabled);
                key.SetValue("OpusApp", (int)ApplicationStatus.Crashed);
            }
            AppStatusCollection status = new AppStatusCollection(@"HKEY_CURRENT_USER\" + path);
            Assert.Equal(ApplicationStatus.Disabled, status[1].AppStatus);
            Assert.Equal("Access, PowerPoint, Internet Explorer", status.GetEnabledApplicationNames());

            // Index 0 becomes dirty. Index 4 is changed and then Reset, which clears its dirty
            // flag, so SaveStatus writes only index 0. The key ends with the two seeded values
            // plus OMain, three in all, and index 0's name drops out of the enabled list.
            status[0].AppStatus = ApplicationStatus.Disabled;
            status[4].AppStatus = ApplicationStatus.Enabled;
            status[4].Reset();
            Assert.True(status[0].IsDirty);
            Assert.False(status[4].IsDirty);
            status.SaveStatus();

            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(path))
            {
                Assert.Equal(3, key.ValueCount);
                Assert.Equal((int)ApplicationStatus.Disabled, key.GetValue("OMain"));
            }
            // Reloaded through the RegistryKey constructor rather than the path string, so both
            // ways of opening are covered.
            Assert.Equal("PowerPoint, Internet Explorer", new AppStatusCollection(Registry.CurrentUser.OpenSubKey(path)).GetEnabledApplicationNames());
        }

        [Fact]
        public void AppStatusRules()
        {
            AppStatusCollection status = new AppStatusCollection(@"HKEY_CURRENT_USER\Software\Tests\NoSuchKey");
            for (int i = 0; i < status.Count; i++)
                status[i].AppStatus = ApplicationStatus.Disabled;

            Assert.Equal("All Applications Disabled", status.GetEnabledApplicationNames());
            status.SaveStatus();
            // Opened through CreateKey so the key SaveStatus created goes on the cleanup list; one
            // value is expected per entry because every entry was changed.
            using (RegistryKey key = CreateKey(Registry.CurrentUser, @"Software\Tests\NoSuchKey"))
                Assert.Equal(status.Count, key.ValueCount);
            // IsDirty is expected to refuse true from outside, an index equal to Count is out of
            // range, and the constructor rejects a path under HKEY_USERS.
            Assert.Throws<InvalidOperationException>(() => status[0].IsDirty = true);
            Assert.Throws<ArgumentException>(() => status[status.Count]);
            Assert.Throws<InvalidOperationException>(() => new AppStatusCollection(@"HKEY_USERS\Software\Tests"));
        }

        [Fact]
        public void SmartDocumentSolutionIsShownWithItsLibrary()
        {
            const string schemaLibrary = @"Software\Microsoft\Schema Library\";
            RegisterManaged(Registry.CurrentUser, "Recognizers", typeof(CompanyRecognizer));
            // A schema with no Solutions subkey sits beside the real one, so the solution lookup
            // has to pass over it.
            CreateKey(Registry.CurrentUser, schemaLibrary + "urn:tests:no-solutions").Close();
            CreateKey(Registry.CurrentUser, schemaLibrary + "urn:tests:schema").Close();
            // The last part of the solution key is the recognizer's full type name, which is what
            // ties this entry to CompanyRecognizer in the expected Solution Name.
            using (RegistryKey solution = CreateKey(Registry.CurrentUser, schemaLibrary + @"urn:tests:schema\0\Solutions\tests\0\" + typeof(CompanyRecognizer).FullName))
            {
                solution.SetValue("targetApplications", new[] { "Word", "Excel" });
                solution.SetValue("AppDataRoot", "/opt/tests/solution");
            }

            using (CrossDomainRecognizerCollectionAdapter adapter = new CrossDomainRecognizerCollectionAdapter())
            {
                DataTable properties = null;
                // If no recognizer carries this name, properties stays null and the first
                // assertion throws.
                foreach (Recognizer recognizer in adapter.GetRecognizers())
                {
                    if (recognizer.ToString() == "Company recognizer")
                        properties = recognizer.Data.Tables["properties"];
                }

                // The final true makes the comparison ignore case; targetApplications is a
                // multi-string value, expected back joined with a semicolon and a space.
                Assert.Equal(typeof(CompanyRecognizer).FullName, (string)properties.Select("Name = 'Solution Name'")[0]["Value"], true);
                Assert.Equal("/opt/tests/solution", properties.Select("Name = 'Solution Location'")[0]["Value"]);
                Assert.Equal("Word; Excel", properties.Select("Name = 'Solution Target(s)'")[0]["Value"]);
            }
        }

        [Fact]
        public void IBFEntryPointsKeepTheFirstOfEachClsid()
        {
            XmlDocument config = new XmlDocument();
            // '{A}' and '{a}' differ only in case, and the last object has no clsid.
            config.LoadXml("<configuration><UI><EntryPoints>"
                + "<object clsid='{A}' progid='Tests.Entry' assembly='tests.dll' type='First' location='/opt/tests'/>"
                + "<object clsid='{a}' type='Second'/><object type='NoClsid'/>"
                + "</EntryPoints></UI></configuration>");

            IBFEntryPoints entryPoints = new IBFEntryPoints(config);

            // Two entries: '{a}' is dropped as a duplicate of '{A}' and the first one is kept,
            // while the object with no clsid is kept under the empty string; a clsid not present
            // returns null.
            Assert.Equal(2, entryPoints.Count);
            IBFEntryPoint first = entryPoints["{A}"];
            Assert.Equal(new[] { "Tests.Entry", "tests.dll", "First", "/opt/tests" }, new[] { first.ProgId, first.Asssembly, first.Type, first.Location });
            Assert.Equal("NoClsid", entryPoints[string.Empty].Type);
            Assert.Null(entryPoints["{B}"]);
        }
    }
}
