/*
 * Serializable parameter data types numbered implicitly from Object = 0. The names from Object to
 * String follow System.TypeCode, but the numbers do not match it.
 */
namespace SelleZo.Sequence.DataStreams
{
    using System;

    [Serializable]
    public enum ParameterDataType
    {
        Object,
        DBNull,
        Boolean,
        Char,
        SByte,
        Byte,
        Int16,
        UInt16,
        Int32,
        UInt32,
        Int64,
        UInt64,
        Single,
        Double,
        Decimal,
        DateTime,
        String,
        Currency,
        Date,
        Guid,
        Time
    }
}
