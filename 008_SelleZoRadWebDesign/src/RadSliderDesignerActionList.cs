/*
 * Builds the slider's smart-tag panel with seven editable slider properties, five learning links
 * and then the base list's items. GetSortedActionItems adds property items by name; the panel
 * binds each name to the matching public property of this class. Each getter reads the live
 * control through Slider, and each setter hands the new value to the base SetPropertyValue by
 * name. Each link item names one private Open* method, which passes a fixed address and caption to
 * the base OpenResource.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    internal class RadSliderDesignerActionList : RadWebControlDesignerActionList
    {
        /// <summary>
        /// Read by Slider to reach the component being designed.
        /// </summary>
        private RadSliderDesigner _designer;

        public RadSliderDesignerActionList(RadSliderDesigner designer, IComponent component)
            : base(designer, component)
        {
            this._designer = designer;
        }

        protected override string ProductName
        {
            get
            {
                return "Slider";
            }
        }

        /// <summary>
        /// Each item's member name must match one of the private Open* methods below exactly,
        /// because the item is resolved by that string. The other arguments are the shown text, the
        /// "Learning" category and a description.
        /// </summary>
        protected override void AddControlSpecificResourceLinks(DesignerActionItemCollection actionItemsCollection)
        {
            actionItemsCollection.Add(new DesignerActionMethodItem(this, "OpenBehavior", "Behavior", "Learning", "Open resource"));
            actionItemsCollection.Add(new DesignerActionMethodItem(this, "OpenBindingRadSlider", "Binding", "Learning", "Open resource"));
            actionItemsCollection.Add(new DesignerActionMethodItem(this, "OpenSliderItems", "Slider Items", "Learning", "Open resource"));
            actionItemsCollection.Add(new DesignerActionMethodItem(this, "OpenSliderSteps", "Slider Steps", "Learning", "Open resource"));
            actionItemsCollection.Add(new DesignerActionMethodItem(this, "OpenSliderTicks", "Slider Ticks", "Learning", "Open resource"));
        }

        /// <summary>
        /// Each Open* method only forwards a fixed address and the caption "Open Resource" to the
        /// base OpenResource.
        /// </summary>
        private void OpenBehavior()
        {
            OpenResource("http://docs.vendor.example/devtools/aspnet-ajax/controls/slider/getting-started/behavior", "Open Resource");
        }

        private void OpenBindingRadSlider()
        {
            OpenResource("http://docs.vendor.example/devtools/aspnet-ajax/controls/slider/data-binding/binding-radslider-to-asp-datasource-components", "Open Resource");
        }

        private void OpenSliderItems()
        {
            OpenResource("http://demos.vendor.example/aspnet-ajax/slider/examples/slideritems/defaultcs.aspx", "Open Resource");
        }

        private void OpenSliderSteps()
        {
            OpenResource("http://demos.vendor.example/aspnet-ajax/slider/examples/slidersteps/defaultcs.aspx", "Open Resource");
        }

        private void OpenSliderTicks()
        {
            OpenResource("http://demos.vendor.example/aspnet-ajax/slider/examples/ticks/defaultcs.aspx", "Open Resource");
        }

        /// <summary>
        /// The seven property items come first, in the order written, all under "General". The base
        /// items follow them.
        /// </summary>
        public override DesignerActionItemCollection GetSortedActionItems()
        {
            DesignerActionItemCollection sortedActionItems = new DesignerActionItemCollection();
            // The first argument of each item must equal a public property name of this class, or
            // the panel cannot bind it.
            sortedActionItems.Add(new DesignerActionPropertyItem("SelectionStart", "SelectionStart: ", "General", "Sets the selection start."));
            sortedActionItems.Add(new DesignerActionPropertyItem("SelectionEnd", "SelectionEnd: ", "General", "Sets the selection end."));
            sortedActionItems.Add(new DesignerActionPropertyItem("TrackPosition", "TrackPosition: ", "General", "Sets the track position."));
            sortedActionItems.Add(new DesignerActionPropertyItem("MinimumValue", "MinimumValue: ", "General", "Sets the minimum value."));
            sortedActionItems.Add(new DesignerActionPropertyItem("MaximumValue", "MaximumValue: ", "General", "Sets the maximum value."));
            sortedActionItems.Add(new DesignerActionPropertyItem("LargeChange", "LargeChange: ", "General", "Sets the large change."));
            sortedActionItems.Add(new DesignerActionPropertyItem("SmallChange", "SmallChange: ", "General", "Sets the small change."));

            // Appends the base list's items after the slider-specific ones.
            CopyActionItemsTo(base.GetSortedActionItems(), sortedActionItems);
            return sortedActionItems;
        }

        /// <summary>
        /// Casts on every access, so a designer whose component is not a RadSlider makes each
        /// property getter throw.
        /// </summary>
        private RadSlider Slider
        {
            get
            {
                return (RadSlider)_designer.Component;
            }
        }

        /// <summary>
        /// Reads from the control, but writes by name through SetPropertyValue rather than
        /// assigning the control's property directly.
        /// </summary>
        public decimal SelectionStart
        {
            get
            {
                return Slider.SelectionStart;
            }
            set
            {
                SetPropertyValue("SelectionStart", value);
            }
        }

        public decimal SelectionEnd
        {
            get
            {
                return Slider.SelectionEnd;
            }
            set
            {
                SetPropertyValue("SelectionEnd", value);
            }
        }

        public SliderTrackPosition TrackPosition
        {
            get
            {
                return Slider.TrackPosition;
            }
            set
            {
                SetPropertyValue("TrackPosition", value);
            }
        }

        /// <summary>
        /// No range checks are made here: a minimum above the maximum, or a selection outside them,
        /// is passed on unchanged.
        /// </summary>
        public decimal MinimumValue
        {
            get
            {
                return Slider.MinimumValue;
            }
            set
            {
                SetPropertyValue("MinimumValue", value);
            }
        }

        public decimal MaximumValue
        {
            get
            {
                return Slider.MaximumValue;
            }
            set
            {
                SetPropertyValue("MaximumValue", value);
            }
        }

        /// <summary>
        /// The string passed to SetPropertyValue must stay equal to the property name, as in every
        /// setter here.
        /// </summary>
        public decimal LargeChange
        {
            get
            {
                return Slider.LargeChange;
            }
            set
            {
                SetPropertyValue("LargeChange", value);
            }
        }

        public decimal SmallChange
        {
            get
            {
                return Slider.SmallChange;
            }
            set
            {
                SetPropertyValue("SmallChange", value);
            }
        }
    }
}
