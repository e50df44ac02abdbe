/*
 * Defines a form field that shows a horizontal rule. It is set up with the label text "<hr>" when
 * created and rendered for the designer.
 */
using System;
using SelleZo.Sequence.Processes;
using System.Text;

namespace SelleZo.Sequence.Forms
{
    [Serializable]
    [FormFieldMetadata("{492c327a-d350-486a-9cab-f5d69243afe5}", "line")]
    public class HorizontalLineField : LabelField
    {
        protected override void OnCreated()
        {
            base.OnCreated();
            Text = "<hr>";
        }

        public override string DisplayFieldDesignMode(bool isMultiple, bool isLtr)
        {
            StringBuilder field = new StringBuilder();

            if (isMultiple)
            {
                // DisplayFieldGeneralInformation replaces $fieldValue$ with the field's Text.
                field.AppendFormat("<div $fieldStyle$ id=\"{0}\">$fieldValue$</div>", Name);
            }
            else
            {
                // The outer table is 12 pixels wider than the cell holding the rule; a Style.Width
                // of 150 gives a 162-pixel table around a 150-pixel cell.
                field.AppendFormat("<table cellspacing=\"5\" cellpadding=\"0\" title=\"horizontalline\" tag=\"{0}\" id=\"T{1}\" $customMethod$ valign=\"top\" class=\"FormCustomLabel\" style=\"position:absolute;width:{2}px;z-index:{3};top:{4}px;left:{5}px;\">", Id, Name, Style.Width + 12, Style.ZIndex, Style.Top, Style.Left);
                field.AppendFormat("<tr><td style=\"width:{0}px;height:{1};z-index:{2};\" id=\"TL{3}\" $customStyle$>$fieldValue$</td></tr></table>", Style.Width, Style.Height, Style.ZIndex, Name);
            }

            return DisplayFieldGeneralInformation(field.ToString(), isMultiple, isLtr);
        }
    }
}
