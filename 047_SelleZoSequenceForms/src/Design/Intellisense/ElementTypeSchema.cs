/*
 * Describes how a type's markup element is parsed for intellisense: whether it parses its
 * children, which type its children derive from, whether it holds mixed content, and its attribute
 * and child-element schemas. The constructor reads ParseChildren, PersistChildren and ITemplate
 * facts from the type; Init, which must follow, passes members to MemberSchemaFactory and derives
 * the remaining values. TypeSchemaCache builds each instance once and runs Init on it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Web.UI;


namespace SelleZo.Sequence.Forms.Design.Intellisense
{
  

    internal class ElementTypeSchema : TypeSchema
    {
        #region Fields

        /// <summary>
        /// Set only in the constructor and read by InitMixedAttribute.
        /// </summary>
        private bool parseChildren;
        private bool customPersist;
        private bool isTemplateDerived;
        private bool mixedContent;
        /// <summary>
        /// Null when neither a collection indexer nor ParseChildren yields a child type.
        /// </summary>
        private Type childrenDerivedFrom;
        /// <summary>
        /// Both lists stay null until their first Add call.
        /// </summary>
        private List<AttributeMemberSchema> attributes;
        private List<ElementMemberSchema> elements;

        #endregion

        #region Constructors

        public ElementTypeSchema(Type type)
            : base(type)
        {
            Type controlType = typeof(Control);
            ParseChildrenAttribute pca = (ParseChildrenAttribute)TypeHelper.GetCustomAttribute(
                        type, typeof(ParseChildrenAttribute));
            if (pca == null)
            {
                // HtmlTextParser.GetParseChildren() returns true
                // even when the control doesn't implement IParserAccess.
                // we return true in those situations, since the semantics 
                // behave better at run-time
                if (typeof(IParserAccessor).IsAssignableFrom(Type))
                {
                    this.parseChildren = false;
                }
                else
                {
                    this.parseChildren = true;
                }
            }
            else if (pca.ChildrenAsProperties)
            {
                this.parseChildren = true;
            }
            else if (controlType != pca.ChildControlType)
            {
                // A ParseChildren attribute naming a child type other than Control also counts as
                // parsing children; with ChildControlType left at Control and ChildrenAsProperties
                // false, parseChildren is false.
                this.parseChildren = true;
            }
            else
            {
                this.parseChildren = false;
            }

            PersistChildrenAttribute persistAttribute = (PersistChildrenAttribute)TypeHelper.GetCustomAttribute(type, typeof(PersistChildrenAttribute));
            // With custom persistence, InitDerivedChildren leaves childrenDerivedFrom unset for a
            // type that is not a collection.
            customPersist = (persistAttribute != null) && persistAttribute.UsesCustomPersistence;
            isTemplateDerived = typeof(ITemplate).IsAssignableFrom(Type);
        }

        #endregion

        #region Properties

        internal bool MixedContent
        {
            get { return this.mixedContent; }
        }

        internal Type ChildrenDerivedFrom
        {
            get { return childrenDerivedFrom; }
        }

        internal IList<AttributeMemberSchema> Attributes
        {
            get { return attributes; }
        }

        internal List<ElementMemberSchema> ChildElements
        {
            get { return elements; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Call once after construction; a second call appends the runat attribute again.
        /// </summary>
        internal void Init()
        {
            InitMembers();

            // We add the id= and runat= attributes for controls.
            InitRunAt();
            InitDerivedChildren();
            InitMixedAttribute();
        }

        private void InitMembers()
        {
            // get the attributes and properties
            PropertyInfo[] property_members =
              Type.GetProperties(
                BindingFlags.Instance | BindingFlags.Public);
            foreach (PropertyInfo property in property_members)
            {
                // Each public instance property and event goes to MemberSchemaFactory together
                // with this schema, with null passed as the second argument.
                MemberSchemaFactory.CreateSchema(property, null, this);
            }
            // get the event handlers
            EventInfo[] eventHandlers =
                Type.GetEvents(
                BindingFlags.Instance | BindingFlags.Public);
            foreach (EventInfo eventHandler in eventHandlers)
            {
                MemberSchemaFactory.CreateSchema(eventHandler, null, this);
            }
        }

        private void InitRunAt()
        {
            if (this.Type.IsSubclassOf(typeof(Control)))
            {
                // Only subclasses of Control get this attribute; Control itself does not, since
                // IsSubclassOf excludes the type itself.
                attributes.Add(new TypeAttributeMemberSchema(typeof(runat)));
            }
        }

        private void InitDerivedChildren()
        {
            // First, if we are a collection, we know our children type -
            // all the members in our collection.
            if (TypeHelper.IsCollection(Type))
            {
                // Verify the collection has a non-array based "item" indexer.
                PropertyInfo piItem =
                    Type.GetProperty("Item", new Type[] { typeof(int) });
                // IsCollection already requires this indexer, so for a collection the indexer's
                // return type becomes the children type.
                if (piItem != null)
                {
                    this.childrenDerivedFrom = piItem.PropertyType;
                    return;
                }
            }
            else
            {
                // If we are not a collection, figure out our children through
                // a ParseChildren attribute.
                Type childrenDerivedFrom = TypeHelper.GetParseChildrenType(Type);
                // Otherwise the type from TypeHelper.GetParseChildrenType is used, unless children
                // persist in a custom way.
                if ((childrenDerivedFrom != null) && !customPersist)
                {
                    this.childrenDerivedFrom = childrenDerivedFrom;
                }
            }

        }

        private void InitMixedAttribute()
        {
            // We consider a type mixed if it's a control that doesn't parse
            // its children, or a template.
            if (Type.IsSubclassOf(typeof(Control)))
            {
                // A Control subclass that does not parse its children takes free content; for
                // example, one with ParseChildren(false) is mixed, one with ParseChildren(true) is
                // not.
                if (!parseChildren)
                {
                    mixedContent = true;
                }
            }
            else if (isTemplateDerived)
            {
                // A type that is not a control but implements ITemplate is mixed too.
                mixedContent = true;
            }
        }

        internal void AddAttributeSchema(AttributeMemberSchema attribute)
        {
            if (attributes == null)
            {
                attributes = new List<AttributeMemberSchema>();
            }
            attributes.Add(attribute);
        }

        internal void AddElementSchema(ElementMemberSchema element)
        {
            if (elements == null)
            {
                elements = new List<ElementMemberSchema>();
            }
            elements.Add(element);
        }

        #endregion
    }
}
