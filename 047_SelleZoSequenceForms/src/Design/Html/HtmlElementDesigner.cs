/*
 * Every design hint is resolved the same way: start from a virtual default, then walk the attached
 * extensions in order and let the last one that supports the hint supply its value. The extension
 * collection is created only when Extensions is first read. The other members read the field
 * directly and treat null as having no extensions. Action lists are built fresh on each read so
 * that extensions, and the table designers deriving from this class, can change them. Destroy
 * tears down the extensions before the base designer. The generic subclass creates its component
 * in its constructor and hands it this designer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Web.UI;

namespace SelleZo.Sequence.Forms.Design.Html
{
    /// <summary>
    /// Designer of a plain HTML element of the form document (one that is not a server control).
    /// Its component is an <see cref="HtmlElement"/> over the element; its design-time HTML is the
    /// element's start tag carrying the client designer's hints. Each hint is the designer's own
    /// default unless an attached extension supports it, in which case the last such extension
    /// decides.
    /// </summary>
    internal abstract class HtmlElementDesigner : FormElementDesigner
    {
        /// <summary>
        /// This stays null until Extensions is read, so asking for hints or action lists never
        /// creates a collection.
        /// </summary>
        private HtmlElementDesignerExtensionCollection extensions;

        protected HtmlElementDesigner(IFormElement element)
            : base(element)
        {
        }

        /// <summary>
        /// Gets the component edited through this designer.
        /// </summary>
        internal abstract HtmlElement HtmlElement { get; }

        /// <summary>
        /// Creates the collection on first read, owned by this designer. After Destroy, a read
        /// creates a new, empty collection.
        /// </summary>
        internal HtmlElementDesignerExtensionCollection Extensions
        {
            get
            {
                if (extensions == null)
                {
                    extensions = new HtmlElementDesignerExtensionCollection(this);
                }
                return extensions;
            }
        }

        /// <summary>
        /// Returns false both when the collection was never created and when it is empty, without
        /// creating it.
        /// </summary>
        internal bool HasExtensions
        {
            get { return extensions != null && extensions.Count > 0; }
        }

        /// <summary>
        /// These defaults apply when no extension supports a hint. All of them are false here, and
        /// the table designers override some of them to true.
        /// </summary>
        protected virtual bool DefaultAllowResize
        {
            get { return false; }
        }

        protected virtual bool DefaultAllowMove
        {
            get { return false; }
        }

        protected virtual bool DefaultCanHaveChildren
        {
            get { return false; }
        }

        protected virtual bool DefaultAllowContentEdit
        {
            get { return false; }
        }

        protected internal override IComponent Component
        {
            get { return this.HtmlElement; }
        }

        internal override bool AllowResize
        {
            get { return this.Resolve(e => e.SupportsAllowResize, e => e.AllowResize, this.DefaultAllowResize); }
        }

        internal override bool AllowMove
        {
            get { return this.Resolve(e => e.SupportsAllowMove, e => e.AllowMove, this.DefaultAllowMove); }
        }

        /// <summary>
        /// An extension that supports only the general AllowResize hint still counts here, but the
        /// value taken from it is its AllowWidthResize. Example: A supports width with true, and a
        /// later B supports only AllowResize with AllowWidthResize false; B comes last, so the
        /// result is false.
        /// </summary>
        internal bool AllowWidthResize
        {
            get { return this.Resolve(e => e.SupportsAllowWidthResize || e.SupportsAllowResize, e => e.AllowWidthResize, this.DefaultAllowResize); }
        }

        /// <summary>
        /// This uses the same rule as AllowWidthResize, applied to height.
        /// </summary>
        internal bool AllowHeightResize
        {
            get { return this.Resolve(e => e.SupportsAllowHeightResize || e.SupportsAllowResize, e => e.AllowHeightResize, this.DefaultAllowResize); }
        }

        internal bool CanHaveChildren
        {
            get { return this.Resolve(e => e.SupportsCanHaveChildren, e => e.CanHaveChildren, this.DefaultCanHaveChildren); }
        }

        internal bool AllowContentEdit
        {
            get { return this.Resolve(e => e.SupportsAllowContentEdit, e => e.AllowContentEdit, this.DefaultAllowContentEdit); }
        }

        internal string TagAlias
        {
            get
            {
                // Null when no extension supports an alias; otherwise the alias of the last
                // extension that does.
                string alias = null;
                if (extensions != null)
                {
                    foreach (HtmlElementDesignerExtension extension in extensions)
                    {
                        if (extension.SupportsTagAlias)
                        {
                            alias = extension.TagAlias;
                        }
                    }
                }
                return alias;
            }
        }

        /// <summary>
        /// Without extensions this is false even before any lists are built. Derived table
        /// designers OR their own condition with it.
        /// </summary>
        protected internal override bool HasActionList
        {
            get
            {
                if (extensions == null)
                {
                    return false;
                }
                // An extension that declares action lists explicitly decides the result at once,
                // so no lists have to be built.
                foreach (HtmlElementDesignerExtension extension in extensions)
                {
                    if (extension.HasActionListsExplicit)
                    {
                        return true;
                    }
                }
                // Otherwise the lists are built and filtered, and the result is true only if some
                // list yields at least one item.
                IList<DesignerActionListWrapper> lists = this.ActionLists;
                foreach (DesignerActionListWrapper list in lists)
                {
                    if (list.GetSortedActionItems().Count > 0)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// An HTML element has no action lists of its own; its extensions add theirs.
        /// </summary>
        protected internal override IList<DesignerActionListWrapper> ActionLists
        {
            get
            {
                // A new list is made on every read, so callers may insert into it (as the row and
                // cell designers do) without affecting later reads.
                List<DesignerActionListWrapper> lists = new List<DesignerActionListWrapper>();
                if (extensions != null)
                {
                    foreach (HtmlElementDesignerExtension extension in extensions)
                    {
                        if (extension.CanFilterActionLists)
                        {
                            // Filters run in collection order, and each one sees whatever the
                            // earlier ones added or removed.
                            extension.FilterActionLists(lists);
                        }
                    }
                }
                return lists;
            }
        }

        internal override string DesignTimeHtml
        {
            get
            {
                StringWriter writer = new StringWriter();
                // The design-time HTML is whatever the component writes through an HtmlTextWriter
                // over a string buffer.
                this.HtmlElement.Render(new HtmlTextWriter(writer));
                return writer.ToString();
            }
        }

        /// <summary>
        /// Lets the extensions that filter properties change the element's property set.
        /// </summary>
        internal void FilterPropertiesInternal(System.Collections.IDictionary properties)
        {
            if (extensions != null)
            {
                foreach (HtmlElementDesignerExtension extension in extensions)
                {
                    if (extension.CanFilterProperties)
                    {
                        extension.FilterProperties(properties);
                    }
                }
            }
        }

        internal override void Destroy()
        {
            if (extensions != null)
            {
                // The loop runs over a copy, so it keeps going even if an extension's Destroy
                // changes the collection.
                foreach (HtmlElementDesignerExtension extension in new List<HtmlElementDesignerExtension>(extensions))
                {
                    extension.Destroy();
                }
                // Clearing the field makes every hint fall back to its default.
                extensions = null;
            }
            base.Destroy();
        }

        /// <summary>
        /// Walks every extension and never stops early, so the last one for which supports is true
        /// supplies the value. With none, or no collection, defaultValue is returned. Example:
        /// default false, then A supports and gives true, then B does not support: the result is
        /// true.
        /// </summary>
        private bool Resolve(Func<HtmlElementDesignerExtension, bool> supports, Func<HtmlElementDesignerExtension, bool> value, bool defaultValue)
        {
            bool result = defaultValue;
            if (extensions != null)
            {
                foreach (HtmlElementDesignerExtension extension in extensions)
                {
                    if (supports(extension))
                    {
                        result = value(extension);
                    }
                }
            }
            return result;
        }
    }

    /// <summary>
    /// Designer of an HTML element whose component is a <typeparamref name="T"/> created for it.
    /// </summary>
    internal class HtmlElementDesigner<T> : HtmlElementDesigner where T : HtmlElement, new()
    {
        /// <summary>
        /// The component is created once, in the constructor, and is never replaced.
        /// </summary>
        private readonly T htmlElement;

        internal HtmlElementDesigner(IFormElement element)
            : base(element)
        {
            this.htmlElement = new T();
            // Initialize gets this designer after the base constructor has already run.
            this.htmlElement.Initialize(this);
        }

        internal override HtmlElement HtmlElement
        {
            get { return this.htmlElement; }
        }
    }
}
