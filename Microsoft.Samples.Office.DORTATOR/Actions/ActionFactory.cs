/*
 * Picks the Action subclass for a registry key by asking each prototype in _actions, in order,
 * whether it can handle the key, and returns the first non-null result.
 */
using System;
using Microsoft.Win32;

namespace Microsoft.Samples.Office.DORTATOR.Actions
{
	public sealed class ActionFactory
    {
        private ActionFactory()
        { }

        public static Action GetAction(RegistryKey key)
        {
            Action tmp = null;

            foreach (Action act in _actions)
            {
                if ((tmp = act.CanHandle(key)) != null)
                    return tmp;
            }

            return null;
        }

        /// <summary>
        /// Order matters: EmptyAction accepts any key, so it must stay last. These shared instances
        /// only serve CanHandle, which builds a fresh Action.
        /// </summary>
        private static Action[] _actions = 
            {
                new IBFAction(),
                new COMAction(),
                new ManagedAction(),
                new EmptyAction()
            };
    }
}
