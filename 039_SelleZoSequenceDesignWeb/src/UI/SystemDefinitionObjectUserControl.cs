/*
 * Base user control for editing definition objects of one system table, identified by
 * SystemTableId. Its data and permission members go through a SystemDefinitionObjectHost that is
 * created lazily from that id and this control. The view permission is checked during OnInit. The
 * protected virtual data methods forward to the host, so derived controls can override them to add
 * work around each add, update, delete or view.
 */
using System;
using System.Data;

using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;

namespace SelleZo.Sequence.Design.Web.UI
{
    public abstract class SystemDefinitionObjectUserControl<T> : SequenceUserControl
        where T : ISystemDefinitionObject
    {
        private SystemDefinitionObjectHost<T> host;

        public abstract Guid SystemTableId { get; }

        public TablePermissionAccess PermissionAccess
        {
            get { return Host.PermissionAccess; }
        }

        protected SystemDataManager DataManager
        {
            get { return Host.DataManager; }
        }

        protected SystemDefinitionObjectHost<T> Host
        {
            get
            {
                // SystemTableId must be available on first access, which is at latest OnInit.
                if (host == null)
                    host = new SystemDefinitionObjectHost<T>(SystemTableId, this);
                return host;
            }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            Host.CheckViewPermissionAccess();
        }


        protected virtual DataView GetView()
        {
            return Host.GetView();
        }

        protected virtual void AddSystemDefinitionObject(T definition)
        {
            Host.AddSystemDefinitionObject(definition);
        }

        protected virtual void UpdateSystemDefinitionObject(T definition)
        {
            Host.UpdateSystemDefinitionObject(definition);
        }

        protected virtual void DeleteSystemDefinitionObject(Guid definitionId)
        {
            Host.DeleteSystemDefinitionObject(definitionId);
        }
    }
}
