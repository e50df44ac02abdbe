/*
 * Declares an empty internal class that holds no state and has only a parameterless constructor.
 */
using System;
using System.Windows.Forms;
using System.Web.UI.Design.WebControls;
using System.Web.UI.WebControls;
using SelleZo.Rad.Web.UI;
using Microsoft.Win32;
using DWORD = System.UInt32;

namespace SelleZo.Rad.Web.Design
{
    internal class designerdisabler
    {
        public designerdisabler() {
        }
    }
}
