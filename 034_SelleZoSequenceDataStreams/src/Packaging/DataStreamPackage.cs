/*
 * Abstract base for a data-stream package. Derived classes supply the identity, the parts (the
 * data stream plus dashboard, visual and data-source parts) and the serializer, while this class
 * holds the descriptive and audit fields. Those fields have internal setters. The explicit
 * IDataStreamPackage members forward to them, so code holding the interface can assign container
 * and audit values without the class exposing public setters.
 */
using SelleZo.Sequence.DataStreams.Contracts;
using System;
using System.Collections.Generic;

namespace SelleZo.Sequence.DataStreams.Packaging
{
    public abstract class DataStreamPackage : IDataStreamPackage
    {
        private Object state;

        /// <summary>
        /// Lock object created with each package and never replaced, because a get-only property
        /// can be set only at initialization; callers lock on it to serialize access to that
        /// package.
        /// </summary>
        public object SyncRoot { get; } = new Object();
        public abstract Guid Id { get; }
        public abstract String Name { get; }
        public virtual String Container { get; internal set; }
        public virtual String Description { get; internal set; }
        public virtual String Alias { get; internal set; }
        /// <summary>
        /// Joins container and name with a slash: Container "Sales" and Name "Q1" give "Sales/Q1".
        /// A null Container yields "/Q1" because string concatenation treats null as empty.
        /// </summary>
        public virtual String QualifiedName
        {
            get
            {
                return Container + "/" + Name;
            }
        }

        public virtual int CreatedById { get; internal set; }
        public virtual DateTime CreatedAt { get; internal set; }
        public virtual int UpdatedById { get; internal set; }
        public virtual DateTime UpdatedAt { get; internal set; }
        public abstract DataStreamPackagePart DataStream { get; }
        public abstract ICollection<DataStreamPackagePart> Dashboards { get; }
        public abstract ICollection<DataStreamPackagePart> Visuals { get; }
        public abstract ICollection<DataStreamPackagePart> DataSources { get; }
        public abstract IDataStreamPackagePartSerializer Serializer { get; }

        /// <summary>
        /// Untyped slot readable and writable only inside the assembly; nothing in this class
        /// interprets it.
        /// </summary>
        internal object State
        {
            get
            {
                return state;
            }
            set
            {
                state = value;
            }
        }

        internal abstract IDataStreamPackagePart CreatePackagePart<T>();

        /// <summary>
        /// The explicit interface members forward to the virtual or abstract class members, so
        /// overrides in derived packages also apply to calls made through IDataStreamPackage.
        /// </summary>
        IDataStreamPackagePart IDataStreamPackage.CreatePackagePart<T>()
        {
            return CreatePackagePart<T>();
        }

        string IDataStreamPackage.Container
        {
            get
            {
                return Container;
            }
            set
            {
                Container = value;
            }
        }

        DateTime IDataStreamPackage.CreatedAt
        {
            get
            {
                return CreatedAt;
            }
            set
            {
                CreatedAt = value;
            }
        }

        int IDataStreamPackage.CreatedById
        {
            get
            {
                return CreatedById;
            }
            set
            {
                CreatedById = value;
            }
        }

        DateTime IDataStreamPackage.UpdatedAt
        {
            get
            {
                return UpdatedAt;
            }
            set
            {
                UpdatedAt = value;
            }
        }

        int IDataStreamPackage.UpdatedById
        {
            get
            {
                return UpdatedById;
            }
            set
            {
                UpdatedById = value;
            }
        }
    }
}
