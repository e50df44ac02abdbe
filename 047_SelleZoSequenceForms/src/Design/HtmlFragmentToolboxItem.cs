/*
 * Describes a toolbox entry whose tool output is a fixed markup string, with an id and a category
 * alongside the standard ToolboxItem name, description and bitmap. GetToolHtml returns that markup
 * unchanged, whatever designer host is passed. The three custom fields travel through ToolboxItem
 * serialization: Serialize writes them after the base data, and Deserialize reads them back under
 * the same keys. The private serialization constructor calls Deserialize.
 */
using System;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Runtime.Serialization;
using System.Web.UI;

namespace SelleZo.Sequence.Forms.Design {
	[Serializable]
	internal class HtmlFragmentToolboxItem : ToolboxItem, IFormToolboxItem, SelleZo.Sequence.Design.Web.UI.Shell.IToolboxItem {
		private string toolId;
		private string markup;
		private string category;

		internal HtmlFragmentToolboxItem(string toolId, string displayName, string description, string markup, string category)
			: this(toolId, displayName, description, markup, category, null, null) {
		}

		internal HtmlFragmentToolboxItem(string toolId, string displayName, string description, string markup
			, string category, Type baseControlType, System.Drawing.Bitmap bitmap) {
			this.toolId = toolId;
			this.DisplayName = displayName;
			this.Description = description;
			this.markup = markup;
			this.category = category;

			if ( bitmap != null ) {
				this.Bitmap = bitmap;
			}
			else {
				// With no bitmap given, the icon is taken from a ToolboxItem built for
				// baseControlType, or for Control when that is also null.
				this.Bitmap = new ToolboxItem(baseControlType ?? typeof(Control)).Bitmap;
			}
		}

		/// <summary>
		/// This is the constructor the runtime uses for deserialization; it clears the fields and
		/// then lets Deserialize fill them.
		/// </summary>
		private HtmlFragmentToolboxItem(SerializationInfo info, StreamingContext context) {
			this.toolId = null;
			this.markup = null;
			this.Deserialize(info, context);
		}

		public string ToolId {
			get {
				return this.toolId;
			}
		}

		public string Markup {
			get {
				return this.markup;
			}
		}

		public string Category {
			get {
				return this.category;
			}
		}

		protected override void Serialize(SerializationInfo info, StreamingContext context) {
			base.Serialize(info, context);
			info.AddValue("ToolId", this.toolId);
			info.AddValue("Markup", this.markup);
			info.AddValue("Category", this.category);
		}

		protected override void Deserialize(SerializationInfo info, StreamingContext context) {
			base.Deserialize(info, context);
			// These keys must match the ones written in Serialize; renaming one stops items that
			// are already serialized from loading.
			this.toolId = info.GetString("ToolId");
			this.markup = info.GetString("Markup");
			this.category = info.GetString("Category");
		}

		string IFormToolboxItem.GetToolHtml(IDesignerHost host) {
			return this.markup;
		}

		string SelleZo.Sequence.Design.Web.UI.Shell.IToolboxItem.DisplayName {
			get { return base.DisplayName; }
		}

		string SelleZo.Sequence.Design.Web.UI.Shell.IToolboxItem.Description {
			get { return base.Description; }
		}

		System.Drawing.Bitmap SelleZo.Sequence.Design.Web.UI.Shell.IToolboxItem.Bitmap {
			get {
				return this.Bitmap;
			}
		}
	}
}
