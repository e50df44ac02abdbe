/*
 * Connects a control's designer region to an editable form document. For an editable region,
 * Initialize records the region's content and has the root designer build a document from it. Save
 * writes the document back to the region only when its text changed, and marks the parent dirty
 * when it does. Destroy unloads the document. Save and Destroy do nothing until Initialize has
 * created a document. The class also works out which child control type the parent control's
 * parsing rules allow.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Web.UI;
using System.Web.UI.Design;

namespace SelleZo.Sequence.Forms.Design {

    public sealed class DesignerRegionAdapter {

        /// <summary>
        /// The last content read from or written to the region. Save compares against it to skip
        /// unchanged writes.
        /// </summary>
        private string regionContent;
        private DesignerRegion region;
        private int regionIndex;
        private ControlDesignerAdapter parentDesignerAdapter;
        private IFormDocument document;
        /// <summary>
        /// Cache for GetParseChildrenType. Null also means "not computed", so a null result is
        /// recomputed on every read.
        /// </summary>
        private Type childControlType;

        internal DesignerRegionAdapter(DesignerRegion region, int regionIndex,
            ControlDesignerAdapter parentDesignerAdapter) {
            this.region = region;
            this.regionIndex = regionIndex;
            this.parentDesignerAdapter = parentDesignerAdapter;
        }

        internal string Name {
            get {
                return region.Name;
            }
        }

        internal DesignerRegion Region {
            get {
                return region;
            }
        }

        internal int RegionIndex {
            get {
                return regionIndex;
            }
        }

        internal ControlDesignerAdapter ParentDesignerAdapter {
            get {
                return parentDesignerAdapter;
            }
        }

        internal IFormDocument Document {
            get {
                return document;
            }
        }

        internal bool IsNamingContainer {
            get {
                return parentDesignerAdapter.RegionIsNamingContainer(region);
            }
        }

        internal Type ChildControlType {
            get {
                if (childControlType == null) {
                    childControlType = GetParseChildrenType(parentDesignerAdapter.Control.GetType());
                }
                return childControlType;
            }
        }

        internal void Initialize() {
            // Regions that are not editable get no document, so Document stays null.
            if (region is EditableDesignerRegion) {
                string content = ((EditableDesignerRegion)region).Content;
                regionContent = content;
                document = parentDesignerAdapter.RootDesigner.CreateDocument(content, this);
            }
        }

        internal void Save() {
            if (document != null && region is EditableDesignerRegion) {
                // The document's text is read only after the root designer's SaveDocument has run
                // on it.
                parentDesignerAdapter.RootDesigner.SaveDocument(document);
                string content = document.ToString();
                // The write-back and SetDirty happen only for changed text; a second Save with no
                // edits in between writes nothing.
                if (regionContent != content) {
                    ((EditableDesignerRegion)region).Content = content;
                    ((IControlDesignerTag)parentDesignerAdapter).SetDirty(true);
                    regionContent = content;
                }
            }
        }

        internal void Destroy() {
            if (document != null && region is EditableDesignerRegion) {
                parentDesignerAdapter.RootDesigner.UnloadDocument(document);
                // Clearing the reference turns later Save and Destroy calls into no-ops until
                // Initialize runs again.
                document = null;
            }
        }

        internal IContainer GetContainer() {
            return parentDesignerAdapter.GetRegionContainer(this);
        }

        /// <summary>
        /// Uses the first ParseChildrenAttribute found on the parent type, inherited ones included.
        /// With no attribute, a parser-accessor type other than Control itself gives Control, and
        /// anything else gives null. With ChildrenAsProperties false, the attribute's
        /// ChildControlType is returned.
        /// </summary>
        private static Type GetParseChildrenType(Type parentType) {
            Type typeIF = typeof(ITemplate);
            Type typeControl = typeof(Control);

            Type result = null; // use default (as specified earlier in the metadata hierarchy)
            if (parentType == typeIF) {
                return typeControl; // ITemplate must be allowed for all controls by default
            }

            Attribute[] attributes = Attribute.
                GetCustomAttributes(parentType, typeof(ParseChildrenAttribute));
            ParseChildrenAttribute pci = null;
            if (attributes != null && attributes.Length > 0) {
                pci = (ParseChildrenAttribute)(attributes[0]);
            }
            if (pci == null) {
                Type typeIParserAccessor = typeof(IParserAccessor);
                if (parentType != typeControl && typeIParserAccessor.IsAssignableFrom(parentType)) {
                    result = typeControl;
                }
                return result;
            }

            if (!pci.ChildrenAsProperties) {
                return pci.ChildControlType;
            }

            // When children are parsed as properties, the type comes from the default property's
            // int indexer. For ParseChildren(true, "Items"), where Items has this[int] returning
            // ListItem, the result is ListItem. A missing default property or int indexer gives
            // null.
            if (pci.DefaultProperty != null && pci.DefaultProperty != String.Empty) {
                PropertyInfo pdTemplate = parentType.GetProperty(pci.DefaultProperty);
                if (pdTemplate != null) {
                    Type[] indexType = { typeof(int) };
                    PropertyInfo pdByIdxTemplate = pdTemplate.PropertyType.GetProperty("Item", indexType);
                    if (pdByIdxTemplate != null) {
                        result = pdByIdxTemplate.PropertyType;
                    }
                }
            }

            return result;
        }

    }

}
