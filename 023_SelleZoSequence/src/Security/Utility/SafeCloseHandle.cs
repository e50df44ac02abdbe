using Microsoft.Win32.SafeHandles;

namespace SelleZo.Sequence.Security.Utility
{
    /// <summary>
    /// A Win32 handle (such as a logon token) closed with CloseHandle.
    /// </summary>
    internal sealed class SafeCloseHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        private SafeCloseHandle()
            : base(true)
        {
        }

        protected override bool ReleaseHandle()
        {
            return NativeMethods.CloseHandle(handle);
        }
    }
}
