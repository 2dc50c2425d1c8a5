/*
 * Shows a native Windows message box owned by the active window through user32 calls. Error
 * catches any exception from the call, such as a failed library load, and drops it.
 */
using System;
using System.Runtime.InteropServices;

public static class NativeWinAlert
{
	[DllImport("user32.dll", EntryPoint = "GetActiveWindow")]
	private static extern IntPtr GetActiveWindow();

	[DllImport("user32.dll", EntryPoint = "MessageBox", SetLastError = true)]
	private static extern int MessageBox(IntPtr hwnd, string lpText, string lpCaption, uint uType);

	public static IntPtr GetWindowHandle()
	{
		return GetActiveWindow();
	}

	public static void Error(string text, string caption)
	{
		try
		{
			MessageBox(GetWindowHandle(), text, caption, 16u);
		}
		catch (Exception)
		{
		}
	}
}
