/*
 * Describes the "Grid" query generator, which maps to the ASP.NET GridView control. It offers a
 * fixed set of column templates that every instance shares.
 */
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Forms.Design.UIGeneration.Templates;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Forms.Design.UIGeneration.Templates
{
    using System.CodeDom.Compiler;

    using System.Collections.Generic;

    using System;
    using System.Collections.Generic;
    using SelleZo.Sequence.Data.Modeling;

    public class GridViewTemplateInfo : QueryUIGeneratorInfo<GridViewTemplate>
    {
        private static ReadOnlyCollection<ITemplateUIGeneratorInfo> templates;

        static GridViewTemplateInfo()
        {
            // Built once per type: an editable "EditItemTemplate" in Write mode and a display
            // "ItemTemplate" in Read mode. The list is wrapped read-only so callers cannot add or
            // remove entries.
            templates = new List<ITemplateUIGeneratorInfo>
                        {
                            new GridViewColumnTemplateInfo( "EditItemTemplate", UIGenerationMode.Write ),
                            new GridViewColumnTemplateInfo( "ItemTemplate", UIGenerationMode.Read )                         
                        }.AsReadOnly();
        }

        public override Guid Id
        {
            get { return Constants.GridViewTemplateId; }
        }

        public override string DisplayName
        {
            get { return "Grid"; }
        }

        public override Type ControlType
        {
            get { return typeof( System.Web.UI.WebControls.GridView ); }
        }

        /// <summary>
        /// Returns the same static collection on every call.
        /// </summary>
        public override ReadOnlyCollection<ITemplateUIGeneratorInfo> Templates
        {
            get { return templates; }
        }
    }
}
