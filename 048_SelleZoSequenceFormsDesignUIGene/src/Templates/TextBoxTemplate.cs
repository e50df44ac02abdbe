/*
 * Supplies the TextBox tag name for the inherited property control template to write.
 */
namespace SelleZo.Sequence.Forms.Design.UIGeneration.Templates
{
    public class TextBoxTemplate : PropertyControlTemplate
    {
        protected override string TagName
        {
            get { return "TextBox"; }
        }
    }
}
