/*
 * Turns one element designer into a serializable snapshot for the browser. It always holds the id
 * and design-time HTML; HTML control designers add tag, resize and move flags and the control type
 * name. Control designers also add template mode, their displayed regions (each a
 * ClientDesignerRegion, which can nest further element designers) and action-list flags. The
 * string overload sets only DesignTimeHtml, for runs of plain markup between controls.
 */
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Web;
using System.Web.UI;
using System.Web.UI.Design;
using SelleZo.Sequence.Forms.Design.Utility;

namespace SelleZo.Sequence.Forms.Design.Web
{
	public class ClientFormElementDesigner
	{
		private List<ClientDesignerRegion> regions;

		public ClientFormElementDesigner()
		{

		}

		public string Id
		{
			get;
			set;
		}

		public string ControlType
		{
			get;
			set;
		}

		public string TagName
		{
			get;
			set;
		}

		public string DesignTimeHtml
		{
			get;
			set;
		}

		public bool IsControlDesigner
		{
			get;
			set;
		}

		public bool AllowResize
		{
			get;
			set;
		}

		public bool AllowMove
		{
			get;
			set;
		}

		public bool SupportsRegions
		{
			get;
			set;
		}

		public bool SupportsTemplates
		{
			get;
			set;
		}

		public bool InTemplateMode
		{
			get;
			set;
		}

		/// <summary>
		/// Assignments are ignored; the list is only created inside Initialize and stays null for
		/// designers without displayed regions.
		/// </summary>
		public List<ClientDesignerRegion> Regions
		{
			get { return regions; }
			set { }
		}

		public bool HasActionList
		{
			get;
			set;
		}

		public bool AutoShowActionList
		{
			get;
			set;
		}

		public int ContainingRegionIndex
		{
			get;
			set;
		}

		internal void Initialize(FormElementDesigner elementDesigner)
		{
			Initialize(elementDesigner, false);
		}

		/// <summary>
		/// isNew marks elements that were just added. For these the action lists are scanned
		/// directly so the client can open an auto-show panel right away.
		/// </summary>
		internal void Initialize(FormElementDesigner elementDesigner, bool isNew)
		{
			this.Id = elementDesigner.Id;
			this.DesignTimeHtml = elementDesigner.DesignTimeHtml;

			// Any designer that is not an HtmlControlDesignerAdapter keeps only Id and
			// DesignTimeHtml.
			var htmlControlDesigner = elementDesigner as HtmlControlDesignerAdapter;
			if (htmlControlDesigner != null)
			{
				TagName = htmlControlDesigner.FormElement.TagName;
				AllowResize = htmlControlDesigner.AllowResize;
				AllowMove = htmlControlDesigner.AllowMove;
				ControlType = htmlControlDesigner.Control.GetType().Name;

				if (htmlControlDesigner is ControlDesignerAdapter)
				{
					var controlDesignerAdapter = (ControlDesignerAdapter)htmlControlDesigner;
					IsControlDesigner = true;
					InTemplateMode = controlDesignerAdapter.InTemplateMode;

					// A null DisplayedRegionAdapters means no regions. In that case
					// SupportsRegions, SupportsTemplates and Regions stay false or null.
					if (controlDesignerAdapter.DisplayedRegionAdapters != null)
					{
						SupportsRegions = true;

						// Template editing is a bit in the ViewFlags mask, so it is tested with a
						// bitwise AND rather than equality.
						if ((controlDesignerAdapter.ViewFlags & ViewFlags.TemplateEditing) != 0)
						{
							SupportsTemplates = true;
						}

						regions = new List<ClientDesignerRegion>();

						foreach (DesignerRegionAdapter regionAdapter in controlDesignerAdapter.DisplayedRegionAdapters)
						{
							var clientRegion = new ClientDesignerRegion();
							clientRegion.Initialize(regionAdapter);
							regions.Add(clientRegion);
						}
					}

					// The two flags can come from different lists. With lists [A: auto-show, no
					// items; B: not auto-show, 2 items], the first pass sets the auto-show flag
					// and the second the valid flag, and the loop then breaks.
					bool hasValidActionList = false, hasAutoShowActionList = false;
					if (isNew)
					{
						foreach (DesignerActionListWrapper item in controlDesignerAdapter.ActionLists)
						{
							if (item.AutoShow)
							{
								hasAutoShowActionList = true;
							}
							if (item.GetSortedActionItems().Count > 0)
							{
								hasValidActionList = true;
							}

							if (hasAutoShowActionList && hasValidActionList)
							{
								break;
							}
						}
					}
					else
					{
						// For existing elements only the adapter's HasActionList is used and the
						// auto-show flag stays false. As a result, AutoShowActionList can only be
						// true for new elements.
						hasValidActionList = controlDesignerAdapter.HasActionList;
					}

					this.HasActionList = hasValidActionList;
					// Auto-show needs a list with items too, so an auto-show list with no items
					// never opens an empty panel.
					this.AutoShowActionList = (hasValidActionList && hasAutoShowActionList);
				}
			}
		}

		/// <summary>
		/// Used for plain markup chunks that have no designer, so every other property keeps its
		/// default.
		/// </summary>
		internal void Initialize(string designTimeHtml)
		{
			this.DesignTimeHtml = designTimeHtml;
		}
	}
}
