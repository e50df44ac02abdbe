namespace SelleZo.Sequence.DataStreams
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Rs {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Rs() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("SelleZo.Sequence.DataStreams.Rs", typeof(Rs).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Advanced Tile Chart.
        /// </summary>
        internal static string CmAdvancedTileChartVisual {
            get {
                return ResourceManager.GetString("CmAdvancedTileChartVisual", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Advance Tile Chart.
        /// </summary>
        internal static string CmAdvanceTileChart {
            get {
                return ResourceManager.GetString("CmAdvanceTileChart", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Angular Gauge Chart.
        /// </summary>
        internal static string CmAngularGaugeChart {
            get {
                return ResourceManager.GetString("CmAngularGaugeChart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Angular Gauge Chart.
        /// </summary>
        internal static string CmAngularGaugeChartVisual {
            get {
                return ResourceManager.GetString("CmAngularGaugeChartVisual", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Area Chart.
        /// </summary>
        internal static string CmAreaChart {
            get {
                return ResourceManager.GetString("CmAreaChart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Area Chart.
        /// </summary>
        internal static string CmAreaChartVisual {
            get {
                return ResourceManager.GetString("CmAreaChartVisual", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Bar Chart.
        /// </summary>
        internal static string CmBarChart {
            get {
                return ResourceManager.GetString("CmBarChart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Bar Chart.
        /// </summary>
        internal static string CmBarChartVisual {
            get {
                return ResourceManager.GetString("CmBarChartVisual", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Bubble Chart.
        /// </summary>
        internal static string CmBubbleChart {
            get {
                return ResourceManager.GetString("CmBubbleChart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Bubble Chart.
        /// </summary>
        internal static string CmBubbleChartVisual {
            get {
                return ResourceManager.GetString("CmBubbleChartVisual", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Column 2D Chart.
        /// </summary>
        internal static string CmColumn2DChart {
            get {
                return ResourceManager.GetString("CmColumn2DChart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Column 2D Chart.
        /// </summary>
        internal static string CmColumn2DChartVisual {
            get {
                return ResourceManager.GetString("CmColumn2DChartVisual", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Column &amp; Bar Charts.
        /// </summary>
        internal static string CmColumnBarCharts {
            get {
                return ResourceManager.GetString("CmColumnBarCharts", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to General.
        /// </summary>
        internal static string CmDataStreamAuthorizedActionsGeneralCategory {
            get {
                return ResourceManager.GetString("CmDataStreamAuthorizedActionsGeneralCategory", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Has access to read this DataStream&apos;s properties and the subordinate permissions.
        /// </summary>
        internal static string CmDataStreamAuthorizedActionsReadDescription {
            get {
                return ResourceManager.GetString("CmDataStreamAuthorizedActionsReadDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Read.
        /// </summary>
        internal static string CmDataStreamAuthorizedActionsReadDisplayName {
            get {
                return ResourceManager.GetString("CmDataStreamAuthorizedActionsReadDisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Doughnut 2D Chart.
        /// </summary>
        internal static string CmDoughnut2DChart {
            get {
                return ResourceManager.GetString("CmDoughnut2DChart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Doughnut 2D Chart.
        /// </summary>
        internal static string CmDoughnut2DChartVisual {
            get {
                return ResourceManager.GetString("CmDoughnut2DChartVisual", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Funnel Chart.
        /// </summary>
        internal static string CmFunnelChart {
            get {
                return ResourceManager.GetString("CmFunnelChart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Funnel Chart.
        /// </summary>
        internal static string CmFunnelChartVisual {
            get {
                return ResourceManager.GetString("CmFunnelChartVisual", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Grid Chart.
        /// </summary>
        internal static string CmGridChart {
            get {
                return ResourceManager.GetString("CmGridChart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Grid Chart.
        /// </summary>
        internal static string CmGridChartVisual {
            get {
                return ResourceManager.GetString("CmGridChartVisual", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Line &amp; Area Charts.
        /// </summary>
        internal static string CmLineAreaCharts {
            get {
                return ResourceManager.GetString("CmLineAreaCharts", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Line Chart.
        /// </summary>
        internal static string CmLineChart {
            get {
                return ResourceManager.GetString("CmLineChart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Line Chart.
        /// </summary>
        internal static string CmLineChartVisual {
            get {
                return ResourceManager.GetString("CmLineChartVisual", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Line Column Chart.
        /// </summary>
        internal static string CmLineColumnChart {
            get {
                return ResourceManager.GetString("CmLineColumnChart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Line-Column Chart.
        /// </summary>
        internal static string CmLineColumnChartVisual {
            get {
                return ResourceManager.GetString("CmLineColumnChartVisual", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Multi-Series Column Chart.
        /// </summary>
        internal static string CmMultiSeriesColumnChart {
            get {
                return ResourceManager.GetString("CmMultiSeriesColumnChart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Multi-Series Column Chart.
        /// </summary>
        internal static string CmMultiSeriesColumnChartVisual {
            get {
                return ResourceManager.GetString("CmMultiSeriesColumnChartVisual", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Number Chart.
        /// </summary>
        internal static string CmNumberChart {
            get {
                return ResourceManager.GetString("CmNumberChart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Number Chart.
        /// </summary>
        internal static string CmNumberChartVisual {
            get {
                return ResourceManager.GetString("CmNumberChartVisual", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Other Charts.
        /// </summary>
        internal static string CmOtherCharts {
            get {
                return ResourceManager.GetString("CmOtherCharts", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pie 2D Chart.
        /// </summary>
        internal static string CmPie2DChart {
            get {
                return ResourceManager.GetString("CmPie2DChart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pie 2D Chart.
        /// </summary>
        internal static string CmPie2DChartVisual {
            get {
                return ResourceManager.GetString("CmPie2DChartVisual", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pie &amp; Doughnut Charts.
        /// </summary>
        internal static string CmPieCharts {
            get {
                return ResourceManager.GetString("CmPieCharts", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Stacked Column 2D Chart.
        /// </summary>
        internal static string CmStackedColumn2DChart {
            get {
                return ResourceManager.GetString("CmStackedColumn2DChart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Stacked Column 2D Chart.
        /// </summary>
        internal static string CmStackedColumn2DChartVisual {
            get {
                return ResourceManager.GetString("CmStackedColumn2DChartVisual", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Visuals.
        /// </summary>
        internal static string CmVisualsCategory {
            get {
                return ResourceManager.GetString("CmVisualsCategory", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Request requires authenticated user..
        /// </summary>
        internal static string ErrorAuthenticatedUserExpected {
            get {
                return ResourceManager.GetString("ErrorAuthenticatedUserExpected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Dashboard name is required..
        /// </summary>
        internal static string ErrorDashboardNameIsRequired {
            get {
                return ResourceManager.GetString("ErrorDashboardNameIsRequired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Dasboard was not found..
        /// </summary>
        internal static string ErrorDashboardNotFound {
            get {
                return ResourceManager.GetString("ErrorDashboardNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to DataView name is required..
        /// </summary>
        internal static string ErrorDataViewNameIsRequired {
            get {
                return ResourceManager.GetString("ErrorDataViewNameIsRequired", resourceCulture);
            }
        }
        
        /// <summary>
        /// Looks up a localized string similar to DataView was not found..
        /// </summary>
        internal static string ErrorDataViewNotFound {
            get {
                return ResourceManager.GetString("ErrorDataViewNotFound", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Internal server error..
        /// </summary>
        internal static string ErrorInternalServerError {
            get {
                return ResourceManager.GetString("ErrorInternalServerError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No request handler is configured for this request type..
        /// </summary>
        internal static string ErrorNoRequestHandlerForRequest {
            get {
                return ResourceManager.GetString("ErrorNoRequestHandlerForRequest", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Request requires permissions..
        /// </summary>
        internal static string ErrorPermissionsExpected {
            get {
                return ResourceManager.GetString("ErrorPermissionsExpected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cannot create an edit context for a not persisted data stream..
        /// </summary>
        internal static string ExCannotCreateEditContextForNotPersistedDataStream {
            get {
                return ResourceManager.GetString("ExCannotCreateEditContextForNotPersistedDataStream", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cannot create an edit context for a process element of type {0}..
        /// </summary>
        internal static string ExCannotCreateEditContextForWorkflowElementType {
            get {
                return ResourceManager.GetString("ExCannotCreateEditContextForWorkflowElementType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cannot delete a not persisted data stream..
        /// </summary>
        internal static string ExCannotDeleteNotPersistedDataStream {
            get {
                return ResourceManager.GetString("ExCannotDeleteNotPersistedDataStream", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cannot duplicate not persisted data stream..
        /// </summary>
        internal static string ExCannotDuplicateNotPersistedDataStream {
            get {
                return ResourceManager.GetString("ExCannotDuplicateNotPersistedDataStream", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The underlying data source does not support OrderBy when AutoGenerateOrderByClause is true.
        /// </summary>
        internal static string ExDataSourceDoesNotSupportOrderByWhenAutoGenerateOrderByClauseIsTrue {
            get {
                return ResourceManager.GetString("ExDataSourceDoesNotSupportOrderByWhenAutoGenerateOrderByClauseIsTrue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The underlying data source does not support Where clause when AutoGenerateWhereClause is true.
        /// </summary>
        internal static string ExDataSourceDoesNotSupportWhereWhenAutoGenerateWhereClauseIsTrue {
            get {
                return ResourceManager.GetString("ExDataSourceDoesNotSupportWhereWhenAutoGenerateWhereClauseIsTrue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A DataStream with same name already exists..
        /// </summary>
        internal static string ExDataStreamAlreadyExists {
            get {
                return ResourceManager.GetString("ExDataStreamAlreadyExists", resourceCulture);
            }
        }
    }
}
