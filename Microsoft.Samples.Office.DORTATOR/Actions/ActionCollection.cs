/*
 * Builds the list of installed smart tag action libraries from the Office smart tag Actions
 * registry key, reading HKEY_LOCAL_MACHINE first and HKEY_CURRENT_USER second. ActionFactory turns
 * each subkey into an Action, which is checked for a duplicate library name, marked with the hive
 * it came from, initialized and added. The smart tag names each action declares are then tallied
 * in the shared SmartTags table. Because HKLM is read first, a library registered in both hives
 * keeps its HKLM instance.
 */
using System;
using Microsoft.Win32;

namespace Microsoft.Samples.Office.DORTATOR.Actions
{
	/// <summary>
	/// Summary description for ActionCollection.
	/// </summary>
	public class ActionCollection : STItemCollection
    {
        public ActionCollection()
        {
        }

        public void LoadActions()
        {
            // Load the HKEY_LOCAL_MACHINE actions first.
            RegistryKey hlm = Registry.LocalMachine.OpenSubKey
                (@"Software\Microsoft\Office\Common\Smart Tag\Actions", false);

            if (hlm != null)
            {
                LoadActionsFromRegistryKey(hlm, false);
                hlm.Close();
            }

            RegistryKey cu = Registry.CurrentUser.OpenSubKey
                (@"Software\Microsoft\Office\Common\Smart Tag\Actions", false);
    
            if (cu != null)
            {
                LoadActionsFromRegistryKey(cu, true);
                cu.Close();
            }

            this._allLoaded = true;

            // Sort these items.
            List.Sort();
            // AfterLoad also copies the collection's locale into each action. AppName was already
            // set on each action before InitializeSmartTag ran.
            AfterLoad();
        }

        public Action AlreadyExists(Action newAct)
        {
            foreach(Action act in List)
            {
                // Two actions count as the same library when their GetLibraryName values compare
                // equal. For COM and Empty actions that value is the registry identifier; for IBF
                // and managed actions it is the identifier plus the assembly file name.
                if (act.GetLibraryName().CompareTo(newAct.GetLibraryName()) == 0)
                    return act;
            }

            return null;
        }

        protected void LoadActionsFromRegistryKey(RegistryKey parentKey, bool CurUserKey)
        {
            string[] names = parentKey.GetSubKeyNames();

            foreach (string keyName in names)
            {
                RegistryKey key = parentKey.OpenSubKey(keyName);
                Action act = ActionFactory.GetAction(key);
                key.Close();

                // Check for actions existences in HKLM and HKCU
                Action tmp = null;
                // A duplicate is dropped, and the message goes on the copy already kept, which is
                // the HKLM one when both hives list it.
                if ((tmp = AlreadyExists(act)) != null)
                {
                    tmp.AddLoadingMessage("This tag appears to be duplicated in the registry, usually this occurs when a smart tag is in both the HKLM AND HKCU keys.");
                    continue;
                }

                if (CurUserKey)
                    act.InCurrentUserKey = true;
                else
                    act.InLocalMachineKey = true;

                act.AppName = this._appName;
                act.InitializeSmartTag();
                List.Add(act);
                ListSmartTags(act);
            }
        }

        protected void ListSmartTags(Action act)
        {
            int stc = act.SmartTagCount;
            string stf = act.Name;

            // SmartTagCount is -1 when the call fails or ISmartTagAction is missing, and 0 when
            // the library is not loaded, so both cases skip the tally.
            if (stc < 1)
                return;

            // Smart tag indices run from 1 to SmartTagCount. Each name's value counts the
            // libraries that declare it, so two libraries listing the same name leave 2.
            for (int j = 1; j <= stc; j++)
            {
                string name = act.GetSmartTagName(j);
                if (name != null && name.Length > 0)
                {
                    if (this._smartTags.ContainsKey(name))
                    {
                        int n = (int)this._smartTags[name];
                        this._smartTags[name] = n + 1;
                    }
                    else
                        this._smartTags.Add(name, 1);
                }
            }
        }
    }
}
