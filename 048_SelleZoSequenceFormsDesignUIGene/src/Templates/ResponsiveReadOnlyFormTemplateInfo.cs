/*
 * Registers the responsive read-only form generator. Its single content template is the div-based
 * responsive one, in Read mode.
 */
namespace SelleZo.Sequence.Forms.Design.UIGeneration.Templates
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using SelleZo.Sequence.Forms.Web.UI.Controls;

    /// <summary>
    /// The form that shows a row of any query without editing it.
    /// </summary>
    public class ResponsiveReadOnlyFormTemplateInfo : QueryUIGeneratorInfo<ResponsiveReadOnlyFormTemplate>
    {
        /// <summary>
        /// Static and read-only, so every instance shares it. The entry's name must stay
        /// "ContentTemplate" to match the GetTemplate lookup in FormTemplate.
        /// </summary>
        private static readonly ReadOnlyCollection<ITemplateUIGeneratorInfo> templates = new List<ITemplateUIGeneratorInfo>
        {
            new ResponsiveFormContentTemplateInfo("ContentTemplate", UIGenerationMode.Read)
        }.AsReadOnly();

        public override Guid Id
        {
            get { return Constants.ResponsiveReadOnlyFormTemplateId; }
        }

        public override string DisplayName
        {
            // The display name and icon differ from the table-based read-only info. The Id,
            // control type and template list otherwise follow the same pattern.
            get { return "Responsive Read-only Form"; }
        }

        public override Type ControlType
        {
            get { return typeof(Form); }
        }

        public override string BitmapPath
        {
            get { return "~/Web/UI/UXStudio/Resources/Images/ResponsiveReadOnlyForm_small.png"; }
        }

        public override ReadOnlyCollection<ITemplateUIGeneratorInfo> Templates
        {
            get { return templates; }
        }
    }
}
