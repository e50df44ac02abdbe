/*
 * Describes one entity type of a container: its name, data source, display member and an ordered
 * set of members that are either properties or associations. Both kinds share one dictionary keyed
 * case-insensitively by name, so a property and an association cannot share a name, and the typed
 * getters filter by kind. Each defined member gets a Position from a counter that starts at 1 and
 * that ClearMembers resets. Data source and display member are stored in the EntityTypeAttribute,
 * while the name and State stay on the builder.
 */
namespace SelleZo.Sequence.Data.Modeling.Emit
{   
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using SelleZo.Sequence.ComponentModel;
    using SelleZo.Sequence.Collections;
    using SelleZo.Sequence.DataAnnotations;

    public sealed class EntityTypeBuilder : IEntityModelBuilderElement
    {
        private int lastDefinedMemberPosition;
        private EntityContainerBuilder container;
        private string name;
        /// <summary>
        /// Holds properties and associations together; Members lists both, while Properties and
        /// Associations filter by builder type.
        /// </summary>
        private OrderedDictionary<string, EntityMemberBuilder> members;
        private object state;
        private EntityTypeAttribute attribute;

        internal EntityTypeBuilder(EntityContainerBuilder container, string name, EntityTypeAttribute attribute)
        {
            this.container = container;
            this.name = name;
            this.attribute = attribute;
            // OrdinalIgnoreCase makes "Name" and "NAME" the same member.
            this.members = new OrderedDictionary<string, EntityMemberBuilder>(StringComparer.OrdinalIgnoreCase);
            this.lastDefinedMemberPosition = 0;
        }

        [IgnoreValidation]
        public EntityContainerBuilder Container
        {
            get
            {
                return this.container;
            }
        }

        public String Name
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
            }
        }

        public String DataSource
        {
            get
            {
                return this.attribute.DataSource;
            }
            set
            {
                this.attribute.DataSource = value;
            }
        }

        public String DisplayMember
        {
            get
            {
                return this.attribute.DisplayMember;
            }
            set
            {
                this.attribute.DisplayMember = value;
            }
        }

        [IgnoreValidation]
        public ReadOnlyCollection<EntityMemberBuilder> Members
        {
            get
            {
                // ToList copies the values, so later additions or removals do not show up in a
                // collection already returned.
                return new ReadOnlyCollection<EntityMemberBuilder>(this.members.Values.ToList());
            }
        }

        public ReadOnlyCollection<EntityPropertyBuilder> Properties
        {
            get
            {
                // OfType keeps only property builders, in the order the dictionary yields them,
                // and copies them into a new list.
                return new ReadOnlyCollection<EntityPropertyBuilder>(this.members.Values.OfType<EntityPropertyBuilder>().ToList());
            }
        }

        [IgnoreValidation]
        public ReadOnlyCollection<EntityAssociationBuilder> Associations
        {
            get
            {
                return new ReadOnlyCollection<EntityAssociationBuilder>(this.members.Values.OfType<EntityAssociationBuilder>().ToList());
            }
        }

        [IgnoreValidation]
        public Object State
        {
            get
            {
                return this.state;
            }
            set
            {
                this.state = value;
            }
        }

        [IgnoreValidation]
        internal EntityTypeAttribute Attribute
        {
            get
            {
                return this.attribute;
            }
        }

        public EntityPropertyBuilder GetProperty(string propertyName)
        {
            EntityMemberBuilder retVal = null;
            this.members.TryGetValue(propertyName, out retVal);
            // The as cast returns null both for an unknown name and for a name held by an
            // association.
            return retVal as EntityPropertyBuilder;
        }

        public EntityPropertyBuilder DefineProperty(string propertyName)
        {
            return DefineProperty(propertyName, new EntityPropertyAttribute());
        }

        public void RemoveProperty(string propertyName)
        {
            // RemoveMember does not check the kind, so this also removes an association of the
            // same name.
            this.RemoveMember(propertyName);
        }

        public EntityAssociationBuilder GetAssociation(string propertyName)
        {
            EntityMemberBuilder retVal = null;
            this.members.TryGetValue(propertyName, out retVal);
            return retVal as EntityAssociationBuilder;
        }

        public EntityAssociationBuilder DefineAssociation(string propertyName, bool isMany)
        {
            return DefineAssociation(propertyName, isMany, new EntityAssociationAttribute());
        }

        public void RemoveAssociation(string propertyName)
        {
            // Like RemoveProperty, this removes whatever member has that name, property or
            // association.
            this.RemoveMember(propertyName);
        }

        internal EntityPropertyBuilder DefineProperty(string propertyName, EntityPropertyAttribute propertyAttribute)
        {
            EntityPropertyBuilder member = new EntityPropertyBuilder(this, propertyName, propertyAttribute);
            AddMember(propertyName, member);
            return member;
        }

        internal EntityAssociationBuilder DefineAssociation(string propertyName, bool isMany, EntityAssociationAttribute associationAttribute)
        {
            EntityAssociationBuilder member = new EntityAssociationBuilder(this, propertyName, isMany, associationAttribute);
            AddMember(propertyName, member);
            return member;
        }

        internal void ClearMembers()
        {
            this.members.Clear();
            // Resetting the counter makes the next defined member start again at Position 1.
            this.lastDefinedMemberPosition = 0;
        }

        private void AddMember(string propertyName, EntityMemberBuilder member)
        {
            this.members.Add(propertyName, member);
            // Position is set only after Add returns. Defining Id then Name gives 1 and 2, and
            // removing Id leaves Name at 2.
            member.Position = ++this.lastDefinedMemberPosition;
        }

        private void RemoveMember(string propertyName)
        {
            this.members.Remove(propertyName);
        }

        #region IModelBuilderElement Members

        IEntityModelBuilderElement IEntityModelBuilderElement.Parent
        {
            // The container is this type's parent in the tree of model builder elements.
            get { return this.Container; }
        }

        #endregion
    }
}
