/*
 * Describes an association between an entity property and a related query, built once from an
 * EntityAssociationAttribute and exposed through read-only overrides. The constructor resolves
 * every name in the attribute eagerly. Key members and the display member resolve against the
 * property's declaring type. The related query resolves through the declaring type's container
 * model, and the related keys and related display member resolve against that query's element
 * type. Nothing is recomputed afterwards, so each getter just returns a cached field.
 */
using System.Collections.ObjectModel;
using SelleZo.Sequence.DataAnnotations;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Data.Modeling
{
    internal class AttributedEntityAssociation : EntityAssociation
    {
        #region Private Fields
        private EntityName name;
        private EntityProperty member;
        private bool isForeignKey;
        private ReadOnlyCollection<EntityProperty> keyMembers;
        private EntityProperty displayProperty;

        private EntityQuery relatedQuery;
        private EntityProperty relatedDisplayMember;
        private ReadOnlyCollection<EntityProperty> relatedKeyMembers;

        private bool isMany;
        private EntityVisibilityKind attachmentVisibility;

        #endregion

        internal AttributedEntityAssociation(AttributedEntityProperty member, EntityAssociationAttribute association)
        {
            this.name = association.AssociationName;
            this.member = member;
            this.isForeignKey = association.IsForeignKey;

            this.keyMembers = member.DeclaringType.MakeKeys(association.KeyMembers);
            this.attachmentVisibility = association.AttachmentVisibility;

            // The related query is looked up through the model, not only this container. A missing
            // query aborts construction through ThrowUtilEx rather than leaving relatedQuery null
            // for the steps below, which dereference it.
            this.relatedQuery = member.DeclaringType.Container.Model.GetQuery(association.RelatedQuery);
            if (this.relatedQuery == null)
                throw ThrowUtilEx.EntityQueryDoesNotExist(association.RelatedQuery);

            this.relatedKeyMembers = this.relatedQuery.ElementType.MakeKeys(association.RelatedKeyMembers);
            // IsMany is not taken from the attribute; it follows whether the member's CLR type
            // passes IsEnumerableType.
            this.isMany = member.ClrType.IsEnumerableType();

            // Display members are optional: a null or empty name leaves the field null, so
            // DisplayMember and RelatedDisplayMember can return null.
            if (!string.IsNullOrEmpty(association.RelatedDisplayMember))
                this.relatedDisplayMember = this.relatedQuery.ElementType.GetMember(association.RelatedDisplayMember);

            if (!string.IsNullOrEmpty(association.DisplayMember))
                this.displayProperty = member.DeclaringType.GetMember(association.DisplayMember);
        }
  
        public override EntityName Name
        {
            get { return name; }
        }

        public override EntityProperty Member
        {
            get { return member; }
        }

        public override bool IsForeignKey
        {
            get { return isForeignKey; }
        }

        public override ReadOnlyCollection<EntityProperty> KeyMembers
        {
            get { return keyMembers; }
        }

        public override EntityProperty DisplayMember
        {
            get { return displayProperty; }
        }

        public override EntityQuery RelatedQuery
        {
            get { return relatedQuery; }
        }

        public override EntityProperty RelatedDisplayMember
        {
            get { return relatedDisplayMember; }
        }

        public override ReadOnlyCollection<EntityProperty> RelatedKeyMembers
        {
            get { return relatedKeyMembers; }
        }

        public override bool IsMany
        {
            get { return isMany; }
        }

        public override EntityVisibilityKind AttachmentVisibility
        {
            get { return this.attachmentVisibility; }
        }
    }

}
