/*
 * Flattens one designer region into plain properties that can be sent to the browser. Initialize
 * copies the base region settings, then editable and templated settings when the region is of
 * those kinds. When the region has its own document, it also builds the nested element designers.
 * Properties for a kind the region is not stay at their defaults, for example false for IsTemplate
 * on a plain region.
 */
using System.Web;
using SelleZo.Sequence.Forms.Design;

namespace SelleZo.Sequence.Forms.Design.Web
{
	public class ClientDesignerRegion
	{
		public ClientDesignerRegion()
		{

		}

		public int RegionIndex
		{
			get;
			set;
		}

		public string Name
		{
			get;
			set;
		}

		public string DisplayName
		{
			get;
			set;
		}

		public string Description
		{
			get;
			set;
		}

		public bool EnsureSize
		{
			get;
			set;
		}

		public virtual bool Highlight
		{
			get;
			set;
		}

		public virtual bool Selectable
		{
			get;
			set;
		}

		public virtual bool Selected
		{
			get;
			set;
		}

		public bool IsEditable
		{
			get;
			set;
		}

		public ClientFormElementDesignerCollection Designers
		{
			get;
			set;
		}

		public bool ServerControlsOnly
		{
			get;
			set;
		}

		public bool SupportsDataBinding
		{
			get;
			set;
		}

		public bool IsTemplate
		{
			get;
			set;
		}

		public bool IsSingleInstanceTemplate
		{
			get;
			set;
		}

		public bool TemplateDefinitionAllowEditing
		{
			get;
			set;
		}

		/// <summary>
		/// The adapter's own RegionIndex is copied, not a position computed here, so the index the
		/// client sees matches the one the adapter reports.
		/// </summary>
		internal void Initialize(DesignerRegionAdapter regionAdapter)
		{
			this.RegionIndex = regionAdapter.RegionIndex;
			this.Name = regionAdapter.Region.Name;
			this.DisplayName = regionAdapter.Region.DisplayName;
			this.Description = regionAdapter.Region.Description;
			this.EnsureSize = regionAdapter.Region.EnsureSize;
			this.Highlight = regionAdapter.Region.Highlight;
			this.Selectable = regionAdapter.Region.Selectable;
			this.Selected = regionAdapter.Region.Selected;
			

			// Only editable regions set IsEditable, ServerControlsOnly and SupportsDataBinding;
			// for any other region all three keep false.
			if (regionAdapter.Region is System.Web.UI.Design.EditableDesignerRegion)
			{
				var editableDesignerRegion = (System.Web.UI.Design.EditableDesignerRegion)regionAdapter.Region;
				this.IsEditable = true;
				this.ServerControlsOnly = editableDesignerRegion.ServerControlsOnly;
				this.SupportsDataBinding = editableDesignerRegion.SupportsDataBinding;


				// TemplatedEditableDesignerRegion derives from EditableDesignerRegion, so this
				// check only runs inside the editable branch. Template settings are therefore
				// never set without IsEditable.
				if (regionAdapter.Region is System.Web.UI.Design.TemplatedEditableDesignerRegion)
				{
					var templatedEditableDesignerRegion = (System.Web.UI.Design.TemplatedEditableDesignerRegion)regionAdapter.Region;
					this.IsTemplate = true;
					this.IsSingleInstanceTemplate = templatedEditableDesignerRegion.IsSingleInstanceTemplate;
					this.TemplateDefinitionAllowEditing = templatedEditableDesignerRegion.TemplateDefinition.AllowEditing;
				}
			}

			// Designers stays null for a region with no document, so the client must treat a
			// missing list as "no nested content" rather than an empty one.
			if (regionAdapter.Document != null)
			{
				Designers = new ClientFormElementDesignerCollection();
				Designers.Initialize(regionAdapter.Document);
			}
		}	
	}
}
