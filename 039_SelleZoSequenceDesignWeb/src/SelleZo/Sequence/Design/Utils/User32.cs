using System;
using System.Runtime.InteropServices;

namespace SelleZo.Sequence.Design.Utils
{
    /// <summary>
    /// Thin P/Invoke wrapper over the Win32 icon API; callers release icon handles they received
    /// from unmanaged code through it.
    /// </summary>
    public class User32
    {
        /// <summary>
        /// Application-defined function that destroys an icon. The system calls this function when the reference count of the icon is zero.
        /// </summary>
        /// <param name="hIcon">A handle to the icon to be destroyed. The icon must not be in use.</param>
        /// <returns>If the function succeeds, the return value is nonzero.</returns>
        [DllImport("User32.dll")]
        public static extern int DestroyIcon(IntPtr hIcon);
    }
}
