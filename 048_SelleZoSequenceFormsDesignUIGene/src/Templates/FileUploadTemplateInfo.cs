/*
 * Registers the FileUpload property generator and offers it for hyperlink and attachment
 * properties only.
 */
namespace SelleZo.Sequence.Forms.Design.UIGeneration.Templates
{
    using SelleZo.Sequence.Data.Modeling;
    using System;

    public class FileUploadTemplateInfo : PropertyUIGeneratorInfo<FileUploadTemplate>
    {
        public override Guid Id
        {
            get { return Constants.FileUploadTemplateId; }
        }

        public override string DisplayName
        {
            get { return "FileUpload"; }
        }

        public override Type ControlType
        {
            get { return typeof(SelleZo.Sequence.Forms.Web.UI.Controls.FileUpload); }
        }

        public override bool IsApplicable(EntityProperty property, ITemplateUIGeneratorInfo templateInfo)
        {
            // Every other type kind gives false. templateInfo is ignored, so the answer is the
            // same in every generation mode.
            return property.TypeKind == EntityTypeKind.HyperLink || property.TypeKind == EntityTypeKind.Attachment;
        }
    }
}
