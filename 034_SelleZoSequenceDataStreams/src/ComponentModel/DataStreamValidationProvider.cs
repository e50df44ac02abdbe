/*
 * Hands out a validator for a DataStream instance after guarding that the argument is non-null and
 * is a DataStream. The returned validator adds no rules beyond its base and only narrows Instance
 * to DataStream.
 */
namespace SelleZo.Sequence.DataStreams.ComponentModel
{
    using System;
    using SelleZo.Sequence.ComponentModel;
    using SelleZo.Sequence.Utility;

    public sealed class DataStreamValidationProvider : ValidationProvider
    {
        public override Validator GetValidator(object instance, IServiceProvider serviceProvider)
        {
            // Both guards run before the cast on the return line and name the parameter
            // "instance".
            Guard.ArgumentNotNull("instance", instance);
            Guard.ArgumentIsOfType("instance", typeof(DataStream), instance);

            return new DataStreamValidator((DataStream) instance);
        }

        private class DataStreamValidator : DataStreamElementValidator
        {
            public DataStreamValidator(DataStream instance)
                : base(instance)
            { }

            public new DataStream Instance { get { return (DataStream) base.Instance; } }
        }
    }
}
