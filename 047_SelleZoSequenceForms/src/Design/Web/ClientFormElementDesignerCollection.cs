/*
 * Builds the ordered list of client designers for a sequence of form elements. Text, end tags and
 * plain elements are merged into one plain-HTML entry. Each control gets its own entry, and the
 * pending markup is flushed first so document order is kept. Directives are dropped, and
 * non-visual controls are left out when the current session's options say not to display them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using SelleZo.Sequence.Forms.Design.Utility;

namespace SelleZo.Sequence.Forms.Design.Web
{
	public sealed class ClientFormElementDesignerCollection : List<ClientFormElementDesigner>
	{
		public ClientFormElementDesignerCollection()
		{

		}

		internal void Initialize(IFormDocument document)
		{
			Initialize(document.Elements);
		}

		internal void Initialize(IEnumerable<IFormElement> elements)
		{
			Initialize(elements, false);
		}

		/// <summary>
		/// A null sequence leaves the list unchanged. For example, text "a", a plain div, control C
		/// and text "b" give three entries: HTML "a" plus the div's HTML, then C, then HTML "b".
		/// </summary>
		internal void Initialize(IEnumerable<IFormElement> elements, bool isNew)
		{
			if (elements == null)
			{
				return;
			}
			StringBuilder plainHtml = null;
			foreach (var element in elements)
			{
				// Text and end elements go into the buffer as their ToString output; the buffer is
				// created on first use.
				if (element.IsText || element.IsEndElement)
				{
					if (plainHtml == null)
					{
						plainHtml = new StringBuilder();
					}
					plainHtml.Append(element.ToString());
				}
				else if (!element.IsDirective)
				{
					// Null when the element has no designer or a designer of another kind; both
					// plain elements and controls fall back on this.
					var elementDesigner = element.Designer as FormElementDesigner;
					// A plain element uses its designer's design-time HTML when it has one, else
					// its own markup, and joins the current run of plain HTML.
					if (element.IsElement)
					{
						if (plainHtml == null)
						{
							plainHtml = new StringBuilder();
						}
						if (elementDesigner != null)
						{
							plainHtml.Append(elementDesigner.DesignTimeHtml);
						}
						else
						{
							plainHtml.Append(element.ToString());
						}
					}
					else
					{
						// Any other non-directive element is treated as a control. The buffered
						// markup is emitted first so it comes before the control in the list.
						if (plainHtml != null)
						{
							var clientDesigner = new ClientFormElementDesigner();
							clientDesigner.Initialize(plainHtml.ToString());
							Add(clientDesigner);
							plainHtml = null;
						}
						// With no session on this thread, or no FormElementDesigner, the control
						// gets no entry at all, though the buffer has already been flushed.
						var session = FormDesignSession.Current;
						if (session != null && elementDesigner != null)
						{
							var htmlControlDesigner = elementDesigner as HtmlControlDesignerAdapter;
							if (htmlControlDesigner != null)
							{
								var optionService = session.GetService<IFormDesignerOptionService>();
								// The control is skipped only when options exist,
								// DisplayNonVisualControls is false and the control type carries
								// NonVisualControlAttribute. A missing service or missing options
								// means the control is shown.
								if (optionService != null && optionService.Options != null
									&& !optionService.Options.DisplayNonVisualControls
									&& Attribute.IsDefined(htmlControlDesigner.ControlType, typeof(NonVisualControlAttribute)))
								{
									// skip rendering non-visual control
									continue;
								}
							}

							var clientDesigner = new ClientFormElementDesigner();
							clientDesigner.Initialize(elementDesigner, isNew);
							Add(clientDesigner);
						}
					}
				}
			}
			// Markup after the last control would otherwise be lost, so it is added as a final
			// plain-HTML entry.
			if (plainHtml != null)
			{
				var clientDesigner = new ClientFormElementDesigner();
				clientDesigner.Initialize(plainHtml.ToString());
				Add(clientDesigner);
			}
		}
	}
}
