/*
 * Base page for screens that work on one system table of definition objects, chosen by
 * SystemTableId. Data access, the data manager and the permission level all come from one
 * SystemDefinitionObjectHost, created lazily from that id and this page. The view permission is
 * checked in OnInit, and IsAccessAllowed compares the host's access level with MinimumPermission.
 */
using System.Web.UI;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using System;
using System.Data;

namespace SelleZo.Sequence.Design.Web.UI
{
    public abstract class SystemDefinitionObjectPage<T> : SequencePage
        where T : ISystemDefinitionObject
    {
        private SystemDefinitionObjectHost<T> host;

        public abstract Guid SystemTableId { get; }

        public TablePermissionAccess PermissionAccess
        {
            get { return Host.PermissionAccess; }
        }

        /// <summary>
        /// Derived pages override this to demand more than read access.
        /// </summary>
        protected virtual TablePermissionAccess MinimumPermission
        {
            get { return TablePermissionAccess.Read; }
        }

        protected SystemDataManager DataManager
        {
            get { return Host.DataManager; }
        }

        internal SystemDefinitionObjectHost<T> Host
        {
            get
            {
                // Created on first use, which is at latest OnInit, so SystemTableId must be
                // answerable by then.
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

        protected override bool IsAccessAllowed()
        {
            // Compares the enum's numeric values, so a higher number is treated as more access.
            // With the default Read minimum, any level numerically at or above Read passes.
            return (int)PermissionAccess >= (int)MinimumPermission;
        }
    }
}
