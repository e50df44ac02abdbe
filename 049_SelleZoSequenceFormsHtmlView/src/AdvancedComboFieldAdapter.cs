namespace SelleZo.Sequence.Forms.HtmlView
{
    /// <summary>
    /// Represents the FormField adapter to AdvancedCombo Form Field, swaps the value and text input names. 
    /// </summary>
    public class AdvancedComboFieldAdapter : ListFieldAdapter
    {

        /// <summary>
        /// Form Item Value name
        /// </summary>
        protected override string InputFieldName { get { return base.InputFieldTextName; } }

        /// <summary>
        /// Form Item Text name
        /// </summary>
        protected override string InputFieldTextName { get { return base.InputFieldName; } }
    }
}
