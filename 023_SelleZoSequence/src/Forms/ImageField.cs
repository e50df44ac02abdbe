/*
 * Defines a form field that shows an image resource referenced by ImageId. In the designer it is
 * drawn as a bordered box with the image as a non-repeating background.
 */
using System;
using System.Text;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Processes;

namespace SelleZo.Sequence.Forms
{
    [Serializable]
    [FormFieldMetadata("{9f01bd93-6685-4022-8583-c2b48c518c47}", "img")]
    public class ImageField : LabelField
    {
        /// <summary>
        /// The attribute marks this Guid as referring to an image blob resource.
        /// </summary>
        [BlobResourceDescriptor(BlobResourceType.Image)]
        public Guid ImageId
        {
            get { return Get<Guid>("ImageId"); }
            set { Set("ImageId", value); }
        }

        public override string DisplayFieldDesignMode(bool isMultiple, bool isLtr)
        {
            StringBuilder field = new StringBuilder();

            if (isMultiple)
            {
                // DisplayFieldGeneralInformation replaces $fieldValue$ with
                // "DisplayImage.axd?resourceId=" followed by ImageId, so the background image is
                // fetched through that handler.
                field.AppendFormat("<div $fieldStyle$ id=\"{0}\" style=\"height:{1}px;width:{2}px;z-index{3};background-repeat: no-repeat;background-image:url($fieldValue$);border:1px solid black\">&nbsp;</div>", Name, Style.Height, Style.Width, Style.ZIndex);
            }
            else
            {
                // The single-record table has no class attribute and is placed absolutely by
                // Style.Top and Style.Left.
                field.AppendFormat("<table $direction$ cellspacing=\"5\" cellpadding=\"0\" title=\"image\" tag=\"{0}\" id=\"T{1}\" $customMethod$ valign=\"top\" style=\"position:absolute;z-index:{2};top:{3}px;left:{4}px;\"><tr><td><div id=\"{5}\"", Id, Name, Style.ZIndex, Style.Top, Style.Left, Name);
                field.AppendFormat(" style=\"height:{0}px;width:{1}px;z-index:{2}px;background-repeat:no-repeat;background-image:url($fieldValue$);border:1px solid black\"></div></td></tr></table>", Style.Height, Style.Width, Style.ZIndex);
            }

            return DisplayFieldGeneralInformation(field.ToString(), isMultiple, isLtr);
        }
    }
}
