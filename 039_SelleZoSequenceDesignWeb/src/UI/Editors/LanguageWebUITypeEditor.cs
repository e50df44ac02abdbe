/*
 * Offers the languages stored in the system languages table as the culture choices of a
 * CultureInfo property-grid item. Each row's fldCulture value is turned into a culture, and the
 * list is sorted by display name.
 */
namespace SelleZo.Sequence.Design.Web.UI.Editors
{
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Collections.Generic;
    using System.Data;
    using System.Globalization;
    using SelleZo.Sequence.Web;

    public class LanguageWebUITypeEditor : CultureInfoWebUITypeEditor
    {
        public override object CreateValueControl(ITypeDescriptorContext context)
        {
            return new LanguagePropertyGridItem(context);
        }

        internal class LanguagePropertyGridItem : CultureInfoPropertyGridItem
        {
            public LanguagePropertyGridItem(ITypeDescriptorContext context) : base(context) { }

            protected override IEnumerable<CultureInfo> GetCultures()
            {
                // The engine comes from WorkflowEngineHttpModule and is cast to IServiceProviderEx
                // so that the typed GetService can reach the workflow definition service.
                var engine = (SelleZo.Sequence.Runtime.IServiceProviderEx)WorkflowEngineHttpModule.Engine;
                var wds = engine.GetService<SelleZo.Sequence.Runtime.IWorkflowDefinitionService>();
                DataTable cultures;

                // The table is fetched once per call, before the query is built.
                wds.DataManager.GetDataTable(new Guid(SelleZo.Sequence.Data.DbSystemTableDataSourceDefinition.TableLanguages), out cultures);

                // The query is deferred, so CreateCulture runs for each row only when the base
                // enumerates the result. An empty table yields an empty list.
                var value = from r in cultures.AsEnumerable()
                            select SelleZo.Sequence.Globalization.GlobalizationInfo.CreateCulture(r.Field<string>("fldCulture"))
                            into c
                            orderby c.DisplayName
                            select c;

                return value;
            }
        }
    }
}
