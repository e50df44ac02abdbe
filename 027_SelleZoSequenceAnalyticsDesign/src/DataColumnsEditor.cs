/*
 * Manages the data columns of the dashboard being edited. It adds, removes, renames, re-captions
 * and hides columns on the base editor's Dashboard, and SaveTo copies the resulting column list
 * into a target dashboard. The column collection refuses changes by throwing
 * DataColumnReferencedException or DuplicateDataColumnExpressionException. Each method catches its
 * exception and shows a message through the form's IUIService instead of letting the exception
 * escape.
 */
#region Using Directives

using System;
using System.Linq;
using System.Collections.Generic;
using System.Xml.Serialization;

using SelleZo.Sequence;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Extensions;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Design;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Database;
using SelleZo.Sequence.Analytics;
using SelleZo.Sequence.Analytics.Publishing;
using SelleZo.Sequence.Analytics.Publishing.Wcf;
using SelleZo.Sequence.Analytics.Chart;

#endregion

namespace SelleZo.Sequence.Analytics.Design
{
    sealed class DataColumnsEditor : DashboardFeatureEditor
    {
        /// <summary>
        /// Kept so that IUIService can be looked up when a column operation is refused.
        /// </summary>
        IDashboardItemForm dataColumnForm;

        public DataColumnsEditor(IDashboardItemForm form)
            : base(form)
        {
            dataColumnForm = form;
        }

        public override void SaveTo(Dashboard dashboard)
        {
            // The target's list is emptied first so that it ends up holding only the edited
            // columns, in the same order.
            dashboard.DataView.Columns.Clear();

            foreach (DataColumn dataColumn in Dashboard.DataView.Columns)
            {
                dashboard.DataView.Columns.Add(dataColumn);
            }
        }

        internal void DeleteDataColumn(Guid dataColumnId)
        {
            // DimensionsEditor.OnDataColumnCollectionChanging throws DataColumnReferencedException
            // when a dimension still points at a column being deleted; the catch below turns that
            // refusal into a message for the user.
            DataColumn dataColumn = Dashboard.DataView.Columns.SingleOrDefault(c => c.Id == dataColumnId);

            try
            {
                Dashboard.DataView.Columns.Remove(dataColumn);
            }
            catch (DataColumnReferencedException e)
            {
                ((IUIService)dataColumnForm.GetService(typeof(IUIService))).ShowMessage(e.Message);
            }
        }

        /// <summary>
        /// Returns true only when Add succeeded; a column whose expression duplicates an existing
        /// one is refused with a message and the method returns false.
        /// </summary>
        internal bool AddDataColumn(DataColumn dataColumn)
        {
            bool result = false;

            try
            {
                Dashboard.DataView.Columns.Add(dataColumn);
                result = true;
            }
            catch (DuplicateDataColumnExpressionException)
            {
                ((IUIService)dataColumnForm.GetService(typeof(IUIService))).ShowMessage("A Data Column from the same source already exists. Data Column not added");
            }

            return result;
        }

        internal void UpdateDataColumn(Guid dataColumnId, string name, string caption)
        {
            try
            {
                DataColumn dataColumn = Dashboard.DataView.Columns.SingleOrDefault(c => c.Id == dataColumnId);

                // Only changed values are assigned, so an unchanged name or caption never goes
                // through its setter.
                if (dataColumn.Name != name)
                {
                    dataColumn.Name = name;
                }               
                if (dataColumn.Caption != caption)
                {
                    dataColumn.Caption = caption;
                }	
            }
            catch (DataColumnReferencedException e)
            {
                ((IUIService)dataColumnForm.GetService(typeof(IUIService))).ShowMessage(e.Message);
            }
        }

        internal void UpdateDataColumnVisibility(Guid dataColumnId, bool visible)
        {
            try
            {
                // Single throws if no column has this id; only DataColumnReferencedException is
                // caught here.
                Dashboard.DataView.Columns.Single(dc => dc.Id == dataColumnId).Visible = visible;
            }
            catch (DataColumnReferencedException e)
            {
                ((IUIService)dataColumnForm.GetService(typeof(IUIService))).ShowMessage(e.Message);
            }
        }
    }
}
