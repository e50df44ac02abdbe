/*
 * Combines several constraints into one. LoadProperties builds a constraint for each child element
 * through LicenseElementFactory and loads it from that element. Validate, XML writing and digest
 * writing then run over the list in the same order, and Validate hands the same manager to every
 * constraint.
 */
namespace SelleZo.Licensing
{
    using System.Collections;
    using System.IO;
    using System.Xml;
    using SelleZo.Licensing.Utils;

    /// <summary>
    /// A list of constraints that must all pass. Each child element is one constraint; a child
    /// that names no known constraint fails the load.
    /// </summary>
    public class ConstraintCollection : Constraint
    {
        /// <summary>
        /// Holds Constraint objects in document order.
        /// </summary>
        private ArrayList list = new ArrayList();

        public ConstraintCollection(License license)
            : base(license)
        {
        }

        /// <summary>
        /// Exposes the live list, not a copy, to derived and same-assembly code.
        /// </summary>
        protected internal IList List
        {
            get { return list; }
        }

        public override void LoadProperties(XmlNode node)
        {
            foreach (XmlNode childNode in node.ChildNodes)
            {
                if (childNode.NodeType != XmlNodeType.Element)
                    continue;

                Constraint constraint = LicenseElementFactory.Create(this.License, childNode) as Constraint;
                // A null from the factory, or an element that is not a Constraint, ends the whole
                // load with a license exception naming the child's local name.
                if (constraint == null)
                {
                    ThrowUtil.ThrowLicenseException(ResourceStrings.ExCreateLicenseElementForTypeFailed, childNode.LocalName);
                }
                // Load runs before Add, so a constraint that throws while loading is never added.
                constraint.Load(childNode);
                list.Add(constraint);
            }
        }

        public override void Validate(LicenseValidationManager manager)
        {
            foreach (ILicenseValidator item in list)
            {
                item.Validate(manager);
            }
        }

        protected override void WritePropertiesXmlTo(XmlWriter writer)
        {
            foreach (ILicenseElement item in list)
            {
                item.WriteXmlTo(writer);
            }
        }

        protected override void WritePropertiesDigestTo(BinaryWriter writer)
        {
            // Each item writes its own digest in list order, so the collection's digest depends on
            // the order of its children.
            foreach (ILicenseElement item in list)
            {
                item.WriteDigestTo(writer);
            }
        }
    }
}
