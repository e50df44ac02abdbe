/*
 * Describes the "Form" UI generator for entity queries: it reports a fixed id, display name, icon
 * path and the Form control type, and offers itself only for queries whose type kind is Normal.
 * Its one content template is built once in the static constructor, and every instance returns
 * that same read-only collection through Templates.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using SelleZo.Sequence.Data.Common;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Forms.Web.UI.Controls;
using System;

namespace SelleZo.Sequence.Forms.Design.UIGeneration.Templates
{
    public class FormTemplateInfo : QueryUIGeneratorInfo<FormTemplate>
    {
        #region Templates

        /// <summary>
        /// Static, so all instances share it; the static constructor assigns it once, before any
        /// member of the type is first used.
        /// </summary>
        private static ReadOnlyCollection<ITemplateUIGeneratorInfo> templates;

        static FormTemplateInfo()
        {
            // Holds exactly one entry, the content template named ContentTemplate in Normal mode;
            // AsReadOnly wraps the list so callers cannot add or remove entries.
            templates = new List<ITemplateUIGeneratorInfo>
            {
                new FormContentTemplateInfo("ContentTemplate", UIGenerationMode.Normal)
            }.AsReadOnly();
        }

        #endregion

        #region Properties

        public override Guid Id
        {
            get
            {
                return Constants.FormTemplateId;
            }
        }

        /// <summary>
        /// Name of this template
        /// </summary>
        public override string DisplayName
        {
            get
            {
                return "Form";
            }
        }

        /// <summary>
        /// Type of the web control that should be populated
        /// </summary>
        public override Type ControlType
        {
            get
            {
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
                return "~/Web/UI/UXStudio/Resources/Images/Form_small.png";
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

        /// <summary>
        /// Only the Normal type kind matches; a Default query is rejected here and is accepted by
        /// ResponsiveFormTemplateInfo instead.
        /// </summary>
        public override bool IsApplicable(EntityQuery query)
        {
            return query.TypeKind == EntityQueryTypeKind.Normal;
        }

        #endregion

        #region Constructor

        public FormTemplateInfo() : base()
        {
        }

        #endregion
    }
}
