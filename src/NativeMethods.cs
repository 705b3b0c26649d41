using System;
using System.Runtime.InteropServices;
using System.Text;

namespace torneTec.Common.Configuration
{
    /// <summary>
    /// The Windows calls of this library. Under Mono, stubs/kernel32.c stands in for
    /// GetModuleFileName; WNetGetConnection is called on Windows only.
    /// </summary>
    internal static class NativeMethods
    {
        internal const int MAX_PATH = 260;
        internal const int ERROR_INSUFFICIENT_BUFFER = 122;
        internal const int ERROR_MORE_DATA = 234;
        internal const int NO_ERROR = 0;

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern uint GetModuleFileName(IntPtr hModule, StringBuilder lpFilename, int nSize);

        [DllImport("mpr.dll", CharSet = CharSet.Unicode)]
        internal static extern int WNetGetConnection(string lpLocalName, StringBuilder lpRemoteName, ref int lpnLength);
    }
}
