/*
 * Keeps the dashboard's dimensions in step with the editing form. Adding, removing or replacing a
 * dimension changes the base editor's Dashboard, then asks the form to rebuild its lists and
 * restores a selection by list position. The constructor subscribes to data column events, so
 * deleting a column that a dimension still uses is refused, and a changed column list redraws the
 * form without losing the selected dimension. SaveTo copies the dimension list into a target
 * dashboard.
 */
#region Using Directives

using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Data;

using SelleZo.Sequence;
using SelleZo.Sequence.Logging;
using SelleZo.Sequence.Extensions;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Design;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Analytics;
using SelleZo.Sequence.Analytics.Publishing;

#endregion

namespace SelleZo.Sequence.Analytics.Design
{
    sealed class DimensionsEditor : DashboardFeatureEditor
    {
        IDimensionsEditorForm form;
        
        public DimensionsEditor(IDimensionsEditorForm form)
            : base(form)
        {
            this.form = form;

            // The observer is optional; without it neither subscription is made.
            var observer = (IDashboardObserver)form.GetService(typeof(IDashboardObserver));
            if (observer != null)
            {
                observer.SubscribeToDataColumnsDeletion(OnDataColumnCollectionChanging);
                observer.SubscribeToDataColumnsChanged(OnDataColumnCollectionChanged);
            }
        }

        public override void SaveTo(Dashboard reportModel)
        {
            // The target's list is emptied first so that it holds only the edited dimensions, in
            // the same order.
            reportModel.Dimensions.Clear();
            foreach (Dimension dimension in Dashboard.Dimensions)
            {
                reportModel.Dimensions.Add(dimension);
            }
        }

        internal void RemoveDimension(Guid dimensionId)
        {
            Dimension suppr = Dashboard.Dimensions.Single(d => d.Id == dimensionId);
            Guid dataColumnId = suppr.DataColumnReference.DataColumn.Id;
            // The position is read before removal so that a neighbour can be selected afterwards.
            int index = form.Dimensions.IndexOf(suppr.Id);

            Dashboard.Dimensions.Remove(suppr);
            form.PopulateLists();
            // The column that the removed dimension used is selected in the column list.
            form.SelectDataColumn(dataColumnId);

            // Example: removing the third of three dimensions leaves two, so index 2 is out of
            // range and index 1, the new last one, is selected; removing a middle dimension
            // selects the one that moved into its place. With no dimensions left, the editor gets
            // Guid.Empty.
            if (form.Dimensions.Count > 0)
            {
                var selectedDimensionId = form.Dimensions.Count > index ? form.Dimensions[index] : form.Dimensions[index - 1];
                form.SelectDimension(selectedDimensionId);
                form.EditDimension(selectedDimensionId);
            }
            else
            {
                form.EditDimension(Guid.Empty);
            }
        }

        internal void AddDimension(Guid dataColumnId)
        {
            int dataColumnIndex = form.DataColumns.IndexOf(dataColumnId);

            // Each new dimension starts as an ExplicitDimension that references the chosen column,
            // and its caption is copied from the column name.
            Dimension dimension = new ExplicitDimension() { DataColumnReference = new DataColumnReference(dataColumnId) };
            Dashboard.Dimensions.Add(dimension);
            dimension.Caption = dimension.DataColumnReference.DataColumn.Name;
            form.PopulateLists();

            // An existing selection is kept; the new dimension is selected only when nothing was
            // selected.
            if (!form.SelectedDimensionId.HasValue)
            {
                form.SelectDimension(dimension.Id);
                form.EditDimension(dimension.Id);
            }

            if (form.DataColumns.Count > 0)
            {
                // Selects a column near the old position: if the rebuilt list is still longer than
                // the old index, that index is used, otherwise the entry before it. Example: with
                // an old index of 2 and a list that now holds two columns, index 1 is selected.
                Guid selectedDataColumnId = form.DataColumns.Count > dataColumnIndex ? form.DataColumns[dataColumnIndex == form.DataColumns.Count ? dataColumnIndex - 1 : dataColumnIndex] : form.DataColumns[dataColumnIndex == 0 ? dataColumnIndex : dataColumnIndex - 1];
                form.SelectDataColumn(selectedDataColumnId);
            }
        }

        internal void ReplaceSelectedDimension(Dimension newDimension)
        {
            Dimension dim = Dashboard.Dimensions.Single(d => d.Id == form.SelectedDimensionId);
            // The replacement keeps the old dimension's column reference, but it is added at the
            // end of the list, not in the old position.
            newDimension.DataColumnReference = dim.DataColumnReference;
            Dashboard.Dimensions.Remove(dim);

            Dashboard.Dimensions.Add(newDimension);
            form.PopulateLists();
            form.SelectDimension(newDimension.Id);
        }

        void OnDataColumnCollectionChanging(IList<WorkflowElement> workflowElements)
        {
            // Throws when any dimension references one of the columns being deleted;
            // DataColumnsEditor.DeleteDataColumn catches this exception type and shows its
            // message.
            if (Dashboard.Dimensions.Any(dim => workflowElements.Cast<DataColumn>().Select(dc => dc.Id).Contains(dim.DataColumnReference.ToId)))
            {
                throw new DataColumnReferencedException("The column being deleted is currently in use");
            }
        }

        void OnDataColumnCollectionChanged()
        {
            // The selected id is saved before PopulateLists so that it can be selected again after
            // the lists are rebuilt.
            Guid? dimensionId = null;
            if (form.SelectedDimensionId.HasValue)
            {
                dimensionId = form.SelectedDimensionId;
            }
            form.PopulateLists();
            if(dimensionId.HasValue)
            {
                form.SelectDimension(dimensionId.Value);
            }
        }
    }
}
