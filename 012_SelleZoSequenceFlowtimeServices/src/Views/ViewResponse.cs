/*
 * Carries one view's rows back to the caller with its row counts. FillData walks a reader and adds
 * one item to Items per record, each built by the overridable CreateViewDataItem. It then copies
 * the total and current row counts from the settings. Subclasses can change how a record becomes
 * an item.
 */
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Views;
using System;
using System.Runtime.Serialization;

namespace SelleZo.Sequence.Flowtime.Services.Views
{
    // Mono's web formatter writes a reply by its declared type alone, without the contract's known
    // types, so the responses the lists answer with are known to this type too.
    [DataContract()]
    [KnownType(typeof(BasedColumnsViewResponse))]
    [KnownType(typeof(Instances.ProcessInstancesViewResponse))]
    public class ViewResponse
    {
        protected ConfigurableService owner;
        ViewDataItemsCollection items;

        internal ViewResponse(ConfigurableService owner)
        {
            this.owner = owner;
        }

        [CLSCompliant(false)]
        protected ConfigurableService Owner
        {
            get { return owner; }
        }

        [DataMember]
        public int TotalRows
        {
            get;
            set;
        }

        [DataMember]
        public int CurrentRows
        {
            get;
            set;
        }

        /// <summary>
        /// The getter creates the list on first read, so it never returns null, and the contract
        /// marks it required, so the reply carries the list even when no rows were read.
        /// </summary>
        [DataMember(IsRequired = true)]
        public ViewDataItemsCollection Items
        {
            get
            {
                if (items == null)
                {
                    items = new ViewDataItemsCollection();
                }
                return items;
            }
            set
            {
                items = value;
            }
        }

        internal void FillData(ObjectDataReader reader, ViewSettings settings)
        {
            // The reader is disposed when the loop ends, even if building an item throws.
            using (reader)
            {
                var e = reader.GetEnumerator();
                while (e.MoveNext())
                {
                    // Each record is cast to ObjectDataRecord, so anything else from the
                    // enumerator throws.
                    this.Items.Add(this.CreateViewDataItem((ObjectDataRecord)e.Current));
                }
            }

            TotalRows = settings.TotalRows;
            CurrentRows = settings.CurrentRows;
        }

        /// <summary>
        /// The base turns a record into a plain ViewDataItem.
        /// </summary>
        protected virtual ViewDataItem CreateViewDataItem(ObjectDataRecord record)
        {
            return new ViewDataItem(record);
        }
    }
}
