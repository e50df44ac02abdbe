/*
 * Declares access to an entity data source's order-by state and its list of field schemas.
 */
namespace SelleZo.Sequence.UXStudio.Views.AspMarkup.Wizards.DataSource
{
    using System.Collections.Generic;
    using SelleZo.Sequence.Web.UI.Design;

    internal interface IEntityDataSourceWrapper
    {
        EntityDataSourceOrderByState GetState();
        IList<IEntityDataSourceFieldSchema> GetFields();
    }
}
