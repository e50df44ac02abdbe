/*
 * Defines a column whose value is computed rather than read from a field. GetValue creates an
 * instance of the configured Calculator type and hands it the record. Filtering and sorting always
 * report false for this column type.
 */
using System;

using System.Runtime.Serialization;
using System.ComponentModel;
using System.Reflection;

namespace SelleZo.Sequence.Flowtime.Services.Views
{
    [DataContract]
    public class CalculatedViewColumn : DataViewColumn
    {
        #region Constructors

        public CalculatedViewColumn()
        {
        }

        public CalculatedViewColumn(string name, Type type, Type calculator)
            : base(name, type)
        {
            this.Calculator = calculator;
        }

        #endregion

        #region Properties

        [DataMember]
        public override bool Filterable
        {
            get
            {
                // Always false whatever was set; the setter passes the value to the base, whose
                // stored value this getter never reads.
                return false;
            }
            set
            {
                base.Filterable = value;
            }
        }

        [DataMember]
        public override bool Sortable
        {
            get
            {
                return false;
            }
            set
            {
                base.Sortable = value;
            }
        }

        public Type Calculator
        {
            get;
            set;
        }

        #endregion

        #region DataViewColumn Overrides

        public override object GetValue(ICustomTypeDescriptor record)
        {
            // Returns null when no calculator type is set or the type does not implement
            // ICalculatorColumn.
            if (this.Calculator != null && typeof(ICalculatorColumn).IsAssignableFrom(this.Calculator))
            {
                // A new calculator is created on every call, so no calculator state carries over
                // from one record to the next.
                var calculatorInstance = CreateCalculatorInstance(this.Calculator);
                return calculatorInstance.CalculateValue(record);
            }

            return null;
        }

        #endregion

        private ICalculatorColumn CreateCalculatorInstance(Type serviceType)
        {
            // Looks up the parameterless instance constructor, public or non-public, and invokes
            // it with no arguments.
            return (ICalculatorColumn)serviceType.GetConstructor(
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                null, System.Reflection.CallingConventions.HasThis,
                new Type[0], null).Invoke(
                    BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                    null, new object[0], null);
        }
    }
}
