/*
 * Registers the visuals toolbox provider with ToolboxService under "Sequence.VisualsDesigner" once
 * per process and supplies it with categories and items. Items are built lazily from a fixed list
 * of visual types, filtered by their ToolboxItemAttribute and sorted by display name.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Design.Web.UI.Shell;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.DataStreams.Design
{
    /// <summary>
    /// Checks registered before and after taking the lock, so concurrent first callers register the
    /// provider only once and later calls skip the lock.
    /// </summary>
    internal sealed class VisualsToolboxHelper
    {
        static object lockObject = new object();
        static bool registered;
        internal static void EnsureToolboxRegistered()
        {
            if (!registered)
            {
                lock (lockObject)
                {
                    if (!registered)
                    {
                        ToolboxService.RegisterToolboxService("Sequence.VisualsDesigner", ToolboxService.Create(new VisualsToolboxItemProvider()));
                        registered = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Provides resources for the visuals toolbox in the designer.
    /// </summary>
    public class VisualsToolboxItemProvider : IToolboxItemProvider
    {
        /// <summary>
        /// Gets the <c>Visual</c>s' categories displayed in the toolbox.
        /// </summary>
        public IEnumerable<string> Categories
        {
            get
            {
                // Returns four resource-based category names, as a new array on each read.
                return new[] { Rs.CmColumnBarCharts, Rs.CmLineAreaCharts, Rs.CmPieCharts, Rs.CmOtherCharts };
            }
        }

        /// <summary>
        /// Gets the <c>Visual</c>s displayed in the toolbox.
        /// </summary>
        public IEnumerable<IToolboxItem> Items
        {
            get
            {
                // Built on the first read, then cached for this provider instance.
                EnsureItems();

                return this.items;
            }
        }

        private void EnsureItems()
        {
            if (this.items == null)
            {
                var list = new List<IToolboxItem>();
                foreach (var visualType in GetVisualTypes())
                {
                    var toolboxAttribute = visualType.GetAttribute<ToolboxItemAttribute>();

                    // A type is listed when it has no ToolboxItemAttribute or its attribute names
                    // a non-empty toolbox item type; an attribute with an empty type name hides
                    // it. Its display name is the CLR type name.
                    if (toolboxAttribute == null || !string.IsNullOrEmpty(toolboxAttribute.ToolboxItemTypeName))
                    {
                        list.Add(new VisualToolboxItem(visualType, visualType.Name));
                    }
                }
                this.items = list.OrderBy((vt) =>
                    {
                        return vt.DisplayName;
                    }).ToList();
            }
        }

        private ReadOnlyCollection<Type> GetVisualTypes()
        {
            // The fixed set of 15 visual types that can appear in the toolbox; a new visual type
            // appears only after it is added here.
            var list = new List<Type>()
                {
                    typeof(AreaChartVisual),
                    typeof(BarChartVisual),
                    typeof(BubbleChartVisual),
                    typeof (Column2DChartVisual),
                    typeof(Doughnut2DChartVisual),
                    typeof(FunnelChartVisual),
                    typeof(LineChartVisual),
                    typeof (LineColumnChartVisual),
                    typeof (MultiSeriesColumnChartVisual),
                    typeof (NumberChartVisual),
                    typeof (Pie2DChartVisual),
                    typeof (StackedColumn2DChartVisual),
                    typeof (AngularGaugeVisual),
                    typeof (GridChartVisual),
                    typeof (CompositeChartVisual),
            };
            return list.AsReadOnly();
        }

        /// <summary>
        /// Null until EnsureItems fills it.
        /// </summary>
        IList<IToolboxItem> items;
    }
}
