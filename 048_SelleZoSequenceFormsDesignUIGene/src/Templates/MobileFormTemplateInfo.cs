/*
 * Describes the "Mobile Form" query generator, which maps to the library's Form control and
 * exposes one Write-mode "ContentTemplate". The form generator looks that template up by name, so
 * the two names must match. If the template is missing or disabled, the form is emitted without
 * content, but it still has its data source.
 */
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Forms.Design.UIGeneration.Templates;
using SelleZo.Sequence.Forms.Web.UI.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace SelleZo.Sequence.Forms.Design.UIGeneration.Templates
{
    using System.Collections.Generic;

    using System;
    using System.Collections.Generic;
    using SelleZo.Sequence.Data.Modeling;

    public class MobileFormTemplateInfo : QueryUIGeneratorInfo<MobileFormTemplate>
    {
        private static ReadOnlyCollection<ITemplateUIGeneratorInfo> templates;

        static MobileFormTemplateInfo()
        {
            // A shared, read-only list created once per type, holding only the content template.
            templates = new List<ITemplateUIGeneratorInfo>
                        {
                             new MobileFormContentTemplateInfo("ContentTemplate", UIGenerationMode.Write)
                        }.AsReadOnly();
        }

        public override Guid Id
        {
            get { return Constants.MobileFormTemplateId; }
        }

        public override string DisplayName
        {
            get { return "Mobile Form"; }
        }

        public override Type ControlType
        {
            get { return typeof(Form); }
        }

        /// <summary>
        /// Application-relative path to the small icon image shown for this generator.
        /// </summary>
        public override string BitmapPath
        {
            get { return "~/Web/UI/UXStudio/Resources/Images/MobileForm_small.png"; }
        }

        public override ReadOnlyCollection<ITemplateUIGeneratorInfo> Templates
        {
            get { return templates; }
        }

        /// <summary>
        /// Only Normal queries qualify; any other query kind is rejected before generation.
        /// </summary>
        public override bool IsApplicable(EntityQuery query)
        {
            if (query.TypeKind != EntityQueryTypeKind.Normal)
                return false;

            return true;
        }
    }
}
