/*
 * Reads and sets Excel's smart tag labelling switch through an Excel application object. The base
 * constructor calls GetApplicationInstance, which attaches to a running instance or starts a new
 * one. Release afterwards quits only an instance this class started.
 */
using System;
using System.Runtime.InteropServices;

using Microsoft.Samples.Office.DORTATOR.Exceptions;
using Microsoft.Office.Interop.Excel;

namespace Microsoft.Samples.Office.DORTATOR.Settings
{
	public class ExcelSettings : SettingsBase
	{	
		protected Application _app=null;

		public ExcelSettings() : base( "EXCEL","Excel")
		{			
		}
		
		public bool LabelDataWithSmartTags
		{
			get
			{
				EnsureLoaded();
				return _app.SmartTagRecognizers.Recognize;
			}
			set
			{
				EnsureLoaded();
				_app.SmartTagRecognizers.Recognize=value;
			}
		}

		protected override void GetApplicationInstance()
		{			
			try
			{
				// If attaching fails, a new instance is started. If that also fails, _isLoaded
				// stays false and the property throws through EnsureLoaded.
				_app = (Application) Marshal.GetActiveObject("Excel.Application.11");				
				_loadedExistingInstance=true;
				_isLoaded=true;
			}
			catch (Exception )
			{
				try
				{
					_app = new ApplicationClass();
					_isLoaded=true;
				}
				catch(Exception e)
				{		
					this._objectLoadError="Error loading Excel instance: "+e.Message;
				}
			}
		}
				
		/// <summary>
		/// Forces a collection and finalization right after ReleaseComObject in NAR.
		/// </summary>
		protected override void DoGarbageCollection()
		{
			System.GC.Collect();
			System.GC.WaitForPendingFinalizers();
		}
		
		public override void Release(bool waitForAppToQuit)
		{			
			if (_app!=null)
			{					
				try
				{
					// An instance that was already running is only released, not quit.
					if (!_loadedExistingInstance)
					{						
						_app.Quit();
						
						NAR(_app);
						if (waitForAppToQuit)
							WaitForProcessToQuit();
					}
					else
					{
						NAR(_app);
					}
				}
				finally
				{				
					_app=null;
				}
			}				
		}
	}
}
