/*
 * Describes the "Responsive Form" UI generator for entity queries and follows the same pattern as
 * FormTemplateInfo, with its own id, display name, icon and content template. It offers itself
 * only for queries whose type kind is Default rather than Normal. Its one responsive content
 * template is created once in the static constructor and shared read-only by all instances.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using SelleZo.Sequence.Data.Common;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Forms.Web.UI.Controls;
using System;

namespace SelleZo.Sequence.Forms.Design.UIGeneration.Templates
{
    public class ResponsiveFormTemplateInfo : QueryUIGeneratorInfo<ResponsiveFormTemplate>
    {
        #region Templates

        /// <summary>
        /// Static, so all instances share one collection; it is set only in the static constructor.
        /// </summary>
        private static ReadOnlyCollection<ITemplateUIGeneratorInfo> templates;

        static ResponsiveFormTemplateInfo()
        {
            // Holds one entry: the responsive content template named ContentTemplate, generated in
            // Normal mode.
            templates = new List<ITemplateUIGeneratorInfo>
            {
                new ResponsiveFormContentTemplateInfo("ContentTemplate", UIGenerationMode.Normal)
            }.AsReadOnly();
        }

        #endregion

        #region Properties

        public override Guid Id
        {
            get
            {
                return Constants.ResponsiveFormTemplateId;
            }
        }

        /// <summary>
        /// Name of this template
        /// </summary>
        public override string DisplayName
        {
            get
            {
                return "Responsive Form";
            }
        }

        /// <summary>
        /// Type of the web control that should be populated
        /// </summary>
        public override Type ControlType
        {
            get
            {
                // This is the same control type that FormTemplateInfo reports; the two generators
                // differ in their content template and applicability.
                return typeof(Form);
            }
        }

        /// <summary>
        /// Path to the bitmap file representing this template
        /// </summary>
        public override string BitmapPath
        {
            get
            {
                return "~/Web/UI/UXStudio/Resources/Images/ResponsiveForm_small.png";
            }
        }

        /// <summary>
        /// Templates to use during UI generation
        /// </summary>
        public override ReadOnlyCollection<ITemplateUIGeneratorInfo> Templates
        {
            get
            {
                return templates;
            }
        }

        #endregion

        #region Methods

        public override bool IsApplicable(EntityQuery query)
        {
            // Only the Default type kind matches; a Normal query is accepted by FormTemplateInfo
            // instead.
            return query.TypeKind == EntityQueryTypeKind.Default;
        }

        #endregion

        #region Constructor

        public ResponsiveFormTemplateInfo() : base()
        {
        }

        #endregion
    }
}
