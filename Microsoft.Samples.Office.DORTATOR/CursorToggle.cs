using System;
using System.Windows.Forms;

namespace Microsoft.Samples.Office.DORTATOR
{
	/// <summary>
	/// Shows the wait cursor on a form for the length of a using block.
	/// </summary>
	public class CursorToggle : IDisposable
	{
		private Form _form;
		private Cursor _previousCursor;

		public CursorToggle(Form form)
		{
			_form = form;
			_previousCursor = form.Cursor;
			form.Cursor = Cursors.WaitCursor;
		}

		public void Dispose()
		{
			// Restores the cursor captured at construction rather than a default, so nested
			// toggles unwind correctly.
			_form.Cursor = _previousCursor;
		}
	}
}
