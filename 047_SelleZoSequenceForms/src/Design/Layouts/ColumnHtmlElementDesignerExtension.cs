/*
 * Describes a layout column to the designer. Content editing and height resizing are allowed;
 * moving, width resizing and general resizing are refused, and the tag is shown as "Column". The
 * extension adds the per-screen span properties and the column type property to the property grid,
 * and appends the column action list to those the base class supplies. IsApplicable chooses this
 * extension by testing the class attribute against the column pattern.
 */
namespace SelleZo.Sequence.Forms.Design.Layouts
{
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;

    internal sealed class ColumnHtmlElementDesignerExtension : LayoutHtmlElementDesignerExtensionBase
    {
        internal ColumnHtmlElementDesignerExtension()
        {
        }

        internal override bool SupportsAllowContentEdit
        {
            get
            {
                return true;
            }
        }

        internal override bool AllowContentEdit
        {
            get
            {
                return true;
            }
        }

        internal override bool SupportsAllowMove
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Moving is reported as supported but denied, so a column keeps its place in its parent.
        /// </summary>
        internal override bool AllowMove
        {
            get
            {
                return false;
            }
        }

        internal override bool SupportsAllowWidthResize
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Width is not resized by dragging. It changes through the span properties and the split
        /// actions, which rewrite the sqf-col classes.
        /// </summary>
        internal override bool AllowWidthResize
        {
            get
            {
                return false;
            }
        }

        internal override bool SupportsAllowHeightResize
        {
            get
            {
                return true;
            }
        }

        internal override bool AllowHeightResize
        {
            get
            {
                return true;
            }
        }

        internal override bool SupportsAllowResize
        {
            get
            {
                return true;
            }
        }

        internal override bool AllowResize
        {
            get
            {
                return false;
            }
        }
        
        internal override bool SupportsTagAlias
        {
            get
            {
                return true;
            }
        }

        internal override string TagAlias
        {
            get
            {
                return "Column";
            }
        }

        internal override bool CanFilterProperties
        {
            get
            {
                return true;
            }
        }

        #region DesignerActionList

        internal override bool HasActionListsExplicit
        {
            get
            {
                return true;
            }
        }

        #endregion

        /// <summary>
        /// The base entries are added first. The span descriptors and the column type descriptor
        /// then overwrite any entries with the same names.
        /// </summary>
        internal override void FilterProperties(IDictionary properties)
        {
            base.FilterProperties(properties);
            ColumnPropertyDescriptor.FillProperties(properties);
            ColumnTypePropertyDescriptor descriptor = ColumnTypePropertyDescriptor.Instance;
            // The one shared ColumnTypePropertyDescriptor instance is stored under its own Name,
            // "ColumnType".
            properties[descriptor.Name] = descriptor;
        }

        internal override void FilterActionLists(IList<DesignerActionListWrapper> actionLists)
        {
            base.FilterActionLists(actionLists);
            // A new action list is built around the designer's current element on each call, and
            // is wrapped so it can join the base lists.
            actionLists.Add(new DesignerActionListWrapper(new ColumnHtmlElementActionList(Designer.HtmlElement)));
        }

        /// <summary>
        /// True when the class contains any sqf-col-{xs|sm|md|lg|xl}-{n} token. Regex.IsMatch
        /// throws ArgumentNullException for a null class.
        /// </summary>
        internal static bool IsApplicable(string @class)
        {
            return CompiledLayoutRegex.ColumnRegex.IsMatch(@class);
        }
    }
}
