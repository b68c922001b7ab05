/*
 * Supplies the test recognizers, the test action and the shared base class for the other test
 * files. PlainRecognizer, CompanyRecognizer and CompanyAction implement the smart tag interop
 * interfaces so they can be registered as managed libraries from this assembly. RegistryTest
 * records the registry keys and temp files a test creates through its helpers and deletes them in
 * Dispose. Its Field and Raise helpers reach a form's non-public controls and handlers by
 * reflection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Office.Interop.SmartTag;
using Microsoft.Win32;
using Xunit;

// The tests share the registry: run them one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// A managed recognizer with ISmartTagRecognizer only: it tags each "Contoso" in the text.
    /// </summary>
    public class PlainRecognizer : ISmartTagRecognizer
    {
        /// <summary>
        /// Protected and mutable so CompanyRecognizer can swap in its own name and tag type; the
        /// inherited Recognize then commits under the company type.
        /// </summary>
        protected string _name = "Plain recognizer";
        protected string _smartTagName = "urn:tests#plain";

        public string ProgId => GetType().FullName;
        public int SmartTagCount => 1;
        public string get_Name(int LocaleID) => _name;
        public string get_Desc(int LocaleID) => "Finds Contoso";
        public string get_SmartTagName(int SmartTagID) => _smartTagName;
        public string get_SmartTagDownloadURL(int SmartTagID) => string.Empty;

        public void Recognize(string Text, IF_TYPE DataType, int LocaleID, ISmartTagRecognizerSite RecognizerSite)
        {
            // Each search restarts one past the last hit, so every occurrence is found. Starts are
            // committed 1-based with the literal's length of 7: hits at indexes 0 and 13 become
            // tags starting at 1 and 14.
            for (int index = Text.IndexOf("Contoso"); index >= 0; index = Text.IndexOf("Contoso", index + 1))
            {
                ISmartTagProperties properties = RecognizerSite.GetNewPropertyBag();
                properties.Write("found by", "Recognize");
                RecognizerSite.CommitSmartTag(_smartTagName, index + 1, 7, properties);
            }
        }
    }

    /// <summary>
    /// A managed recognizer with ISmartTagRecognizer2 too: Recognize2 tags the tokens that read "Contoso".
    /// </summary>
    public class CompanyRecognizer : PlainRecognizer, ISmartTagRecognizer2
    {
        public const string SmartTagType = "urn:tests#company";

        public CompanyRecognizer()
        {
            _name = "Company recognizer";
            _smartTagName = SmartTagType;
        }

        public void SmartTagInitialize(string ApplicationName)
        {
        }

        public bool get_PropertyPage(int SmartTagID, int LocaleID) => false;

        public void Recognize2(string Text, IF_TYPE DataType, int LocaleID, ISmartTagRecognizerSite2 RecognizerSite2, string ApplicationName, ISmartTagTokenList TokenList)
        {
            // The loop treats get_Item as 1-based, running from 1 to Count inclusive, and commits
            // each token's own start and length.
            for (int i = 1; i <= TokenList.Count; i++)
            {
                ISmartTagToken token = TokenList.get_Item(i);
                if (token.Text == "Contoso")
                {
                    ISmartTagProperties properties = RecognizerSite2.GetNewPropertyBag();
                    properties.Write("found by", "Recognize2");
                    RecognizerSite2.CommitSmartTag2(SmartTagType, token.Start, token.Length, properties);
                }
            }
        }
    }

    /// <summary>
    /// A managed action for the company smart tag, and for one that no recognizer has.
    /// Verb 1 has its caption from ISmartTagAction2, verb 2 from ISmartTagAction.
    /// </summary>
    public class CompanyAction : ISmartTagAction, ISmartTagAction2
    {
        public const string UnmatchedType = "urn:tests#unmatched";

        public string ProgId => GetType().FullName;
        public int SmartTagCount => 2;
        public string get_Name(int LocaleID) => "Company action";
        public string get_Desc(int LocaleID) => "Looks companies up";
        /// <summary>
        /// Tag 1 is the company type that CompanyRecognizer commits; any other ID gives the
        /// unmatched type, which no recognizer here produces.
        /// </summary>
        public string get_SmartTagName(int SmartTagID) => SmartTagID == 1 ? CompanyRecognizer.SmartTagType : UnmatchedType;
        public string get_SmartTagCaption(int SmartTagID, int LocaleID) => "Company";
        /// <summary>
        /// Only the company type has verbs, two of them, and each verb's ID equals its index, so
        /// get_VerbCaptionFromID gives "Caption 1" and "Caption 2".
        /// </summary>
        public int get_VerbCount(string SmartTagName) => SmartTagName == CompanyRecognizer.SmartTagType ? 2 : 0;
        public int get_VerbID(string SmartTagName, int VerbIndex) => VerbIndex;
        public string get_VerbCaptionFromID(int VerbID, string ApplicationName, int LocaleID) => "Caption " + VerbID;
        public string get_VerbNameFromID(int VerbID) => "verb" + VerbID;

        public void SmartTagInitialize(string ApplicationName)
        {
        }

        public string get_VerbCaptionFromID2(int VerbID, string ApplicationName, int LocaleID, ISmartTagProperties Properties, string Text, string Xml, object Target)
        {
            // Any verb but 1 gets an empty string; for verb 1 the application name is written into
            // the property bag before the caption is returned.
            if (VerbID != 1)
                return string.Empty;
            Properties.Write("application", ApplicationName);
            return "Look up company";
        }
    }

    /// <summary>
    /// Base of the tests that write registry keys: each key it creates is removed after the test.
    /// </summary>
    public abstract class RegistryTest : IDisposable
    {
        public const string SmartTagRoot = @"Software\Microsoft\Office\Common\Smart Tag";
        private readonly List<KeyValuePair<RegistryKey, string>> _createdKeys = new List<KeyValuePair<RegistryKey, string>>();
        private readonly List<string> _createdFiles = new List<string>();

        /// <summary>
        /// The path is recorded before the key is created, and Dispose deletes the keys in the
        /// order they were recorded.
        /// </summary>
        protected RegistryKey CreateKey(RegistryKey hive, string path)
        {
            _createdKeys.Add(new KeyValuePair<RegistryKey, string>(hive, path));
            return hive.CreateSubKey(path);
        }

        /// <summary>
        /// Registers a smart tag class of this assembly as a managed library, as the README says.
        /// </summary>
        protected void RegisterManaged(RegistryKey hive, string kind, Type smartTag)
        {
            using (RegistryKey key = CreateKey(hive, SmartTagRoot + "\\" + kind + "\\" + smartTag.FullName))
            {
                key.SetValue("Filename", smartTag.Assembly.Location);
                key.SetValue("Managed", 1);
            }
        }

        protected string WriteFile(string name, string text)
        {
            // Files go to the temp directory under the given name, so two calls with the same name
            // write the same file.
            string path = Path.Combine(Path.GetTempPath(), name);
            File.WriteAllText(path, text);
            _createdFiles.Add(path);
            return path;
        }

        protected static T Field<T>(object owner, string name)
        {
            // Looks up the field on the owner's runtime type, public or not; if the name is
            // absent, GetField returns null and the call throws NullReferenceException.
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);
        }

        /// <summary>
        /// Calls a form's event handler as its control would.
        /// </summary>
        protected static void Raise(Form form, string handler, EventArgs e)
        {
            // Only non-public instance methods are found, and the form itself is passed as sender,
            // so the handler must take a sender and an EventArgs-compatible argument.
            form.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { form, e });
        }

        public virtual void Dispose()
        {
            // false lets a key that is already gone pass without throwing, for example one removed
            // with a parent recorded earlier.
            foreach (KeyValuePair<RegistryKey, string> key in _createdKeys)
                key.Key.DeleteSubKeyTree(key.Value, false);
            foreach (string file in _createdFiles)
                File.Delete(file);
        }
    }
}
