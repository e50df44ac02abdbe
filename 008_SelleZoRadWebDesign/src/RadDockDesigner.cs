/*
 * Gives RadDock a resizable design-time surface with one editable region. Initialize marks the
 * dock's content container as region 0. The get and set overrides then move ContentTemplate
 * between that region and the markup. Getting persists the current template through the designer
 * host. Setting splices the edited markup into the tag's existing inner content, either replacing
 * an existing ContentTemplate block or appending a new one.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Web;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.WebControls;
using SelleZo.Rad.Web.UI.Design;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
	/// <summary>
	/// Designer class for RadDock.
	/// </summary>
	internal class RadDockDesigner : ContainerControlDesigner
	{
		#region Members and constructors

		private SelleZo.Rad.Web.UI.RadDock myControl;

		#endregion

        public override bool AllowResize
        {
            get
            {
                return true;
            }
        }
        
		#region Initialization

		public override void Initialize(IComponent component)
		{
			base.Initialize (component);
			this.myControl = (RadDock)component;
			// Marking the container with region attribute "0" ties it to the first editable
			// region; myControl is set here, so Initialize must run before any region content is
			// read.
			myControl.ContentContainer.Attributes[DesignerRegion.DesignerRegionAttributeName] = "0";
		}

		#endregion

		#region Region management

		public override string GetEditableDesignerRegionContent(EditableDesignerRegion region)
		{
			// When there is no designer host or no template, the region gets an empty string and
			// opens blank.
			IDesignerHost host = (IDesignerHost)Component.Site.GetService(typeof(IDesignerHost));

			if (host != null) {
				ITemplate template = myControl.ContentTemplate;

				if (template != null) {
					return ControlPersister.PersistTemplate(template, host);
				}
			}
			return string.Empty;
		}

		public override void SetEditableDesignerRegionContent(EditableDesignerRegion region, string content)
		{
			if (content == null)
				return;

			// save old content
			string newContent = this.Tag.GetContent();
			// The check ignores case, the same way the search in ReplaceContent does.
			if (newContent.IndexOf("<ContentTemplate", StringComparison.InvariantCultureIgnoreCase) != -1)
			{
				// replace old content
				newContent = ReplaceContent(newContent, content);
			}
			else {
				// append
				newContent = newContent + "<ContentTemplate>" + content + "</ContentTemplate>";
			}
			base.SetEditableDesignerRegionContent(region, newContent);
		}

		private string ReplaceContent(string currentContent, string content)
		{
			// currentContent = <RadDock ID="Dock1"><contenttemplate>something</contenttemplate></RadDock>
			int from = currentContent.IndexOf("<contenttemplate", StringComparison.InvariantCultureIgnoreCase);
			// the prefix can be either '<RadDock ID="Dock1">' or the previous content, if any
			string prefix = currentContent.Substring(0, from);
			
			// 16 is the length of "contenttemplate>", so index lands just past the last closing
			// tag; for "<ContentTemplate>a</ContentTemplate></x>" the suffix is "</x>".
			int index = currentContent.LastIndexOf("contenttemplate>", StringComparison.InvariantCultureIgnoreCase) + 16; //the last char index
			// the suffix can be either '</RadDock>' or the next content, if any
			string suffix = currentContent.Substring(index);
			
			return prefix + "<ContentTemplate>" + content + "</ContentTemplate>" + suffix;
		}

		#endregion

		#region ActionList

		public override DesignerActionListCollection ActionLists
		{
			get
			{
				DesignerActionListCollection actions = new DesignerActionListCollection();
				actions.AddRange(base.ActionLists);
				actions.Add(new RadDockDesignerActionList(this, Component));
				return actions;
			}
		}

		#endregion
	}
}
