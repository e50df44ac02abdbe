/*
 * Serializable snapshot of the OrderBy page: the field schema that stands for no ordering, the
 * field names offered, and the order-by statement currently chosen.
 */
using SelleZo.Sequence.Web.UI.Design;
using System.Collections.Generic;

namespace SelleZo.Sequence.UXStudio.Views.AspMarkup.Wizards.DataSource
{
    /// <summary>
    /// Tracks the ViewState for the OrderBy view.
    /// </summary>
    [System.Serializable]
    internal sealed class EntityDataSourceConfigureOrderByState
    {
        public IEntityDataSourceFieldSchema OrderByNone;
        public IList<string> OrderByFields;
        public EntityDataSourceConfigureOrderBy.OrderByStatement SelectedOrderByFields;
    }
}
