/*
 * Holds the names of the request parameters that design-time code uses to pass values to handlers
 * and content writers. Each name is a fixed string that starts with "__DS_".
 */
using System.ServiceModel.Activation;
using System.Web.Security;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.DataStreams.Design.Contracts;
using SelleZo.Sequence.DataStreams.Runtime;
using SelleZo.Sequence.Web;
using SelleZo.Sequence.Design.Designers;
using SelleZo.Sequence.Data.Modeling.Design;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Web.Client.Controls.Renderers;
using SelleZo.Sequence.Web.Client.ViewModels.Dashboard;
using SelleZo.Sequence.Web.JobTitles;
using SelleZo.Sequence.Web.Management;
using SelleZo.Sequence.Web.Panels.Primitives;
using SelleZo.Sequence.Web.Primitives;
using SelleZo.Sequence.Web.Utility;

namespace SelleZo.Sequence.DataStreams.Design.Runtime
{
    public class DataStreamDesigntimeParameterKeys
    {
        public static readonly string LoadDesigntimeConfiguration = "__DS_DesigntimeConfiguration";
        public static readonly string VisualDesignerConfiguration = "__DS_VisualDesignerConfiguration";
        /// <summary>
        /// Read by the chart visual binding's designer content. When present, its value replaces
        /// the visual's own data view id.
        /// </summary>
        public static readonly string DataViewIdParameterName = "__DS_Design_DataViewId";
        /// <summary>
        /// Read by the same content. A non-empty value is written as raw JSON in place of the
        /// translator binding's output.
        /// </summary>
        public static readonly string TranslatorParameterName = "__DS_Design_Translator";
        public static readonly string FormatParameterName = "__DS_Design_Format";
        public static readonly string QueryNameParameterName = "__DS_Design_QueryName";
        public static readonly string KpiIdParameterName = "__DS_Design_KpiId";
    }
}
