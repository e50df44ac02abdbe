/*
 * A designer action item with an empty display name and description. It carries only a category
 * and a related component, which callers may replace through RelatedComponent.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;

namespace SelleZo.Sequence.Forms.Design {
    internal class DesignerActionAssociationItem : DesignerActionItem {

        private IComponent relatedComponent;

        public DesignerActionAssociationItem(string category, IComponent relatedComponent)
            : base(String.Empty, category, String.Empty) {
            this.relatedComponent = relatedComponent;
        }

        public IComponent RelatedComponent {
            get {
                return relatedComponent;
            }
            set {
                relatedComponent = value;
            }
        }

    }
}
