/*
 * Declares the kernel32 GetShortPathName call, which returns the short-form path's length, or zero
 * on failure.
 */
using System.Text;
using System.Runtime.InteropServices;

namespace Microsoft.Samples.Office.DORTATOR.Recognizers
{
	public class PInvoke
	{
		[DllImport("kernel32.dll", CharSet=CharSet.Auto, SetLastError=true)]
		public static extern int GetShortPathName(string longPath, [MarshalAs(UnmanagedType.LPTStr)] StringBuilder ShortPath, [MarshalAs(UnmanagedType.U4)] int bufferSize);
	}
}
