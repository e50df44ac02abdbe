/*
 * Supplies the configuration section written for a numeric dashboard filter. This is a
 * "configuration" object whose format depends on whether the filter's numeric type is a 32-bit
 * integer.
 */
using SelleZo.Sequence.Data.Modeling;
using System;

namespace SelleZo.Sequence.DataStreams.Runtime
{
    internal class NumericDashboardFilterBinding : DashboardFilterBinding<NumericDashboardFilter>
    {
        internal NumericDashboardFilterBinding(DashboardFilterDescriptor filterDescriptor)
            : base(filterDescriptor)
        {
        }

        internal override Action<IRawObjectWriter> ConfigurationContentWriter
        {
            get
            {
                // Returns a writer callback; the filter's numeric type is read only when the
                // callback runs, not when the property is read.
                return (writer) =>
                {
                    writer.WritePropertyName("configuration");
                    writer.WriteStartObject();
                    writer.WritePropertyName("format");
                    if (DashboardFilter.NumericType == EntityTypeKind.Int32)
                    {
                        writer.WriteValue("#");
                        writer.WritePropertyName("decimals");
                        writer.WriteValue("0");
                    }
                    else
                    {
                        // Every type other than Int32 gets the format "n" and no decimals entry.
                        writer.WriteValue("n");
                    }
                    writer.WriteEndObject();
                };
            }
        }
    }
}
