/*
 * Serves as the abstract base for attachment storage. Each IAttachmentsDataProvider member
 * forwards unchanged to an internal abstract method, so subclasses that implement the storage must
 * sit in the same assembly. Initialize is public here and builds the shared DataProvider from
 * configuration, and it must run before subclasses use Provider.
 */
using System;
using System.Collections.Specialized;
using SelleZo.Sequence.Forms;
using SelleZo.Sequence.Providers;

namespace SelleZo.Sequence.Data
{
    abstract class AttachmentsDataProvider : IAttachmentsDataProvider, IDataProvider
    {
        /// <summary>
        /// Stays null until Initialize assigns it.
        /// </summary>
        DataProvider provider;

        protected DataProvider Provider
        {
            get { return this.provider; }
        }

        public void Initialize(NameValueCollection config)
        {
            this.provider = DataProviderFactory.Create(config);
        }

        AttachmentInfo IAttachmentsDataProvider.GetAttachment(Guid attachmentId)
        {
            return GetAttachment(attachmentId);
        }

        void IAttachmentsDataProvider.AddAttachment(AttachmentsTableParameters parameters)
        {
            AddAttachment(parameters);
        }

        void IAttachmentsDataProvider.UpdateAttachment(AttachmentsTableParameters parameters)
        {
            UpdateAttachment(parameters);
        }

        void IAttachmentsDataProvider.DeleteAttachment(Guid attachmentId)
        {
            DeleteAttachment(attachmentId);
        }

        /// <summary>
        /// No null or existence checks happen before these are called through the interface.
        /// </summary>
        internal abstract AttachmentInfo GetAttachment(Guid attachmentId);
        internal abstract void AddAttachment(AttachmentsTableParameters parameters);
        internal abstract void UpdateAttachment(AttachmentsTableParameters parameters);
        internal abstract void DeleteAttachment(Guid attachmentId);
    }
}
