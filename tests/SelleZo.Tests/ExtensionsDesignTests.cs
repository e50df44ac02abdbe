/*
 * Tests the data model designer from three sides. A type description provider built over a query
 * decides which properties the grid lists for each entity member. The design utilities round-trip
 * an EntityDataModel through a state string. A list box extension matches a stored table name
 * against the listed ones. Each test builds its own model or control, so the tests share no state.
 */
using System.ComponentModel;
using System.Linq;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Data.Modeling.Emit;
using SelleZo.Sequence.Design.ComponentModel;
using SelleZo.Sequence.Design.Web.UI.Extensions.DataModel;
using Xunit;
using DesignUtils = SelleZo.Sequence.Design.Web.UI.Utils;

namespace SelleZo.Tests
{
    /// <summary>
    /// The data model designer (042): the property grid's view of an entity's members, and the data model
    /// its wizards keep between postbacks.
    /// </summary>
    public class ExtensionsDesignTests
    {
        /// <summary>
        /// Builds a new model with one container that holds an Order entity and an Orders query
        /// whose element type is Order. The query comes back through the out parameter so the tests
        /// can hand it to the type description provider.
        /// </summary>
        private static EntityTypeBuilder DefineEntity(out EntityQueryBuilder query)
        {
            var model = EntityModelBuilder.Create();
            var container = model.DefineContainer();
            var entity = container.DefineEntity("Order");
            query = container.DefineQuery("Orders");
            query.ElementType = "Order";
            return entity;
        }

        [Fact]
        public void MemberGridShowsAttachmentVisibilityOnlyForAttachmentAssociations()
        {
            EntityQueryBuilder query;
            var entity = DefineEntity(out query);
            var customer = entity.DefineAssociation("Customer", false);
            customer.TypeKind = EntityTypeKind.EntityReference;
            var files = entity.DefineAssociation("Files", true);
            files.TypeKind = EntityTypeKind.Attachment;
            var total = entity.DefineProperty("Total");

            // The other two constructor arguments are null, so every descriptor asked for below is
            // built from the query alone.
            var provider = new EntityMemberBuilderTypeDescriptionProvider(null, query, null);

            var customerProps = provider.GetTypeDescriptor(customer).GetProperties().Cast<PropertyDescriptor>().Select(p => p.Name).ToList();
            var filesProps = provider.GetTypeDescriptor(files).GetProperties().Cast<PropertyDescriptor>().Select(p => p.Name).ToList();
            // Customer is an EntityReference association, so its grid offers the related query but
            // not attachment visibility. Files is an Attachment association and is the one that
            // lists it.
            Assert.DoesNotContain("AttachmentVisibility", customerProps);
            Assert.Contains("RelatedEntityQuery", customerProps);
            Assert.Contains("AttachmentVisibility", filesProps);

            // A property's descriptor gives the editors the property they edit.
            var totalDescriptor = Assert.IsType<EntityPropertyBuilderDescriptor>(provider.GetTypeDescriptor(total));
            Assert.Same(total, totalDescriptor.Property);
        }

        [Fact]
        public void WizardStateKeepsTheDataModel()
        {
            const string fragment = "<EntityModel xmlns=\"http://pmnsoft.com/sequence/2010/11/data/modeling\" />";
            var dataModel = new EntityDataModel { EntityModelFragment = fragment };

            // The model goes into a string that can be kept between postbacks, then comes back as
            // a separate instance with the same fragment.
            string state = DesignUtils.DataModelSerializer(dataModel);
            EntityDataModel restored = DesignUtils.DataModelDeserializer(state);

            Assert.False(string.IsNullOrEmpty(state));
            Assert.NotSame(dataModel, restored);
            Assert.Equal(fragment, restored.EntityModelFragment);
            // An empty state string gives null rather than an empty model, so a wizard with no
            // saved state has no model.
            Assert.Null(DesignUtils.DataModelDeserializer(string.Empty));
        }

        [Fact]
        public void TableListSelectsAStoredNameUnderTheDefaultConnection()
        {
            // The listed item joins a prefix, the default connection name after a dot and the
            // table path after a colon. The stored name below lacks only the connection part.
            string listed = "user." + DbConnectionDefinition.DefaultConnectionName + ":Sales/Orders";
            var list = new ListBox();
            list.Items.Add(listed);

            // A name stored without a connection name is the listed one on the default connection.
            Assert.True(list.TrySetSelectedValueAdvanced("user:Sales/Orders"));
            Assert.Equal(listed, list.SelectedValue);
            // A name that is not listed selects nothing.
            Assert.False(list.TrySetSelectedValueAdvanced("Customers"));
            // A failed match also clears the selection, so SelectedIndex goes back to -1 instead
            // of staying on the item selected just before.
            Assert.Equal(-1, list.SelectedIndex);
        }
    }
}
