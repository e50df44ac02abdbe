/*
 * Registers the read-only form generator under its Id, display name, icon path and Form control
 * type, with one content template in Read mode.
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
    public class ReadOnlyFormTemplateInfo : QueryUIGeneratorInfo<ReadOnlyFormTemplate>
    {
        /// <summary>
        /// One static list shared by every instance. Its single entry is named "ContentTemplate",
        /// the name FormTemplate looks up with GetTemplate.
        /// </summary>
        private static readonly ReadOnlyCollection<ITemplateUIGeneratorInfo> templates = new List<ITemplateUIGeneratorInfo>
        {
            new FormContentTemplateInfo("ContentTemplate", UIGenerationMode.Read)
        }.AsReadOnly();

        public override Guid Id
        {
            get { return Constants.ReadOnlyFormTemplateId; }
        }

        public override string DisplayName
        {
            get { return "Read-only Form"; }
        }

        public override Type ControlType
        {
            // Form here is the controls type brought in by the using directive.
            get { return typeof(Form); }
        }

        public override string BitmapPath
        {
            get { return "~/Web/UI/UXStudio/Resources/Images/ReadOnlyForm_small.png"; }
        }

        public override ReadOnlyCollection<ITemplateUIGeneratorInfo> Templates
        {
            get { return templates; }
        }
    }
}
