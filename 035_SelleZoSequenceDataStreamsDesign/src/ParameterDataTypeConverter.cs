/*
 * Converts between the entity model's type kinds and the data stream parameter data types, using
 * one switch for each direction. Most values map to the member of the same name. Unmatched values
 * fall back to a neutral member, which is Default on the parameter side and Unknown on the entity
 * side.
 */
using System;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.DataStreams;

public static class ParameterDataTypeConverter
{
    /// <summary>
    /// Returns the parameter type for an entity type kind. Kinds the switch does not list come back
    /// as Default rather than throwing.
    /// </summary>
    public static ParameterDataType GetParameterDataType(EntityTypeKind entityTypeKind)
    {
        switch (entityTypeKind)
        {
            // Both string kinds collapse into one parameter type, so this mapping cannot be
            // reversed exactly: ShortString goes to String, and String converts back to String,
            // not ShortString.
            case EntityTypeKind.String:
            case EntityTypeKind.ShortString:
                return ParameterDataType.String;
            case EntityTypeKind.Int16:
                return ParameterDataType.Int16;
            case EntityTypeKind.Int32:
                return ParameterDataType.Int32;
            case EntityTypeKind.Int64:
                return ParameterDataType.Int64;
            case EntityTypeKind.Bool:
                return ParameterDataType.Bool;
            case EntityTypeKind.DateTime:
                return ParameterDataType.DateTime;
            case EntityTypeKind.Double:
                return ParameterDataType.Double;
            case EntityTypeKind.Decimal:
                return ParameterDataType.Decimal;
            case EntityTypeKind.Single:
                return ParameterDataType.Single;
            case EntityTypeKind.Binary:
                return ParameterDataType.Binary;
            case EntityTypeKind.Guid:
                return ParameterDataType.Guid;
            case EntityTypeKind.Byte:
                return ParameterDataType.Byte;
            case EntityTypeKind.SByte:
                return ParameterDataType.SByte;
            case EntityTypeKind.DateTimeOffset:
                return ParameterDataType.DateTimeOffset;
            case EntityTypeKind.TimeSpan:
                return ParameterDataType.TimeSpan;
            case EntityTypeKind.UInt16:
                return ParameterDataType.UInt16;
            case EntityTypeKind.UInt32:
                return ParameterDataType.UInt32;
            case EntityTypeKind.UInt64:
                return ParameterDataType.UInt64;
            // Unknown and every other kind not listed above end up as Default.
            default:
                return ParameterDataType.Default;
        }
    }

    /// <summary>
    /// Reverses the method above. Every listed kind other than ShortString comes back unchanged
    /// after a round trip, for example Int32 to Int32 to Int32.
    /// </summary>
    public static EntityTypeKind GetEntityTypeKind(ParameterDataType parameterDataType)
    {
        switch (parameterDataType)
        {
            case ParameterDataType.String:
                return EntityTypeKind.String;
            case ParameterDataType.Single:
                return EntityTypeKind.Single;
            case ParameterDataType.Int16:
                return EntityTypeKind.Int16;
            case ParameterDataType.Int32:
                return EntityTypeKind.Int32;
            case ParameterDataType.Int64:
                return EntityTypeKind.Int64;
            case ParameterDataType.Bool:
                return EntityTypeKind.Bool;
            case ParameterDataType.DateTime:
                return EntityTypeKind.DateTime;
            case ParameterDataType.Double:
                return EntityTypeKind.Double;
            case ParameterDataType.Decimal:
                return EntityTypeKind.Decimal;
            case ParameterDataType.Binary:
                return EntityTypeKind.Binary;
            case ParameterDataType.Guid:
                return EntityTypeKind.Guid;
            case ParameterDataType.Byte:
                return EntityTypeKind.Byte;
            case ParameterDataType.SByte:
                return EntityTypeKind.SByte;
            case ParameterDataType.DateTimeOffset:
                return EntityTypeKind.DateTimeOffset;
            case ParameterDataType.TimeSpan:
                return EntityTypeKind.TimeSpan;
            case ParameterDataType.UInt16:
                return EntityTypeKind.UInt16;
            case ParameterDataType.UInt32:
                return EntityTypeKind.UInt32;
            case ParameterDataType.UInt64:
                return EntityTypeKind.UInt64;
            // Default is listed beside the catch-all so that it maps to Unknown, and Unknown
            // converts back to Default, which closes the round trip for the neutral values.
            case ParameterDataType.Default:
            default:
                return EntityTypeKind.Unknown;
        }
    }
}
