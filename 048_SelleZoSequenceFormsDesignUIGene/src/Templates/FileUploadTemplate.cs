/*
 * Supplies the FileUpload tag name for the inherited property control template to write.
 */
namespace SelleZo.Sequence.Forms.Design.UIGeneration.Templates
{
    public class FileUploadTemplate : PropertyControlTemplate
    {
        protected override string TagName
        {
            get { return "FileUpload"; }
        }
    }
}
