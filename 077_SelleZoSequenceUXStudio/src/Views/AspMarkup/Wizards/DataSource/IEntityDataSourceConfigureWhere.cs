/*
 * Pairs a where-clause presenter, which handles field and operator choices, with the view it
 * drives. The view exposes the statement, the field list and the current field, and accepts
 * enable, preview and list updates. The view's Register links it to the presenter, and Initialize
 * hands it the statement and its fields.
 */
namespace SelleZo.Sequence.UXStudio.Views.AspMarkup.Wizards.DataSource
{
    using System.Collections.Generic;

    internal interface IEntityDataSourceConfigureWhere
    {
        /// <summary>
        /// load the current state of the configureWhere view state
        /// </summary>
        /// <returns>true, if where field state changed</returns> 
        bool LoadState();

        void SelectWhereField(EntityDataSourceWhereField field);
        void SelectOperator(EntityDataSourceOperators selected);
    }

    internal interface IEntityDataSourceConfigureWhereView
    {
        EntityDataSourceWhereStatement WhereStatement { get; }
        List<EntityDataSourceWhereField> WhereFields { get; }
        EntityDataSourceWhereField CurrentField { get; }

        void SetExpressionPreviewEnabled(bool enabled);
        void SetWhereExpressionPreview(string preview);
        void SetParameterValuePreview(string preview);

        void SetParametersEnabled(bool enabled);
        /// <summary>
        /// Takes field names as strings, while WhereFields exposes EntityDataSourceWhereField
        /// objects.
        /// </summary>
        void SetWhereFields(List<string> whereFields);
        void SetOperators(List<EntityDataSourceOperators> operators);
        void SetOperatorsEnabled(bool enabled);

        void SetParameterEditorToShow(bool show);

        void Register(IEntityDataSourceConfigureWhere configure);
        void Initialize(EntityDataSourceWhereStatement whereStatement, List<EntityDataSourceWhereField> whereFields);
    }
}
