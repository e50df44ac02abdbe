namespace SelleZo.Sequence.DataStreams.ComponentModel
{
    /// <summary>
    /// The class is static and internal and has only const members, so nothing is created or
    /// initialized at run time. The C# compiler copies each value into every place that uses it, so
    /// a changed string takes effect only where the using code is recompiled.
    /// </summary>
    internal static class Cm
    {
        /// <summary>
        /// Web designers: these six names sit in the Design.Web.Visuals and Design.Web namespaces,
        /// as each string shows. Each constant's identifier matches the simple type name in its
        /// string. Only the string matters when the name is resolved, so renaming a designer type
        /// means updating the text, not just the identifier.
        /// </summary>
        internal const string VisualWebDesigner = "SelleZo.Sequence.DataStreams.Design.Web.Visuals.VisualWebDesigner, SelleZo.Sequence.DataStreams.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
        internal const string CompositeVisualWebDesigner = "SelleZo.Sequence.DataStreams.Design.Web.Visuals.CompositeVisualWebDesigner, SelleZo.Sequence.DataStreams.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
        internal const string DashboardWebDesigner = "SelleZo.Sequence.DataStreams.Design.Web.DashboardWebDesigner, SelleZo.Sequence.DataStreams.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
        internal const string DataStreamWebDesigner = "SelleZo.Sequence.DataStreams.Design.Web.DataStreamWebDesigner, SelleZo.Sequence.DataStreams.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
        internal const string DataStreamWebRootDesigner = "SelleZo.Sequence.DataStreams.Design.Web.DataStreamWebRootDesigner, SelleZo.Sequence.DataStreams.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
        internal const string DataStreamEntityDataModelWebDesigner = "SelleZo.Sequence.DataStreams.Design.Web.DataStreamEntityDataModelWebDesigner, SelleZo.Sequence.DataStreams.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
        /// <summary>
        /// Translator designers, five in a row, all in Design.Web.Visuals. Only the type name
        /// segment differs between them, for example TableToLabelValueDataTranslatorDesigner
        /// against RowToLabelValueDataTranslatorDesigner. The namespace, assembly, version, culture
        /// and token parts are identical.
        /// </summary>
        internal const string TableToLabelValueDataTranslatorDesigner = "SelleZo.Sequence.DataStreams.Design.Web.Visuals.TableToLabelValueDataTranslatorDesigner, SelleZo.Sequence.DataStreams.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
        internal const string RowToLabelValueDataTranslatorDesigner = "SelleZo.Sequence.DataStreams.Design.Web.Visuals.RowToLabelValueDataTranslatorDesigner, SelleZo.Sequence.DataStreams.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
        internal const string GridDataTranslatorDesigner = "SelleZo.Sequence.DataStreams.Design.Web.Visuals.GridDataTranslatorDesigner, SelleZo.Sequence.DataStreams.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
        internal const string TableToMultiSeriesTranslatorDesigner = "SelleZo.Sequence.DataStreams.Design.Web.Visuals.TableToMultiSeriesTranslatorDesigner, SelleZo.Sequence.DataStreams.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
        internal const string ScalarTranslatorDesigner = "SelleZo.Sequence.DataStreams.Design.Web.Visuals.ScalarTranslatorDesigner, SelleZo.Sequence.DataStreams.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
        /// <summary>
        /// Formatter designers, eight in a row, also in Design.Web.Visuals. Each string must stay
        /// exact, character for character. The compiler does not check that the namespace, type,
        /// version or token inside it exist, so a typo surfaces only when the name is resolved.
        /// </summary>
        internal const string LineColumnBarVisualFormatterDesigner = "SelleZo.Sequence.DataStreams.Design.Web.Visuals.LineColumnBarVisualFormatterDesigner, SelleZo.Sequence.DataStreams.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
        internal const string MultiSeriesVisualFormatterDesigner = "SelleZo.Sequence.DataStreams.Design.Web.Visuals.MultiSeriesVisualFormatterDesigner, SelleZo.Sequence.DataStreams.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
        internal const string CircularVisualFormatterDesigner = "SelleZo.Sequence.DataStreams.Design.Web.Visuals.CircularVisualFormatterDesigner, SelleZo.Sequence.DataStreams.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
        internal const string GaugeVisualFormatterDesigner = "SelleZo.Sequence.DataStreams.Design.Web.Visuals.GaugeVisualFormatterDesigner, SelleZo.Sequence.DataStreams.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
        internal const string NumberVisualFormatterDesigner = "SelleZo.Sequence.DataStreams.Design.Web.Visuals.NumberVisualFormatterDesigner, SelleZo.Sequence.DataStreams.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
        internal const string GridVisualFormatterDesigner = "SelleZo.Sequence.DataStreams.Design.Web.Visuals.GridVisualFormatterDesigner, SelleZo.Sequence.DataStreams.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
        internal const string StandardVisualFormatterDesigner = "SelleZo.Sequence.DataStreams.Design.Web.Visuals.StandardVisualFormatterDesigner, SelleZo.Sequence.DataStreams.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
        internal const string CombinationVisualFormatterDesigner = "SelleZo.Sequence.DataStreams.Design.Web.Visuals.CombinationVisualFormatterDesigner, SelleZo.Sequence.DataStreams.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
        /// <summary>
        /// This is the only entry from the Design.Web.Filters namespace and the only one whose type
        /// name ends in WebUITypeEditor.
        /// </summary>
        internal const string NumericFilterNumberTypeWebUITypeEditor = "SelleZo.Sequence.DataStreams.Design.Web.Filters.NumericFilterNumberTypeWebUITypeEditor, SelleZo.Sequence.DataStreams.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
        /// <summary>
        /// From here on every name is in the Design.Runtime namespace. Identifiers ending in
        /// BaseType name an I-prefixed type, here IDesigntimeRequestHandlerFactory, so the
        /// identifier and the simple type name differ. When tracing a use, search for the type name
        /// inside the string rather than for the constant's identifier.
        /// </summary>
        internal const string DesigntimeRequestHandlerFactoryBaseType = "SelleZo.Sequence.DataStreams.Design.Runtime.IDesigntimeRequestHandlerFactory, SelleZo.Sequence.DataStreams.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
        /// <summary>
        /// Three factory names follow, each matching its identifier: the dashboard handler factory,
        /// the data handler factory and the entity data model request handler factory.
        /// </summary>
        internal const string DesigntimeDashboardHandlerFactory = "SelleZo.Sequence.DataStreams.Design.Runtime.DesigntimeDashboardHandlerFactory, SelleZo.Sequence.DataStreams.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
        internal const string DesigntimeDataHandlerFactory = "SelleZo.Sequence.DataStreams.Design.Runtime.DesigntimeDataHandlerFactory, SelleZo.Sequence.DataStreams.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
        internal const string DesigntimeEntityDataModelRequestHandlerFactory = "SelleZo.Sequence.DataStreams.Design.Runtime.DesigntimeEntityDataModelRequestHandlerFactory, SelleZo.Sequence.DataStreams.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
        /// <summary>
        /// Dashboard and visual binding base types. As with the factory base type, the strings name
        /// I-prefixed types while the identifiers end in BaseType.
        /// </summary>
        internal const string DesigntimeDashboardBindingBaseType = "SelleZo.Sequence.DataStreams.Design.Runtime.IDesigntimeDashboardBinding, SelleZo.Sequence.DataStreams.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
        internal const string DesigntimeVisualBindingBaseType = "SelleZo.Sequence.DataStreams.Design.Runtime.IDesigntimeVisualBinding, SelleZo.Sequence.DataStreams.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
        /// <summary>
        /// Design-time binding names for the dashboard and for five visual kinds: chart, number,
        /// gauge, composite and grid.
        /// </summary>
        internal const string DesigntimeDashboardBinding = "SelleZo.Sequence.DataStreams.Design.Runtime.DesigntimeDashboardBinding, SelleZo.Sequence.DataStreams.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
        internal const string DesigntimeChartVisualBinding = "SelleZo.Sequence.DataStreams.Design.Runtime.DesigntimeChartVisualBinding, SelleZo.Sequence.DataStreams.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
        internal const string DesigntimeNumberVisualBinding = "SelleZo.Sequence.DataStreams.Design.Runtime.DesigntimeNumberVisualBinding, SelleZo.Sequence.DataStreams.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
        internal const string DesigntimeGaugeVisualBinding = "SelleZo.Sequence.DataStreams.Design.Runtime.DesigntimeGaugeVisualBinding, SelleZo.Sequence.DataStreams.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
        internal const string DesigntimeCompositeVisualBinding = "SelleZo.Sequence.DataStreams.Design.Runtime.DesigntimeCompositeVisualBinding, SelleZo.Sequence.DataStreams.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
        internal const string DesigntimeGridVisualBinding = "SelleZo.Sequence.DataStreams.Design.Runtime.DesigntimeGridVisualBinding, SelleZo.Sequence.DataStreams.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
        /// <summary>
        /// Translator bindings: one BaseType entry naming IDesigntimeTranslatorBinding, then four
        /// binding names whose identifiers match their type names.
        /// </summary>
        internal const string DesigntimeTranslatorBindingBaseType = "SelleZo.Sequence.DataStreams.Design.Runtime.IDesigntimeTranslatorBinding, SelleZo.Sequence.DataStreams.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
        internal const string DesigntimeTableToLabelValueDataTranslatorBinding = "SelleZo.Sequence.DataStreams.Design.Runtime.DesigntimeTableToLabelValueDataTranslatorBinding, SelleZo.Sequence.DataStreams.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
        internal const string DesigntimeTableToMultiSeriesTranslatorBinding = "SelleZo.Sequence.DataStreams.Design.Runtime.DesigntimeTableToMultiSeriesTranslatorBinding, SelleZo.Sequence.DataStreams.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
        internal const string DesigntimeScalarTranslatorBinding = "SelleZo.Sequence.DataStreams.Design.Runtime.DesigntimeScalarTranslatorBinding, SelleZo.Sequence.DataStreams.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
        internal const string DesigntimeRowToLabelValueDataTranslatorBinding = "SelleZo.Sequence.DataStreams.Design.Runtime.DesigntimeRowToLabelValueDataTranslatorBinding, SelleZo.Sequence.DataStreams.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
        internal const string DesigntimeGridDataTranslatorBinding = "SelleZo.Sequence.DataStreams.Design.Runtime.DesigntimeGridDataTranslatorBinding, SelleZo.Sequence.DataStreams.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
        /// <summary>
        /// Formatter bindings start with an identifier ending in Base rather than BaseType, which
        /// still names the I-prefixed IDesigntimeVisualFormatterBinding. The six names after it
        /// cover circular, line-column-bar, multi-series, gauge, number and grid formatter
        /// bindings.
        /// </summary>
        internal const string DesigntimeVisualFormatterBindingBase = "SelleZo.Sequence.DataStreams.Design.Runtime.IDesigntimeVisualFormatterBinding, SelleZo.Sequence.DataStreams.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
        internal const string DesigntimeCircularVisualFormatterBinding = "SelleZo.Sequence.DataStreams.Design.Runtime.DesigntimeCircularVisualFormatterBinding, SelleZo.Sequence.DataStreams.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
        internal const string DesigntimeLineColumnBarFormatterBinding = "SelleZo.Sequence.DataStreams.Design.Runtime.DesigntimeLineColumnBarFormatterBinding, SelleZo.Sequence.DataStreams.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
        internal const string DesigntimeMultiSeriesFormatterBinding = "SelleZo.Sequence.DataStreams.Design.Runtime.DesigntimeMultiSeriesFormatterBinding, SelleZo.Sequence.DataStreams.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
        internal const string DesigntimeGaugeVisualFormatterBinding = "SelleZo.Sequence.DataStreams.Design.Runtime.DesigntimeGaugeVisualFormatterBinding, SelleZo.Sequence.DataStreams.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
        internal const string DesigntimeNumberVisualFormatterBinding = "SelleZo.Sequence.DataStreams.Design.Runtime.DesigntimeNumberVisualFormatterBinding, SelleZo.Sequence.DataStreams.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
        internal const string DesigntimeGridVisualFormatterBinding = "SelleZo.Sequence.DataStreams.Design.Runtime.DesigntimeGridVisualFormatterBinding, SelleZo.Sequence.DataStreams.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
    }
}
