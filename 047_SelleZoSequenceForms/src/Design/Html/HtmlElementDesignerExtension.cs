/*
 * Base for add-ons attached to an HtmlElementDesigner that may override design-time capabilities
 * and filter properties and action lists. Every flag is false and TagAlias is null unless a
 * subclass overrides it, and each capability has a Supports flag next to its value. The owning
 * collection calls Initialize when the extension is added and Destroy when it is removed.
 */
using System.Collections;
using System.Collections.Generic;

namespace SelleZo.Sequence.Forms.Design.Html
{
    internal abstract class HtmlElementDesignerExtension
    {
        #region Fields

        private HtmlElementDesigner designer;

        #endregion

        #region Constructors

        protected HtmlElementDesignerExtension()
        {
        }

        #endregion

        #region Properties

        internal virtual bool SupportsAllowMove
        {
            get { return false; }
        }

        internal virtual bool AllowMove
        {
            get { return false; }
        }

        internal virtual bool SupportsAllowResize
        {
            get { return false; }
        }

        internal virtual bool AllowResize
        {
            get { return false; }
        }

        internal virtual bool SupportsAllowWidthResize
        {
            get { return false; }
        }

        /// <summary>
        /// Falls back to AllowResize, so overriding only AllowResize switches width and height
        /// resizing together.
        /// </summary>
        internal virtual bool AllowWidthResize
        {
            get { return this.AllowResize; }
        }

        internal virtual bool SupportsAllowHeightResize
        {
            get { return false; }
        }

        internal virtual bool AllowHeightResize
        {
            get { return this.AllowResize; }
        }

        internal virtual bool SupportsCanHaveChildren
        {
            get { return false; }
        }

        internal virtual bool CanHaveChildren
        {
            get { return false; }
        }

        internal virtual bool SupportsAllowContentEdit
        {
            get { return false; }
        }

        internal virtual bool AllowContentEdit
        {
            get { return false; }
        }

        /// <summary>
        /// Paired with FilterProperties and FilterActionLists, whose base versions leave what they
        /// are given unchanged.
        /// </summary>
        internal virtual bool CanFilterProperties
        {
            get { return false; }
        }

        internal virtual bool CanFilterActionLists
        {
            get { return false; }
        }

        internal virtual bool HasActionListsExplicit
        {
            get { return false; }
        }

        internal virtual bool SupportsTagAlias
        {
            get { return false; }
        }

        internal virtual string TagAlias
        {
            get { return null; }
        }

        internal HtmlElementDesigner Designer
        {
            get { return designer; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Designer is null before this runs and again after Destroy.
        /// </summary>
        internal virtual void Initialize(HtmlElementDesigner designer)
        {
            this.designer = designer;
        }

        internal virtual void Destroy()
        {
            designer = null;
        }

        /// <summary>
        /// Receives a list to edit in place; the base does nothing.
        /// </summary>
        internal virtual void FilterActionLists(IList<DesignerActionListWrapper> actionLists)
        {
        }

        internal virtual void FilterProperties(IDictionary properties)
        {
        }

        #endregion
    }
}
