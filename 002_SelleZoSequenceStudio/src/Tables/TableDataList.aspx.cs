/*
 * AdministrationPage with an empty Page_Load; it adds no server-side behavior.
 */
namespace SelleZo.Sequence.Studio.Tables
{
    using System;
    using SelleZo.Sequence.Studio.BasePages;

    public class TableDataList : AdministrationPage
    {
        protected void Page_Load(object sender, System.EventArgs e)
        {
        }

    }
}
