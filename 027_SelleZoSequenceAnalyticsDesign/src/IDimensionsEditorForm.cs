/*
 * Dimensions editor form contract: it holds dimension and data column id lists and an optional
 * selected dimension, and it can select or edit by id and refill the lists.
 */
using System;
using System.Collections.Generic;

namespace SelleZo.Sequence.Analytics.Design
{
    internal interface IDimensionsEditorForm : IDashboardItemForm
    {
        IList<Guid> Dimensions { get; }
        IList<Guid> DataColumns { get; }

        Guid? SelectedDimensionId { get; }

        void SelectDataColumn(Guid dataColumnId);
        void SelectDimension(Guid dimensionId);

        void EditDimension(Guid dimensionId);

        void PopulateLists();
    }
}
