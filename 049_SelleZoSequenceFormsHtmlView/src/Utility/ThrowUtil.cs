/*
 * Creates exceptions with stored message texts but does not throw them; callers must throw the
 * returned value themselves for it to take effect.
 */
using System;
using System.Web;

using SelleZo.Sequence.ComponentModel;

namespace SelleZo.Sequence.Forms.HtmlView.Utility
{
    internal static class ThrowUtil
    {
        internal static Exception HttpContextExpected()
        {
            return new HttpException(Rs.ExHttpContextExpected);
        }

        internal static Exception AttachmentInfoContentStreamLengthNotReached()
        {
            return new HttpException(Rs.ExAttachmentInfoContentStreamLengthNotReached);
        }

        internal static Exception AttachmentInfoContentStreamNotSeekable()
        {
            return new HttpException(Rs.ExAttachmentInfoContentStreamNotSeekable);
        }

        internal static Exception OperationOnReadOnlyItem()
        {
            return new InvalidOperationException(Rs.ExCommonOperationOnReadOnlyItem);
        }

        /// <summary>
        /// Inserts the missing field's name into the stored message with String.Format.
        /// </summary>
        internal static Exception FormFieldDoesNotExist(string formFieldName)
        {
            return new ItemDoesNotExistException(String.Format(Rs.ExFormFieldDoesNotExist, formFieldName));
        }

        /// <summary>
        /// The only factory here with no message of its own; the exception keeps its default text.
        /// </summary>
        internal static Exception NotSupportedException()
        {
            return new NotSupportedException();
        }
    }
}
