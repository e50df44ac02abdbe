namespace SelleZo.Rad.Web.Design
{
    /// <summary>Smart-tag actions of the text box: the input controls' actions.</summary>
    internal class TextBoxActionList : InputActionList
    {
        public TextBoxActionList(TextBoxControlDesigner designer)
            : base(designer, designer.Component)
        {
        }
    }
}
