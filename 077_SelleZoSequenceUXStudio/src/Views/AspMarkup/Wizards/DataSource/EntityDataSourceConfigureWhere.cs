/*
 * Drives the Where page of the data source wizard. It reads the data source's current Where text
 * and parameters into a statement for the view. It then reacts to field and operator picks by
 * choosing which operators to offer and which controls to enable. LoadState is the only member
 * that reads the data source or fills the view with data. SelectWhereField and SelectOperator only
 * set view controls.
 */
using SelleZo.Sequence.Web.UI;
using SelleZo.Sequence.Web.UI.Design;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.UXStudio.Views.AspMarkup.Wizards.DataSource
{
    /// <summary>
    /// Manages the Where wizard page of the EntityDataSourceWizard.
    /// </summary>
    class EntityDataSourceConfigureWhere : IEntityDataSourceConfigureWhere
    {
        IEntityDataSourceConfigureWhereView view;
        EntityDataSource ds;
        EntityDataSourceDesigner designer;
        EntityDataSourceWhereBuilder builder;

        /// <summary>
        /// Takes the data source from the designer's component; if that component is not an
        /// EntityDataSource, the ds field is null.
        /// </summary>
        public EntityDataSourceConfigureWhere(IEntityDataSourceConfigureWhereView view, EntityDataSourceDesigner designer)
        {
            this.view = view;
            this.ds = designer.Component as EntityDataSource;
            this.designer = designer;
            this.builder = new EntityDataSourceWhereBuilder();
        }

        /// <summary>
        /// Binds to the view only and registers itself so the view can forward user picks here.
        /// </summary>
        public EntityDataSourceConfigureWhere(IEntityDataSourceConfigureWhereView view)
        {
            this.view = view;
            this.view.Register(this);
        }


        /// <summary>
        /// Returns false and leaves the view untouched when the data source auto-generates its
        /// where clause or when its Where text cannot be parsed. Only on true does the view receive
        /// the parsed statement and the designer's field list.
        /// </summary>
        public bool LoadState()
        {
            bool parseSuccess = true;

            string whereClause = this.ds.Where;

            // Parsing below still runs, but the result is not passed to the view.
            if (this.ds.AutoGenerateWhereClause)
            {
                parseSuccess = false;
            }

            EntityDataSourceWhereStatement statement;

            // build the where clause from the current datasource
            if (String.IsNullOrEmpty(whereClause))
            {
                statement = new EntityDataSourceWhereStatement();
            }
            else
            {
                // Each parameter is cloned so the statement holds its own copies and edits made
                // through it do not change the data source's WhereParameters collection.
                ParameterCollection clonedParameters = new ParameterCollection();
                foreach (Parameter param in this.ds.WhereParameters)
                {
                    ICloneable cloneable = (ICloneable)param;
                    clonedParameters.Add((Parameter)cloneable.Clone());
                }
                statement = EntityDataSourceWhereBuilder.MakeWhereStatement(whereClause, clonedParameters);
                // A null result means the text could not be turned into a statement; an empty one
                // is used so the statement is never null.
                if (statement == null)
                {
                    statement = new EntityDataSourceWhereStatement();
                    parseSuccess = false;
                }
            }

            if (parseSuccess)
            {
                List<EntityDataSourceWhereField> fields = EntityDataSourceWhereBuilder.GetWhereFields(this.designer);
                this.view.Initialize(statement, fields);
            }

            return parseSuccess;
        }

        /// <summary>
        /// A null field clears both previews, disables the preview, operator and parameter
        /// controls, and leaves an empty operator list. A bool field gets only EQ and NE; any other
        /// type, such as int, gets all six: EQ, NE, GT, GE, LT, LE.
        /// </summary>
        public void SelectWhereField(EntityDataSourceWhereField field)
        {
            List<EntityDataSourceOperators> dataSourceOperators = new List<EntityDataSourceOperators>();

            bool enableOperator = field != null;
            if (enableOperator)
            {
                dataSourceOperators.Add(EntityDataSourceOperators.EQ);
                dataSourceOperators.Add(EntityDataSourceOperators.NE);

                Type dataType = field.Type;
                if (dataType != typeof(bool) && !dataType.IsSubclassOf(typeof(bool)))
                {
                    dataSourceOperators.Add(EntityDataSourceOperators.GT);
                    dataSourceOperators.Add(EntityDataSourceOperators.GE);
                    dataSourceOperators.Add(EntityDataSourceOperators.LT);
                    dataSourceOperators.Add(EntityDataSourceOperators.LE);
                }
            }
            else
            {
                // no field selected, so clear text fields
                this.view.SetWhereExpressionPreview(String.Empty);
                this.view.SetParameterValuePreview(String.Empty);
            }

            // enable or disable the control surfaces
            this.view.SetExpressionPreviewEnabled(enableOperator);
            this.view.SetOperatorsEnabled(enableOperator);
            this.view.SetParametersEnabled(enableOperator);

            this.view.SetOperators(dataSourceOperators);
        }


        /// <summary>
        /// None disables parameter entry and the preview, and any other operator enables both. The
        /// operator list itself is left as it is.
        /// </summary>
        public void SelectOperator(EntityDataSourceOperators selected)
        {
            view.SetParametersEnabled(selected != EntityDataSourceOperators.None);
            view.SetExpressionPreviewEnabled(selected != EntityDataSourceOperators.None);
        }

    }
}
