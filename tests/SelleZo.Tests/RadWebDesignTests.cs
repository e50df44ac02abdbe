using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using SelleZo.Rad.Web.Design;
using SelleZo.Rad.Web.Design.Adapters;
using SelleZo.Rad.Web.UI;
using Xunit;

namespace SelleZo.Tests
{
    /// <summary>
    /// The design-time support of the Rad web controls (080, SelleZo.Rad.Web.Design.v8). Mono's
    /// ControlDesigner (its constructor and Initialize) and Control's IControlDesignerAccessor.UserData throw
    /// NotImplementedException, so neither a control designer nor a form designer adapter can be
    /// set up here; the smart tag and the adapters' property filter are tried on their own.
    /// </summary>
    public class RadWebDesignTests
    {
        /// <summary>
        /// The list box's smart tag: "Edit Items", the related list box, the flags, then the data
        /// key and sort fields before the text and value fields; "Add RadListBox" only while no
        /// related list box is named; a flag set on the tag reaches the list box.
        /// </summary>
        [Fact]
        public void ListBoxSmartTagOffersItsActionsAndSetsTheListBox()
        {
            RadListBox listBox = new RadListBox { ID = "Left", TransferToID = "Right" };
            // No designer: Mono's ControlDesigner can't be constructed; the tag's items and flags
            // read and write the list box itself.
            RadListBoxActionList actionList = new RadListBoxActionList(null, listBox);

            string[] members = actionList.GetSortedActionItems().Cast<DesignerActionItem>()
                .Select(i => i is DesignerActionMethodItem ? ((DesignerActionMethodItem)i).MemberName : ((DesignerActionPropertyItem)i).MemberName).ToArray();
            Assert.Equal(new[] { "EditItems", "TransferToID", "AllowDelete", "AllowReorder", "AllowTransfer", "AllowTransferDuplicates",
                "DataKeyField", "DataSortField", "DataTextField", "DataValueField" }, members);

            listBox.TransferToID = null;
            Assert.Contains(actionList.GetSortedActionItems().OfType<DesignerActionMethodItem>(), i => i.MemberName == "AddListBox");

            actionList.AllowReorder = true;
            actionList.DataTextField = "Name";
            Assert.True(listBox.AllowReorder);
            Assert.Equal("Name", listBox.DataTextField);
        }

        /// <summary>
        /// In the form designer the adapters of the Rad controls hide the embedded skin, script and
        /// theming switches and leave the other properties as they are.
        /// </summary>
        [Fact]
        public void AdaptersHideTheSkinSwitches()
        {
            RadButton button = new RadButton { ID = "Save", Text = "Save" };
            IDictionary properties = new Hashtable();
            foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(button))
                properties[property.Name] = property;

            RadControlDesignerAdapterHelper.FilterProperties(properties);

            Assert.False(((PropertyDescriptor)properties["Skin"]).IsBrowsable);
            Assert.False(((PropertyDescriptor)properties["EnableEmbeddedSkins"]).IsBrowsable);
            Assert.False(((PropertyDescriptor)properties["EnableTheming"]).IsBrowsable);
            Assert.True(((PropertyDescriptor)properties["Text"]).IsBrowsable);
        }
    }
}
