/*
 * AdministrationPage with an empty Page_Load and no other server-side behavior.
 */
namespace SelleZo.Sequence.Studio.Tables.TblPermissions
{
    using System;
    using SelleZo.Sequence.Studio.BasePages;

    public class getItems : AdministrationPage
    {
        protected void Page_Load(object sender, System.EventArgs e)
        {
        }
    }
}
