using System.Collections.Generic;
using SelleZo.Rad.Web.UI;
using Xunit;

namespace SelleZo.Tests
{
    /// <summary>
    /// The web controls' behaviour the designer's organization pages rest on: the roles-in-group
    /// grid adds an employee on its insert row's command, the add-roles page moves employees between
    /// two lists and takes one out again by the item itself.
    /// </summary>
    public class OrganizationEditorControlsTests
    {
        public class Employee
        {
            public int Id { get; set; }
            public string Name { get; set; }
        }

        [Fact]
        public void InsertRowsPerformInsertRaisesTheGridsInsertCommandAndNotDelete()
        {
            RadGrid grid = new RadGrid { ID = "RolesInGroupGrid" };
            grid.DataSource = new[] { new Employee { Id = 7, Name = "Ann" } };
            grid.DataBind();
            List<string> raised = new List<string>();
            grid.InsertCommand += (sender, e) => raised.Add("insert:" + e.CommandName);
            grid.DeleteCommand += (sender, e) => raised.Add("delete:" + e.CommandName);

            GridItem row = grid.MasterTableView.GetItems(GridItemType.Item)[0];
            row.FireCommandEvent(RadGrid.PerformInsertCommandName, string.Empty);

            Assert.Equal(new[] { "insert:PerformInsert" }, raised);
        }

        [Fact]
        public void AnItemMovedToAnotherListIsRemovedFromThatListByItself()
        {
            RadListBox available = new RadListBox { ID = "Available" };
            RadListBox selected = new RadListBox { ID = "Selected" };
            RadListBoxItem ann = new RadListBoxItem("Ann", "7");
            available.Items.Add(ann);

            Assert.True(available.Transfer(new[] { ann }, selected));
            Assert.Empty(available.Items);
            Assert.Same(ann, selected.Items[0]);

            ann.Remove();

            Assert.Empty(selected.Items);
        }
    }
}
