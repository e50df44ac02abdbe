/*
 * Visuals editor form contract: visual ids, selecting a visual by id, and rebinding the form.
 */
using System;
using System.Collections.Generic;

namespace SelleZo.Sequence.Analytics.Design
{
    internal interface IVisualsEditorForm : IDashboardItemForm
    {
        IList<Guid> VisualIds { get; }

        void SelectVisual(Guid selectedVisualId);
        void Rebind();
    }
}
