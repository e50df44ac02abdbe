/*
 * Class-level attribute, allowed once per class, that carries a name, a namespace and optional raw
 * content. These can be set through a constructor or through the writable properties.
 */
using System;

namespace SelleZo.Sequence.DataAnnotations
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class EntityAnnotationAttribute : Attribute
    {
        private string name;
        private string ns;
        private string rawContent;

        /// <summary>
        /// Lets the attribute be written with named properties only, e.g. [EntityAnnotation(Name =
        /// "Order", Namespace = "sales")], which leaves RawContent null.
        /// </summary>
        public EntityAnnotationAttribute() { }

        /// <summary>
        /// Chains to the three-argument form, so RawContent stays null.
        /// </summary>
        public EntityAnnotationAttribute(string name, string ns)
            : this(name, ns, null)
        { }
        
        public EntityAnnotationAttribute(string name, string ns, string rawContent)
        {
            this.name = name;
            this.ns = ns;
            this.rawContent = rawContent;
        }

        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        public string Namespace
        {
            get { return this.ns; }
            set { this.ns = value; }
        }

        public string RawContent
        {
            get { return this.rawContent; }
            set { this.rawContent = value; }
        }
    }
}
