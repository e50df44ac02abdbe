/*
 * Maintains the dashboard's visuals list by creating chart, tabular and gauge visuals with default
 * fields, naming them, deleting them and renaming them. AddVisual and DeleteVisual modify
 * Dashboard.Visuals. DeleteVisual also drives the editor form, rebinding it and choosing which
 * visual to select next. SaveTo copies the edited list into a target dashboard.
 */
namespace SelleZo.Sequence.Analytics.Design
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using SelleZo.Sequence.Web.Workflow.Design;

    internal sealed class VisualsEditor : DashboardFeatureEditor
    {
        private IVisualsEditorForm editorForm;

        public VisualsEditor(IVisualsEditorForm editorForm)
            : base(editorForm)
        {
            this.editorForm = editorForm;
        }

        public override void SaveTo(Dashboard reportModel)
        {
            // Clearing first makes the target hold exactly this editor's visuals, in order.
            reportModel.Visuals.Clear();

            foreach (var visual in Dashboard.Visuals)
            {
                reportModel.Visuals.Add(visual);
            }
        }

        internal Guid AddVisual(string commandName)
        {
            Visual visual = null;
            switch (commandName)
            {
                case "AddNewChartVisual":
                    visual = CreateChartVisual();
                    break;
                case "AddNewTabularVisual":
                    visual = this.CreateTabularVisual();
                    break;
                case "AddNewGaugeVisual":
                    visual = this.CreateGaugeVisual();
                    break;
            }

            // The next name is one past the highest numeric suffix among names starting with
            // "visual" in any case; e.g. "Visual1", "visual3" and "Chart" give 3, so the new name
            // is "Visual4".
            var visualNumber = 0;
            if (Dashboard.Visuals.Count > 0)
            {
                var visualNames = Dashboard.Visuals.Where(v => v.Name.ToLower().StartsWith("visual"));
                if (visualNames.Any())
                {
                    visualNumber =
                        visualNames.Select(
                            v =>
                                {
                                    var suffixNumber = 0;
                                    // A non-numeric suffix such as "VisualA" counts as 0.
                                    if (!int.TryParse(v.Name.ToLower().Substring("visual".Length), out suffixNumber))
                                    {
                                        suffixNumber = 0;
                                    }
                                    return suffixNumber;
                                }).Max();
                }
            }

            visual.Name = string.Format("Visual{0}", ++visualNumber);
            this.Dashboard.Visuals.Add(visual);

            return visual.Id;
        }

        internal void DeleteVisual(Guid visualId, Guid? selectedVisualId)
        {
            var visual = Dashboard.Visuals.Single(v => v.Id == visualId);
            // The index is taken before removal so the neighbour can be found after the rebind.
            var visualIndex = this.editorForm.VisualIds.IndexOf(visualId);
            this.Dashboard.Visuals.Remove(visual);
            this.editorForm.Rebind();

            // Selection moves only when the deleted visual was selected and visuals remain. For
            // ids A, B, C, deleting selected A (index 0) leaves B at index 0 and selects it.
            // Deleting selected C (index 2) fails Count > 2 and selects index 1, which is B.
            if (selectedVisualId == visualId && this.editorForm.VisualIds.Count > 0)
            {
                Guid selectTo;
                if (this.editorForm.VisualIds.Count > visualIndex)
                {
                    selectTo = editorForm.VisualIds[visualIndex == this.editorForm.VisualIds.Count ? visualIndex - 1 : visualIndex];
                }
                else
                {
                    selectTo = editorForm.VisualIds[visualIndex == 0 ? visualIndex : visualIndex - 1];
                }
                editorForm.SelectVisual(selectTo);
            }
            else if (this.editorForm.VisualIds.Count == 0)
            {
                // With no visuals left, the form is told to select Guid.Empty.
                editorForm.SelectVisual(Guid.Empty);
            }
        }

        internal void UpdateVisualName(Guid SelectedVisualId, string visualName)
        {
            // Single throws if no visual has this id.
            var visual = Dashboard.Visuals.Single(v => v.Id == SelectedVisualId);
            visual.Name = visualName;
        }

        private Visual CreateChartVisual()
        {
            var visual = new ChartVisual();
            // The series is a count over the first data view column, and the category uses the
            // same column.
            visual.SeriesGroups.Add(new ChartDataField
            {
                DataColumnReference = new DataColumnReference(this.Dashboard.DataView.Columns[0].Id),
                Aggregate = "Count"
            });
            visual.CategoryGroups.Add(new ChartCategoryField
            {
                DataColumnReference = new DataColumnReference(this.Dashboard.DataView.Columns[0].Id),
                DataExpression = string.Empty,
                LabelExpression = "-1"
            });

            return visual;
        }

        private Visual CreateTabularVisual()
        {
            var visual = new TabularVisual();
            // One detail on the first data view column, with the same expressions that
            // OnAddDataFieldLinkButtonClick gives a new detail.
            visual.Details.Add(new ChartCategoryField
            {
                DataColumnReference = new DataColumnReference(this.Dashboard.DataView.Columns[0].Id),
                DataExpression = string.Empty,
                LabelExpression = "-1"
            });

            return visual;
        }

        private Visual CreateGaugeVisual()
        {
            // Geometry is copied from the first entry of GaugeVisualEditor.GuageOptions, and the
            // value is a count over the first data view column.
            var visual = new GaugeVisual
            {
                ChartDataField =
                {
                    DataColumnReference = new DataColumnReference(this.Dashboard.DataView.Columns[0].Id),
                    Aggregate = "Count"
                },
	            StartAngle = GaugeVisualEditor.GuageOptions[0].StartAngle,
	            SweepAngle = GaugeVisualEditor.GuageOptions[0].SweepAngle,
	            Radius = GaugeVisualEditor.GuageOptions[0].Radius,
	            PivotX = GaugeVisualEditor.GuageOptions[0].PivotX,
	            PivotY = GaugeVisualEditor.GuageOptions[0].PivotY,
            };

            return visual;
        }
    }
}
