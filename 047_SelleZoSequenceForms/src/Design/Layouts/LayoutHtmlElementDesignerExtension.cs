/*
 * Defines designer extensions for layout container elements. The sealed extension fixes the
 * editing flags of a layout element, adds two compound properties and attaches its action list.
 * The abstract base, shared by layout, row and section extensions, turns the Class property into a
 * repaint-on-change entry hidden from the basic UI. Each FilterProperties override calls its base
 * first, so the Class replacement is done before subclass entries are added. IsApplicable lets a
 * caller pick this extension by matching an element's class string against a compiled pattern.
 */
namespace SelleZo.Sequence.Forms.Design.Layouts
{
    using SelleZo.Sequence.ComponentModel;
    using SelleZo.Sequence.Forms.Design.Html;
    using SelleZo.Sequence.Forms.Design.Wrappers;
    using System.Collections;
    using System.ComponentModel;
    using System.ComponentModel.Design;

    internal sealed class LayoutHtmlElementDesignerExtension : LayoutHtmlElementDesignerExtensionBase
    {
        internal LayoutHtmlElementDesignerExtension()
        {
        }

        /// <summary>
        /// The Supports and Allow pairs below set the element's behavior: a layout may be resized
        /// in height, but it cannot be moved or widened, and its content cannot be edited.
        /// </summary>
        internal override bool SupportsAllowContentEdit
        {
            get { return true; }
        }

        internal override bool AllowContentEdit
        {
            get { return false; }
        }

        internal override bool SupportsAllowWidthResize
        {
            get { return true; }
        }

        internal override bool AllowWidthResize
        {
            get { return false; }
        }

        internal override bool SupportsAllowHeightResize
        {
            get { return true; }
        }

        internal override bool AllowHeightResize
        {
            get { return true; }
        }

        internal override bool SupportsAllowMove
        {
            get { return true; }
        }

        internal override bool AllowMove
        {
            get { return false; }
        }

        internal override bool SupportsTagAlias
        {
            get { return true; }
        }

        internal override string TagAlias
        {
            get { return "Layout"; }
        }

        internal override bool HasActionListsExplicit
        {
            get { return true; }
        }

        internal override void FilterProperties(IDictionary properties)
        {
            base.FilterProperties(properties);

            // compound properties
            PropertyDescriptor layoutDisplayModeProperty = LayoutDisplayModePropertyDescriptor.Instance;
            // Assigning by name adds the descriptor or replaces any entry with the same name, so
            // repeated filtering leaves a single entry.
            properties[layoutDisplayModeProperty.Name] = layoutDisplayModeProperty;

            PropertyDescriptor layoutDirectionProperty = LayoutDirectionPropertyDescriptor.Instance;
            properties[layoutDirectionProperty.Name] = layoutDirectionProperty;

            ControlDesignerHelper.HideProperty("Dir", properties);
        }

        internal override void FilterActionLists(System.Collections.Generic.IList<DesignerActionListWrapper> actionLists)
        {
            base.FilterActionLists(actionLists);

            // The layout action list is appended after any lists the base adds.
            actionLists.Add(new DesignerActionListWrapper(new LayoutHtmlElementActionList(this.Designer.HtmlElement)));
        }

        internal static bool IsApplicable(string @class)
        {
            // The class string must not be null, because Regex.IsMatch throws
            // ArgumentNullException on null input.
            return CompiledLayoutRegex.LayoutRegex.IsMatch(@class);
        }
    }

    internal abstract class LayoutHtmlElementDesignerExtensionBase : HtmlElementDesignerExtension
    {
        protected LayoutHtmlElementDesignerExtensionBase()
        {
        }

        internal override bool CanFilterProperties
        {
            get { return true; }
        }

        internal override void FilterProperties(IDictionary properties)
        {
            base.FilterProperties(properties);

            // Disable Class already set property
            PropertyDescriptor classProperty = (PropertyDescriptor)properties["Class"];
            // The non-generic dictionary indexer yields null when there is no Class entry, so
            // elements without one are left unchanged.
            if (classProperty != null)
            {
                // The new descriptor copies the original and adds both attributes. It is hidden
                // from the basic UI, and the grid repaints when its value changes.
                properties["Class"] = TypeDescriptor.CreateProperty(
                    classProperty.ComponentType,
                    classProperty,
                    BasicUIBrowsableAttribute.No,
                    RefreshPropertiesAttribute.Repaint);
            }
        }
    }
}
