/*
 * Base for objects that hold one Office application instance and read or change its settings.
 * Construction stores the process names and immediately calls GetApplicationInstance, whose
 * override records in _isLoaded whether an instance was obtained. EnsureLoaded then guards
 * property access. Release tears the instance down, optionally waiting for the process to end.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;

using Microsoft.Samples.Office.DORTATOR.Exceptions;
using System.Diagnostics;

namespace Microsoft.Samples.Office.DORTATOR.Settings
{
	public abstract class SettingsBase  : MarshalByRefObject, IDisposable
	{
		protected bool _isLoaded = false;
		protected string _objectLoadError = string.Empty;
		protected string _processName=string.Empty;
		protected string _processUserName=string.Empty;

		protected bool _loadedExistingInstance=false;
		protected object _nothing = System.Reflection.Missing.Value;

		protected SettingsBase(string ProcessName,string ProcessUserName)
		{
			_processName=ProcessName;
			_processUserName = ProcessUserName;
			// This is a virtual call from the constructor: the derived override runs before the
			// derived constructor body, so it can rely only on field initializers.
			this.GetApplicationInstance();
		}

		public abstract void Release(bool waitForWordToQuit);
		
		
		public virtual void Release()
		{
			Release(true);
		}
		
		protected abstract void GetApplicationInstance();

		protected void EnsureLoaded()
		{
			if (!_isLoaded)
			{
				throw new NotLoadedException("Unable to load an instance of "+_processUserName+" for getting/setting this property.");
			}
		}

		/// <summary>
		/// Releases the COM reference, then runs DoGarbageCollection. Any exception is swallowed.
		/// </summary>
		protected void NAR(object o)
		{
			try
			{
				Marshal.ReleaseComObject(o);
				DoGarbageCollection();
			}
			catch (Exception)
			{
				
			}
		}

		protected virtual void DoGarbageCollection()
		{
		}

		/// <summary>
		/// Zero or several matching processes return at once without waiting. Every exception,
		/// including the missing-name one thrown here, is swallowed.
		/// </summary>
		protected virtual void WaitForProcessToQuit()
		{			
			try
			{
				if (_processName.Length==0)
				{
					throw new InvalidOperationException("Wait for process to quit (in settings base) was called without having the process name set.  This is usually done by the constructor of the dervived class.");
				}

				Process [] plist = Process.GetProcessesByName(_processName);
				if (plist!=null && plist.Length==1)
				{
				// can only wait on a single because we don't know WHICH of the published ones is ours...
					plist[0].WaitForExit();
				}			
			}
			catch (Exception)
			{
				
			}
		}

		public virtual void Dispose()
		{
		}
	}
}
