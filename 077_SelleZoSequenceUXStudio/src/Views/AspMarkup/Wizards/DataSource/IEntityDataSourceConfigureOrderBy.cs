namespace SelleZo.Sequence.UXStudio.Views.AspMarkup.Wizards.DataSource
{
    using System.Collections.Generic;
    using SelleZo.Sequence.Web.UI.Design;

    /// <summary>
    /// Controller side of the order-by wizard step; its view reports back to it through
    /// IEntityDataSourceConfigureOrderByView.
    /// </summary>
    internal interface IEntityDataSourceConfigureOrderBy
    {
        /// <summary>
        /// select the table/schema to enable autogeneration
        /// </summary>
        void SelectTable();

        /// <summary>
        /// load the current state of the configureOrderby view state
        /// </summary>
        /// <returns>true, if order by state changed</returns> 
        bool LoadState();

        /// <summary>
        /// save the current state of the configureOrderby view state
        /// </summary>
        void SaveState();
    }

    /// <summary>
    /// View side of the order-by step; clauseNumber picks which order-by clause row the call
    /// applies to.
    /// </summary>
    internal interface IEntityDataSourceConfigureOrderByView
    {
        /// <summary>
        /// register the view with the control class
        /// </summary>
        /// <param name="configureOrderBy">the control class</param>
        void Register(EntityDataSourceConfigureOrderBy configureOrderBy);

        /// <summary>
        /// enable/disable the order by direction controls
        /// </summary>
        /// <param name="clauseNumber">the orderby clause</param>
        /// <param name="enabled">true, to enable direction controls</param>
        void SetOrderByDirectionEnabled(int clauseNumber, bool enabled);

        /// <summary>
        /// enable/disable the order by field controls
        /// </summary>
        /// <param name="clauseNumber">the orderby clause</param>
        /// <param name="enabled">true, to enable field controls</param>
        void SetOrderByFieldEnabled(int clauseNumber, bool enabled);

        /// <summary>
        /// set the preview statement
        /// </summary>
        void SetPreview(string preview);

        /// <summary>
        /// set the available order by fields
        /// </summary>
        void SetOrderByFields(IList<IEntityDataSourceFieldSchema> fields);

        /// <summary>
        /// set the selected orderby field
        /// </summary>
        /// <param name="clauseNumber">orderby clause</param>
        /// <param name="field">field to select, if null empty selection</param>
        /// <param name="isAsc">true, for ascending order</param>
        void SetSelectedOrderByField(int clauseNumber, IEntityDataSourceFieldSchema field, bool isAsc);
    }
}
