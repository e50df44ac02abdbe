/*
 * Defines a hyperlink form field backed by a 255-character string column. In the designer it is
 * drawn as a read-only, disabled file input: bare in multiple-record mode, or otherwise inside a
 * table placed absolutely by Style.Top and Style.Left. DisplayFieldGeneralInformation fills in the
 * $...$ tokens.
 */
using SelleZo.Sequence.Processes;
using System.Text;
using System;
using System.Data;

namespace SelleZo.Sequence.Forms
{
    [Serializable]
    [FormFieldMetadata("{a672eb63-4ba3-45b1-9b8c-2147d25b2b67}", "hyperlink")]
    public class HyperlinkField : TextField
    {
        protected override void OnCreated()
        {
            // Base setup runs first, so the string type and 255 size set here are the final column
            // values.
            base.OnCreated();
            DbFieldType = DbType.String;
            DbFieldSize = 255;
        }

        public override string DisplayFieldDesignMode(bool isMultiple, bool isLtr)
        {
            StringBuilder field = new StringBuilder();

            if (isMultiple)
            {
                field.AppendFormat("<input readonly disabled type=\"file\" id=\"{0}\" name=\"{0}\" class=\"{1}\"", Name, Style.ClassName);
                field.Append(" $fieldStyle$ >");
            }
            else
            {
                field.AppendFormat("<table $direction$ cellspacing=\"4\" cellpadding=\"0\" title=\"hyperlink\" tag=\"{0}\" id=\"T{1}\" $customMethod$ valign=\"top\" class=\"FormTable\" style=\"position:absolute;z-index:{2};top:{3}px;left:{4}px;\"><tr><td>", Id, Name, Style.ZIndex, Style.Top, Style.Left);
                field.AppendFormat("<input  readonly disabled type=\"file\" style=\"width:{0}px;height:{1}px;z-index:{2}px\" id=\"{3}\" name=\"{3}\" class=\"{4}\"", Style.Width, Style.Height, Style.ZIndex, Name, Style.ClassName);
                field.Append(" $fieldStyle$ ></td></tr></table>");
            }

            return DisplayFieldGeneralInformation(field.ToString(), isMultiple, isLtr);
        }
    }
}
