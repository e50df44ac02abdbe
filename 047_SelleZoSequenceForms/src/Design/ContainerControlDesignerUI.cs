/*
 * Builds the design-time view for a container control as a single editable region tied to an HTML
 * placeholder. The region's content is read from and written to the wrapped designer adapter
 * through its tag interface. GetViewRendering must run while the adapter is still held. After
 * Dispose clears it, ControlDesigner turns null and no rendering is produced.
 */
namespace SelleZo.Sequence.Forms.Design
{
    using System;
    using System.Web.UI;
    using System.Web.UI.Design;

    internal sealed class ContainerControlDesignerUI : IDisposable
    {
        private ControlDesignerAdapter designerAdapter;

        internal ContainerControlDesignerUI(ControlDesignerAdapter designerAdapter)
        {
            this.designerAdapter = designerAdapter;
        }

        internal ControlDesigner ControlDesigner
        {
            get
            {
                if (designerAdapter == null) return null;
                return designerAdapter.ControlDesigner;
            }
        }

        internal ViewRendering GetViewRendering()
        {
            ViewRendering renderer = null;

            if (ControlDesigner != null)
            {
                // content body
                string contentDesignTimeHtml =
                    "<span style='width:100%;height:100%' " + DesignerRegion.DesignerRegionAttributeName + "='0'></span>";

                // content body editable region
                EditableDesignerRegion contentBodyRegion =
                    new ContainerControlDesignerRegion(this, "Content");
                contentBodyRegion.Description = @"DefaultContainerControlDesignerDescription";
                // Stores the designed control in the region's property bag, under the Control type
                // key.
                contentBodyRegion.Properties[typeof(Control)] = (Control)ControlDesigner.Component;

                // content rendering
                DesignerRegionCollection regions = new DesignerRegionCollection();
                regions.Add(contentBodyRegion);

                // The span's region attribute value 0 is the index of the content region, which is
                // the only region added to the collection.
                renderer = new ViewRendering(contentDesignTimeHtml, regions);
            }

            return renderer;
        }

        private string GetEditableRegionContent()
        {
            // The adapter must also implement IControlDesignerTag, or this cast throws.
            return ((IControlDesignerTag)designerAdapter).GetContent();
        }

        private void SetEditableRegionContent(string content)
        {
            ((IControlDesignerTag)designerAdapter).SetContent(content);
        }

        public void Dispose()
        {
            designerAdapter = null;
        }

        internal class ContainerControlDesignerRegion : EditableDesignerRegion
        {
            ContainerControlDesignerUI containerControlDesignerUI;

            /// <summary>
            /// The base designer is taken from the outer object, so the region must be created
            /// before Dispose, while ControlDesigner is still non-null.
            /// </summary>
            internal ContainerControlDesignerRegion(ContainerControlDesignerUI containerControlDesignerUI, string name)
                : base(containerControlDesignerUI.ControlDesigner, name)
            {
                this.containerControlDesignerUI = containerControlDesignerUI;
            }

            public override string Content
            {
                get { return containerControlDesignerUI.GetEditableRegionContent(); }
                set { containerControlDesignerUI.SetEditableRegionContent(value); }
            }
        }
    }
}
