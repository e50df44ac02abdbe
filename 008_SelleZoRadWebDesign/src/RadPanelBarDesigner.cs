using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using SelleZo.Rad.Web.UI;
using System.Web.UI.Design;
using System.Design;
using System.Web.UI;

namespace SelleZo.Rad.Web.Design
{
	/// <summary>
	/// Designer for the RadPanelBar
	/// </summary>
	public class RadPanelBarDesigner : HierarchicalControlItemContainerDesigner<RadPanelItem>
	{
		/// <summary>
		/// Filled from Component on the first read of PanelBar.
		/// </summary>
		private RadPanelBar _panelBar;

		/// <summary>
		/// Gets an instance of the panel bar.
		/// </summary>
		public RadPanelBar PanelBar
		{
			get
			{
				if (_panelBar == null)
				{
					_panelBar = (RadPanelBar)Component;
				}
				return _panelBar;
			}
		}

		#region Overrided properties / methods - need for the normal base functionality

		/// <summary>
		/// Initializes the designer; also verifies that all items have valid templates consistent with the current templates
		/// </summary>
		/// <param name="component">RadPanelBar object</param>
		public override void Initialize(IComponent component)
		{
			// Every item is checked before base initialization, so an inconsistent template set
			// throws before the base designer is set up.
			foreach (var item in ((RadPanelBar)component).GetAllItems())
			{
                item.VerifyTemplatesConsistencyWithException();
			}

			base.Initialize(component);
		}

		/// <summary>
		/// Returns the custom actionlist, supporting the RadControls
		/// </summary>
        protected override ControlItemContainerActionList ActionList
		{
			get
			{
				return new RadPanelBarDesignerActionList(this, PanelBar);
			}
		}

		/// <summary>
		/// Returns the BindingCollectionEditor for the RadPanelBar
		/// </summary>
		protected override NavigationItemBindingCollectionEditor BindingCollectionEditor
		{
			get
			{
				return new NavigationItemBindingCollectionEditor(DesignerView, typeof(RadPanelItemBinding));
			}
		}

		/// <summary>
		/// Returns the displayed PanelBar name
		/// </summary>
		internal override string ControlItemContainerTitle
		{
			get
			{
				return "RadPanelBar";
			}
		}

		/// <summary>
		/// Returns the displayed PanelItem name
		/// </summary>
		internal override string ControlItemTitle
		{
			get
			{
				return "RadPanelItem";
			}
		}

		/// <summary>
		/// Returns the PanelBar short name
		/// </summary>
		internal override string ShortControlItemContainerName
		{
			get
			{
				return "PanelBar";
			}
		}

		/// <summary>
		/// Determines wether an item supports templates
		/// </summary>
		/// <param name="item">PanelItem object</param>
		/// <returns>True, if the item has no ContentTemplate; false, otherwise</returns>
		protected override bool ItemSupportsTemplate(ControlItem item)
		{
			// Items that already have a ContentTemplate report false here.
			return ((RadPanelItem)item).ContentTemplate == null;
		}

		/// <summary>
		/// Template groups collection
		/// </summary>
        public override TemplateGroupCollection TemplateGroups
		{
			get
			{
                // Groups are added to the collection returned by the base, so its own template
                // groups are kept.
                TemplateGroupCollection collection = base.TemplateGroups;

                // The content group is null when no item qualifies, and it is then skipped.
                TemplateGroup header = CreateTemplateGroup();
                if (header != null)
                {
                    collection.Add(header);
                }

                TemplateGroup headerTemplateGroup = CreateHeaderTemplateGroup();
                if (headerTemplateGroup != null)
                {
                    collection.Add(headerTemplateGroup);
                }

				return collection;
			}
		}


		#endregion

		#region Helper methods
		
		//Create a TemplateGroup supporting the ContentTemplate
		private TemplateGroup CreateTemplateGroup()
		{
			TemplateGroup group = null;

            // The group is created only on the first qualifying item, so it stays null when there
            // is none.
            foreach (var item in ((RadPanelBar)this.Component).GetAllChildren<ControlItem>())
			{
                if (ItemSupportsContentTemplate(item))
				{
					if (group == null)
					{
						group = new TemplateGroup("Content Templates");
					}

					string name = item.Text;
					if (string.IsNullOrEmpty(name))
					{
						// An untitled item is named with the item title plus the count of its
						// parent collection. For example, it becomes "RadPanelItem3" in a
						// collection of three.
						name = string.Format(ControlItemTitle + "{0}", item.ItemContainer.Items.Count);
					}

					TemplateDefinition def = new TemplateDefinition(this, name, item, "ContentTemplate");
					def.SupportsDataBinding = true;
					group.AddTemplateDefinition(def);
				}
			}

			return group;
		}

        private TemplateGroup CreateHeaderTemplateGroup()
        {
            TemplateGroup group = null;

            // Every item gets a header template entry with no filter, so this group is null only
            // when there are no items.
            foreach (var item in ((RadPanelBar)this.Component).GetAllChildren<ControlItem>())
            {
                if (group == null)
                {
                    group = new TemplateGroup("Header Templates");
                }

                string name = item.Text;
                if (string.IsNullOrEmpty(name))
                {
                    name = string.Format(ControlItemTitle + "{0}", item.ItemContainer.Items.Count);
                }

                TemplateDefinition def = new TemplateDefinition(this, name, item, "HeaderTemplate");
                def.SupportsDataBinding = true;
                group.AddTemplateDefinition(def);
            }

            return group;
        }

		//Check if an item supports content temlpate
		private static bool ItemSupportsContentTemplate(ControlItem item)
		{
			RadPanelItem panelItem = (RadPanelItem)item;

			// Only items with no ItemTemplate and no child items can take a content template.
			return panelItem.ItemTemplate == null && panelItem.Items.Count == 0;
		}
		
		#endregion
	}
}
