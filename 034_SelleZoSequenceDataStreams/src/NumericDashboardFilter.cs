/*
 * Dashboard filter registered as Numeric in the Number category. It keeps the base class's single
 * parameter named after the filter. NumericType selects the number type, is Int32 while unset, and
 * is edited through the web type editor named in its attribute.
 */
using System;
using SelleZo.Sequence.DataStreams.ComponentModel;
using System.ComponentModel;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.DataStreams.Runtime;
using SelleZo.Sequence.Data.Modeling;

namespace SelleZo.Sequence.DataStreams
{
    [Serializable]
    [ComponentController(typeof(NumericDashboardFilterBinding), typeof(IDashboardFilterBinding))]
    [DashboardFilterMetadata("Numeric", "Number")]
    public class NumericDashboardFilter : DashboardFilter
    {
        [Editor("SelleZo.Sequence.DataStreams.Design.Web.Filters.NumericFilterNumberTypeWebUITypeEditor, SelleZo.Sequence.DataStreams.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1",
            typeof(IWebUITypeEditor))]
        [Required]
        public EntityTypeKind NumericType { get { return Get<EntityTypeKind>("NumericType", EntityTypeKind.Int32); } set { Set<EntityTypeKind>("NumericType", value); } }
    }
}
