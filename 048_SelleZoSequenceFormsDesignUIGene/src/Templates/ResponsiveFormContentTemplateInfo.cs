/*
 * Describes the div-based content template. The form info that creates it supplies its template
 * name and UIGenerationMode.
 */
namespace SelleZo.Sequence.Forms.Design.UIGeneration.Templates
{
    using SelleZo.Sequence.Data.Modeling;
    using System;

    public class ResponsiveFormContentTemplateInfo : TemplateUIGeneratorInfo<ResponsiveFormContentTemplate>
    {
        public ResponsiveFormContentTemplateInfo(string templateName, UIGenerationMode mode)
            : base(templateName, mode)
        { }

        public override Guid Id
        {
            get { return Constants.ResponsiveFormContentTemplateId; }
        }

        public override Type ControlType
        {
            // It has no control type, because the rows it writes go inside the form's
            // ContentTemplate.
            get { return null; }
        }

        /// <summary>
        /// Accepts every query; the form's info does the type-kind filtering.
        /// </summary>
        public override bool IsApplicable(EntityQuery entityQuery)
        {
            return true;
        }
    }
}
