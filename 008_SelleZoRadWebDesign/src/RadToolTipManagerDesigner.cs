/*
 * Renders a design-surface placeholder for a tooltip manager: a grey one-row HTML table showing
 * the control's type name and ID, with an optional second row for extra content. Normal and empty
 * states both produce this box. A rendering error shows a fixed placeholder message instead.
 * ActionLists adds the manager's smart-tag list after the inherited ones.
 */
using System;
using SelleZo.Rad.Web.UI;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Collections.Generic;
using System.Globalization;

namespace SelleZo.Rad.Web.Design
{
	[DesignerCategory("")]
	[System.Security.Permissions.PermissionSet(System.Security.Permissions.SecurityAction.Demand, Name = "FullTrust")]
	[System.Security.Permissions.PermissionSet(System.Security.Permissions.SecurityAction.InheritanceDemand, Name = "FullTrust")]
	internal class RadToolTipManagerDesigner : System.Web.UI.Design.ControlDesigner
	{
		/// <summary>
		/// Reassigned from Component on each GetDesignTimeHtml call.
		/// </summary>
		private RadToolTipManager manager;

		#pragma warning disable 1573
		/// <summary>
		/// Creates a design-time HTML that resembles a toolbar container. Intended to be used by other toolbar controls.
		/// </summary>
		/// <param name="title">Heading text.</param>
		/// <param name="subtitle">Additional text.</param>
		/// <param name="content">Content of the custom toolbar.</param>
		/// <param name="contentAttributes">The "style" attribute, value only, for the content area.</param>
		/// <param name="isError">Indication if the heading text refers to some error that should be displayed.</param>
		internal static string GetContainerDesignTimeHtml(string title, string subtitle,
			string content, string contentAttributes, bool isError)
		{
			string backgroundImage = string.Empty;
		 
			// When isError is set, the title is wrapped in a red span; otherwise it is inserted
			// exactly as given.
			string errorStyle = isError ?
				string.Format(CultureInfo.InvariantCulture, "<span style=\"color:red\">{0}</span>", title) :
				title;

			// For example, subtitle "Manager1" becomes " - Manager1"; a null or empty subtitle
			// adds nothing after the bold title.
			string formattedSubTitle = !string.IsNullOrEmpty(subtitle) ?
				string.Format(CultureInfo.InvariantCulture, " - {0}", subtitle) :
				string.Empty;

			string formattedContent = string.Empty;
			// A second row appears if either content or contentAttributes is non-empty.
			// contentAttributes is written raw inside the opening td tag, so passing
			// style="padding:2px" yields <td style="padding:2px">.
			if (!string.IsNullOrEmpty(content) ||
				!string.IsNullOrEmpty(contentAttributes))
			{
				formattedContent = string.Format(CultureInfo.InvariantCulture,
@"
<tr>
<td {1}>{0}</td>
</tr>
", content, contentAttributes);

			}
			// The placeholders are {0} the background fragment, {1} the title, {2} the subtitle
			// and {3} the optional content row. Doubled quotes in the verbatim string are literal
			// quote marks.
			return String.Format(CultureInfo.InvariantCulture,
@"<table style=""height:40px;background-color:#DDDDDD;border:1px solid #CCCCCC;"" cellspacing=""0"" cellpadding=""0"">
<tr>
<td nowrap style=""font:messagebox;color:#444444;{0}background-position:bottom;background-repeat:repeat-x;padding:4px;""><strong>{1}</strong>{2}</td>
</tr>{3}
</table>", backgroundImage, errorStyle, formattedSubTitle, formattedContent);
		}

		#pragma warning restore 1573
		/// <summary>
		/// Null content and attributes mean no content row is ever produced on this path.
		/// </summary>
		internal static string GetStandardDesignTimeHtml(string title, string subtitle, bool isError)
		{
			return GetContainerDesignTimeHtml(title, subtitle, null,
				null, isError);
		}

		public override string GetDesignTimeHtml()
		{
			// The heading shows the runtime type name, so a subclass shows its own name; for a
			// manager with ID "Manager1" the output is the bold name followed by " - Manager1".
			manager = (RadToolTipManager)this.Component;

			return GetStandardDesignTimeHtml(
				manager.GetType().Name,
				manager.ID,
				false);
		}

		/// <summary>
		/// An empty control gets the same box as a populated one.
		/// </summary>
		protected override string GetEmptyDesignTimeHtml()
		{
			return GetDesignTimeHtml();
		}

		/// <summary>
		/// The exception is not shown; the designer always gets the same fixed message.
		/// </summary>
		protected override string GetErrorDesignTimeHtml(Exception e)
		{
			return CreatePlaceHolderDesignTimeHtml("There was an error rendering the control.<br/>Check to make sure all properties are valid.");
		}

		/// <summary>
		/// A fresh collection is built on every get: inherited lists first, then the manager's own
		/// list.
		/// </summary>
		public override DesignerActionListCollection ActionLists
		{
			get
			{
				DesignerActionListCollection actionLists = new DesignerActionListCollection();
				actionLists.AddRange(base.ActionLists);
				actionLists.Add(new RadToolTipManagerDesignerActionList(this, this.Component));
				return actionLists;
			}
		}
	}
}
