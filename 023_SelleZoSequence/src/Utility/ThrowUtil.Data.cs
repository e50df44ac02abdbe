using System;

namespace SelleZo.Sequence.Utility
{
    /// <summary>
    /// The exceptions of the data, forms and dynamic classes.
    /// </summary>
    internal static partial class ThrowUtil
    {
        internal static Exception IndexOutOfRangeException(string message)
        {
            return new IndexOutOfRangeException(message);
        }

        internal static Exception SystemDataUnauthorizedAccess()
        {
            return new UnauthorizedAccessException(Rs.ExSystemDataUnauthorizedAccess);
        }

        internal static Exception UnknownPropertyOrField(string name)
        {
            return new MissingMemberException(RsUtil.Format(Rs.ExUnknownPropertyOrField, name));
        }

        internal static Exception FormDataSourceInvalidDataKey(params object[] args)
        {
            return new ArgumentException(Fill(Rs.ExFormDataSourceInvalidDataKey, args));
        }

        internal static Exception FormDataSourceUnderlyingDataSourceTypeNotSupported(params object[] args)
        {
            return new NotSupportedException(Fill(Rs.ExFormDataSourceUnderlyingDataSourceTypeNotSupported, args));
        }

        internal static Exception FormDataSourceAttachmentManagerRequired()
        {
            return new InvalidOperationException(Rs.ExFormDataSourceAttachmentManagerRequired);
        }

        internal static Exception FormInstanceRowAlreadyInOtherCollection()
        {
            return new InvalidOperationException(Rs.ExFormInstanceRowAlreadyInOtherCollection);
        }

        internal static Exception InputFieldInstanceCannotConvertType(Type sourceType, Type destinationType)
        {
            return new InvalidCastException(Fill(Rs.ExInputFieldInstanceCannotConvertType, new object[] { sourceType, destinationType }));
        }
    }
}
