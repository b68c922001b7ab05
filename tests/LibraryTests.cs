/*
 * Registers smart tag libraries in the registry with RegistryTest's helpers, loads them through
 * RecognizerCollection and ActionCollection, and checks each item's load state, library type, file
 * name and the tables of its Data. Items are looked up by their shown name, ignoring case, and
 * properties are read from the "properties" table by Name. Each test creates its keys and files
 * before loading, because the collections read the registry when they load.
 */
using System.Data;
using System.Linq;
using Microsoft.Office.Interop.SmartTag;
using Microsoft.Samples.Office.DORTATOR;
using Microsoft.Samples.Office.DORTATOR.Actions;
using Microsoft.Samples.Office.DORTATOR.Exceptions;
using Microsoft.Samples.Office.DORTATOR.Recognizers;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
    /// <summary>
    /// mstdsl: the recognizers and actions registered under HKLM and HKCU, as the collections load them.
    /// </summary>
    public class LibraryTests : RegistryTest
    {
        /// <summary>
        /// Each call builds a new collection and reads the registry again, so it sees the keys
        /// created earlier in the same test.
        /// </summary>
        private RecognizerCollection LoadRecognizers()
        {
            RecognizerCollection recognizers = new RecognizerCollection();
            recognizers.LoadRecognizers();
            return recognizers;
        }

        private ActionCollection LoadActions()
        {
            ActionCollection actions = new ActionCollection();
            actions.LoadActions();
            return actions;
        }

        /// <summary>
        /// Matches on ToString, the shown name, ignoring case; returns null when nothing matches,
        /// so the asserts that follow then fail on null.
        /// </summary>
        private static STItemBase Find(STItemCollection items, string name)
        {
            foreach (STItemBase item in items)
            {
                if (string.Compare(item.ToString(), name, true) == 0)
                    return item;
            }
            return null;
        }

        /// <summary>
        /// Returns the Value of the first properties row whose Name matches; when there is no such
        /// row, indexing [0] throws and the test fails.
        /// </summary>
        private static string Property(STItemBase item, string name)
        {
            return (string)item.Data.Tables["properties"].Select("Name = '" + name + "'")[0]["Value"];
        }

        /// <summary>
        /// Returns the Values of all "Audit message" rows in table order, or an empty array when
        /// there are none.
        /// </summary>
        private static string[] AuditMessages(STItemBase item)
        {
            return item.Data.Tables["properties"].Select("Name = 'Audit message'").Select(row => (string)row["Value"]).ToArray();
        }

        [Fact]
        public void ManagedRecognizerAndActionLoad()
        {
            RegisterManaged(Registry.CurrentUser, "Recognizers", typeof(CompanyRecognizer));
            RegisterManaged(Registry.CurrentUser, "Actions", typeof(CompanyAction));

            Recognizer recognizer = (Recognizer)Find(LoadRecognizers(), "Company recognizer");
            ActionCollection actions = LoadActions();
            Action action = (Action)Find(actions, "Company action");

            Assert.True(recognizer.IsLoaded && recognizer.InCurrentUserKey && recognizer.SupportsISmartTagRecognizer2);
            Assert.Equal("Managed", recognizer.LibraryType);
            Assert.Equal(typeof(CompanyRecognizer).Assembly.Location, recognizer.FileName);
            Assert.True(action.IsLoaded && action.SupportsISmartTagAction2);
            // Expects the action collection to list CompanyRecognizer.SmartTagType with the value
            // 1, because one action was registered for it.
            Assert.Equal(1, actions.SmartTags[CompanyRecognizer.SmartTagType]);
        }

        [Fact]
        public void ComKeysGiveComItemsWithTheirLoadError()
        {
            // Sets up two COM keys: a bare CLSID with no class registered, and a ProgID whose HKCR
            // entry points to a CLSID that has only a LocalServer32.
            const string clsid = "{6f1a0c2e-3b4d-4e5f-8a9b-0c1d2e3f4a5b}";
            const string serverClsid = "{7e2b1d3f-4c5e-4f60-9bac-1d2e3f4a5b6c}";
            CreateKey(Registry.CurrentUser, SmartTagRoot + @"\Recognizers\" + clsid).Close();
            CreateKey(Registry.CurrentUser, SmartTagRoot + @"\Recognizers\Tests.ComRecognizer").Close();
            CreateKey(Registry.ClassesRoot, @"Tests.ComRecognizer").Close();
            CreateKey(Registry.ClassesRoot, @"Tests.ComRecognizer\CLSID").SetValue(string.Empty, serverClsid);
            CreateKey(Registry.ClassesRoot, @"CLSID\" + serverClsid).Close();
            CreateKey(Registry.ClassesRoot, @"CLSID\" + serverClsid + @"\LocalServer32").SetValue(string.Empty, "/opt/tests/server.exe");

            RecognizerCollection recognizers = LoadRecognizers();
            Recognizer byClsid = (Recognizer)Find(recognizers, clsid);
            Recognizer byProgID = (Recognizer)Find(recognizers, "Tests.ComRecognizer");

            // Nothing can be created for the bare CLSID, so the load error keeps
            // LoadObjectOfType's "Unable to load the COM object" prefix, and members that need the
            // object throw NotLoadedException.
            Assert.False(byClsid.IsLoaded);
            Assert.Equal("COM", byClsid.LibraryType);
            Assert.Equal("COM", Property(byClsid, "Library type"));
            Assert.StartsWith("Unable to load the COM object", Property(byClsid, "Load error"));
            Assert.Throws<NotLoadedException>(() => byClsid.SupportsISmartTagRecognizer2);

            Assert.Equal("COM", byProgID.LibraryType);
            // "Tests.ComRecognizer" has ProgID form and is not loaded, so
            // MayBeComLibraryRegisteredWithProgID is true for it; the shown type is "COM ? " while
            // LibraryType stays "COM".
            Assert.Equal("COM ? ", Property(byProgID, "Library type"));
            // GetCOMFilePath maps the ProgID to serverClsid, finds no InprocServer32, and falls
            // back to the LocalServer32 path.
            Assert.Equal("/opt/tests/server.exe", byProgID.FileName);
        }

        [Fact]
        public void UnknownKeyGivesEmptyItems()
        {
            // This name is not flagged Managed, is not a CLSID and is no registered ProgID, so it
            // gives an Empty item with a fixed load error.
            CreateKey(Registry.CurrentUser, SmartTagRoot + @"\Actions\not a library").Close();

            Action action = (Action)Find(LoadActions(), "not a library");

            Assert.Equal("Empty", action.LibraryType);
            Assert.Equal("Empty", Property(action, "Library type"));
            Assert.Equal("Unrecognized registry key format.", Property(action, "Load error"));
        }

        [Fact]
        public void InformationBridgeEntryPointLoadsItsType()
        {
            // The loader's InprocServer32 path plus ".config" is the file GetIBFEntryPoint reads.
            // The config writes the CLSID in upper case while the key is in lower case, so this
            // test passes only if the entry point lookup ignores case.
            const string clsid = "{8f3c2e40-5d6f-4071-acbd-2e3f4a5b6c7d}";
            string loader = WriteFile("ibfloader.dll", string.Empty);
            WriteFile("ibfloader.dll.config", string.Format(
                "<configuration><UI><EntryPoints><object clsid='{0}' assembly='{1}' location='{2}' type='{3}'/></EntryPoints></UI></configuration>",
                clsid.ToUpper(), "Tests.dll", System.IO.Path.GetDirectoryName(typeof(CompanyRecognizer).Assembly.Location), typeof(CompanyRecognizer).FullName));
            CreateKey(Registry.ClassesRoot, @"CLSID\" + clsid).Close();
            CreateKey(Registry.ClassesRoot, @"CLSID\" + clsid + @"\InprocServer32").SetValue(string.Empty, loader);
            CreateKey(Registry.CurrentUser, SmartTagRoot + @"\Recognizers\" + clsid).Close();

            // The item is found by the name the loaded recognizer shows, not by its CLSID key
            // name.
            Recognizer recognizer = (Recognizer)Find(LoadRecognizers(), "Company recognizer");

            Assert.Equal("Information Bridge - using loader", recognizer.LibraryType);
            // FileName is Path.Combine(location, "Tests.dll"), which equals the test assembly's
            // Location only because that file is named Tests.dll.
            Assert.Equal(typeof(CompanyRecognizer).Assembly.Location, recognizer.FileName);
        }

        [Fact]
        public void SameLibraryInBothHivesIsReportedOnce()
        {
            // The same managed library is registered under HKLM and HKCU; one item is kept, it is
            // marked as HKLM only, and it carries a "duplicated in the registry" audit message.
            RegisterManaged(Registry.LocalMachine, "Recognizers", typeof(PlainRecognizer));
            RegisterManaged(Registry.CurrentUser, "Recognizers", typeof(PlainRecognizer));

            Recognizer recognizer = (Recognizer)Find(LoadRecognizers(), "Plain recognizer");

            Assert.True(recognizer.InLocalMachineKey);
            Assert.False(recognizer.InCurrentUserKey);
            Assert.Contains(AuditMessages(recognizer), message => message.Contains("duplicated in the registry"));
        }

        [Fact]
        public void DataDescribesRecognizersAndActions()
        {
            RegisterManaged(Registry.CurrentUser, "Recognizers", typeof(CompanyRecognizer));
            RegisterManaged(Registry.CurrentUser, "Recognizers", typeof(PlainRecognizer));
            RegisterManaged(Registry.CurrentUser, "Actions", typeof(CompanyAction));
            RecognizerCollection recognizers = LoadRecognizers();
            ActionCollection actions = LoadActions();
            Recognizer company = (Recognizer)Find(recognizers, "Company recognizer");
            Recognizer plain = (Recognizer)Find(recognizers, "Plain recognizer");
            Action action = (Action)Find(actions, "Company action");
            // The collections are linked both ways before Data is read, because the audit messages
            // asserted below report smart tags that have no match in the linked collection.
            company.Actions = plain.Actions = actions;
            action.Recognizers = recognizers;

            Assert.Equal("Recognizer", Property(company, "Type"));
            Assert.Equal("Finds Contoso", Property(company, "Description"));
            Assert.Equal("Tests.CompanyRecognizer", Property(company, "ProgID"));
            Assert.Equal("1", Property(company, "Smart Tag count"));
            Assert.Equal("Managed", Property(company, "Library type"));
            // The first recognizerdetails row holds the recognizer's smart tag type.
            Assert.Equal(CompanyRecognizer.SmartTagType, company.Data.Tables["recognizerdetails"].Rows[0]["Value"]);
            Assert.Empty(AuditMessages(company));
            Assert.Equal(new[] { "The [urn:tests#plain] Smart Tag in this library does not appear to have a matching action" }, AuditMessages(plain));

            DataTable details = action.Data.Tables["actiondetails"];
            // The verb ID is a string, and the last column matches AppName's default. A second
            // verb of the same smart tag leaves the smart tag, caption and last two columns blank.
            Assert.Equal(new object[] { CompanyRecognizer.SmartTagType, "Company", "1", "Look up company", "verb1", "application", "Word.Application.11" }, details.Rows[0].ItemArray);
            Assert.Equal(new object[] { string.Empty, string.Empty, "2", "Caption 2", "verb2", string.Empty, string.Empty }, details.Rows[1].ItemArray);
            // urn:tests#unmatched is a smart tag type that no loaded recognizer names.
            Assert.Equal(new[] { "The [urn:tests#unmatched] Smart Tag in this library does not appear to have at least one matching recognizer" }, AuditMessages(action));
        }

        [Fact]
        public void RecognizeAndRecognize2CommitSmartTags()
        {
            RegisterManaged(Registry.CurrentUser, "Recognizers", typeof(CompanyRecognizer));
            Recognizer recognizer = (Recognizer)Find(LoadRecognizers(), "Company recognizer");

            // Both calls on the same text must commit two tags. The second "Contoso" starts at
            // zero-based index 13 ("Contoso " is 8 characters plus "buys " is 5), yet Start 14 is
            // expected, so commit starts count from one.
            RecognizerResponses byRecognize = recognizer.Recognize("Contoso buys Contoso", IF_TYPE.IF_TYPE_PARA);
            RecognizerResponses byRecognize2 = recognizer.Recognize2("Contoso buys Contoso", IF_TYPE.IF_TYPE_PARA);

            foreach (RecognizerResponses responses in new[] { byRecognize, byRecognize2 })
            {
                Assert.Equal("Company recognizer", responses.RecognizerName);
                Assert.Equal(2, responses.Count);
                Assert.Equal(new long[] { 1, 14 }, new[] { responses[0].Start, responses[1].Start });
                Assert.Equal(7, responses[1].Length);
            }
            // The "found by" property tells which of the two calls committed each tag.
            Assert.Equal("Recognize", byRecognize[0].Properties.get_Read("found by"));
            Assert.Equal("Recognize2", byRecognize2[0].Properties.get_Read("found by"));
        }
    }
}
