/*
 * Marks an activity class with one ActivityExecutionPersistenceMode, read back through Mode. A
 * class can carry at most one instance of the attribute.
 */
using System;

namespace SelleZo.Sequence
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class ActivityExecutionPersistenceModeAttribute : Attribute
    {
        private ActivityExecutionPersistenceMode mode;

        public ActivityExecutionPersistenceModeAttribute(ActivityExecutionPersistenceMode mode)
        {
            this.mode = mode;
        }

        public ActivityExecutionPersistenceMode Mode
        {
            get { return mode; }
        }
    }
}
