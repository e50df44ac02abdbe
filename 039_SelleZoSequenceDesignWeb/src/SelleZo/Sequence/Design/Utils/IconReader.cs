using System.Runtime.InteropServices;
using System.Drawing;

namespace SelleZo.Sequence.Design.Utils
{
    public class IconReader
    {
        public enum IconSize
        {
            Large = 0,
            Small = 1
        }

        public enum FolderType
        {
            Open = 0,
            Closed = 1
        }

        /// <summary>
        /// Returns a managed copy of the shell icon for a path; the unmanaged handle is always
        /// released before returning.
        /// </summary>
        public static Icon GetFileIcon(string name, IconSize size, bool linkOverlay)
        {
            Shell32.SHFILEINFO shfi = new Shell32.SHFILEINFO();
            // Flag values add up, for example a small icon with link overlay gives 0x110 + 0x8000
            // + 0x1 = 0x8111.
            uint flags = 0x110; // use file attributes, get the icon
            Icon icon = null;

            if (linkOverlay) 
            {
                flags += 0x8000; // include the link overlay flag
            }

            /* Check the size specified for return. */
            if (IconReader.IconSize.Small == size)
            {
                flags += 0x1; // include the small icon flag
            }

            try
            {
                Shell32.SHGetFileInfo(name, 128, ref shfi, (uint)Marshal.SizeOf(shfi), flags);
                // Clone gives the Icon its own copy, so the shell handle can be destroyed in
                // finally while the returned icon stays usable.
                icon = (Icon)Icon.FromHandle(shfi.hIcon).Clone();
            }
            finally
            {
                // Runs even when the call or the clone throws, so the handle is not leaked.
                User32.DestroyIcon(shfi.hIcon); 
            }

            return icon;
        }

        /// <summary>
        /// With file attributes requested, the path need not exist; attribute 16 asks for the
        /// generic folder icon.
        /// </summary>
        public static Icon GetFolderIcon(IconSize size, FolderType folderType)
        {
            uint flags = 0x110; // use file attributes, get the icon
            Icon icon = null;

            /* Check the folder type specified. */
            if (folderType == FolderType.Open)
            {
                flags += 0x2; // include the open icon flag
            }

            /* Check the size specified for return. */
            if (IconReader.IconSize.Small == size)
            {
                flags += 0x1; // include the small icon flag
            }

            Shell32.SHFILEINFO shfi = new Shell32.SHFILEINFO();
            try
            {
                Shell32.SHGetFileInfo("dummy", 16, ref shfi, (uint)Marshal.SizeOf(shfi), flags);
                icon = (Icon)Icon.FromHandle(shfi.hIcon).Clone();
            }
            finally
            {
                User32.DestroyIcon(shfi.hIcon);
            }
            return icon;
        }
    }
}
