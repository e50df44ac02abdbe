/*
 * A web control toolbox item that also carries a tool ID and a category, keeps the control type it
 * was built for, and is exposed through the form designer's toolbox interfaces. The constructor
 * settles the icon. The serialization overrides round-trip the two extra strings alongside the
 * base state. The explicit interface members forward to the inherited DisplayName, Description,
 * Bitmap and GetToolHtml.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.Runtime.Serialization;
using System.Reflection;
using System.Security.Permissions;
using System.Web.UI;
using System.Web.UI.Design;

using System.ComponentModel.Design;

using BaseToolboxItem = SelleZo.Sequence.Design.Web.UI.Shell.IToolboxItem;
using ShellToolboxItem = SelleZo.Sequence.Design.Web.UI.WebControls.ToolboxItem;

namespace SelleZo.Sequence.Forms.Design {

    [Serializable]
    internal class ControlToolboxItem : WebControlToolboxItem, IFormToolboxItem, BaseToolboxItem {

        private Type type;

        private string toolId;
        private string category;

        internal ControlToolboxItem(
            string toolId, string displayName, Type type,
            Bitmap bitmap, string category)
            : base(type) {
            this.toolId = toolId;
            this.type = type;
            this.category = category;

            DisplayName = displayName;
            // The icon is chosen in this order: an explicit bitmap, else the large image from a
            // ToolboxBitmapAttribute on the type, else the bitmap that a plain ToolboxItem for the
            // type produces.
            if (bitmap != null) {
                Bitmap = bitmap;
            }
            else {
                ToolboxBitmapAttribute attribute = (type == null ? null : type.GetCustomAttribute<ToolboxBitmapAttribute>());
                if (attribute != null) {
                    // The as-cast leaves Bitmap null when the attribute's image is not a Bitmap.
                    Bitmap = attribute.GetImage(type, true) as Bitmap;
                }
                else {
                    // A null type falls back to Control, so the item still gets that type's icon.
                    Bitmap = new ToolboxItem((type == null) ? typeof(Control) : type).Bitmap;
                }
            }
        }

        /// <summary>
        /// The deserialization constructor leaves the type field null, so GetType below falls back
        /// to the incoming type name for a deserialized item.
        /// </summary>
        private ControlToolboxItem(SerializationInfo info, StreamingContext context) {
            toolId = null;

            // Both ToolId and Category come from the serialized data, read after the base state
            // has been restored.
            Deserialize(info, context);
        }

        public string ToolId {
            get {
                return toolId;
            }
        }

        public string Category {
            get {
                return category;
            }
        }

        /// <summary>
        /// When a type is stored, the incoming typeName is ignored and the stored type's
        /// assembly-qualified name is used instead.
        /// </summary>
        protected override Type GetType(IDesignerHost host, AssemblyName assemblyName, string typeName, bool reference) {
            return base.GetType(host, assemblyName, (type != null) ? type.AssemblyQualifiedName : typeName, reference);
        }

        /// <summary>
        /// Writes ToolId and Category after the base state. Deserialize reads the same keys, so
        /// renaming a key on only one side breaks the round trip.
        /// </summary>
        protected override void Serialize(SerializationInfo info, StreamingContext context) {
            base.Serialize(info, context);

            info.AddValue("ToolId", this.toolId);
            info.AddValue("Category", this.category);
        }

        protected override void Deserialize(SerializationInfo info, StreamingContext context) {
            base.Deserialize(info, context);
            this.toolId = info.GetString("ToolId");
            this.category = info.GetString("Category");
        }

        #region IFormToolboxItem

        /// <summary>
        /// Exposes the inherited GetToolHtml through IFormToolboxItem without changing it.
        /// </summary>
        string IFormToolboxItem.GetToolHtml(IDesignerHost host) {
            return base.GetToolHtml(host);
        }

        #endregion

        #region IToolboxItem

        string BaseToolboxItem.DisplayName {
            get {
                return DisplayName;
            }
        }

        string BaseToolboxItem.Description {
            get {
                return Description;
            }
        }

        Bitmap BaseToolboxItem.Bitmap {
            get {
                return Bitmap;
            }
        }

        #endregion

    }

}
