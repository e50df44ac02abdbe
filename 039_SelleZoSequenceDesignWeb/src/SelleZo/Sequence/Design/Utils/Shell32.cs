using System;
using System.Runtime.InteropServices;

namespace SelleZo.Sequence.Design.Utils
{
    /// <summary>
    /// Thin P/Invoke wrapper over the Win32 shell's file information call, as <see cref="User32"/> is over
    /// the icon API; <see cref="IconReader"/> reads the shell's file and folder icons through it.
    /// </summary>
    public class Shell32
    {
        public const int MAX_PATH = 260;

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct SHFILEINFO
        {
            public IntPtr hIcon;
            public int iIcon;
            public uint dwAttributes;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_PATH)]
            public string szDisplayName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;
        }

        /// <summary>
        /// Retrieves information about an object in the file system (here its icon, in hIcon).
        /// </summary>
        [DllImport("Shell32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbFileInfo, uint uFlags);
    }
}
