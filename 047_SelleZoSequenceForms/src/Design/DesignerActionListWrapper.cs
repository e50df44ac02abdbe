/*
 * Wraps a designer action list and filters the items it returns. Only items marked with the
 * property key, or items a callback turns into a replacement, pass through. AutoShow is read from
 * and written to the wrapped list directly.
 */
using System;
using System.ComponentModel.Design;

namespace SelleZo.Sequence.Forms.Design {
    public class DesignerActionListWrapper {

        /// <summary>
        /// An item passes unchanged when its Properties dictionary contains this key; the value
        /// stored under it is never read.
        /// </summary>
        public static readonly string SafeDesignerActionItemPropertyKey =
            "SQ_SafeDesignerActionItem";

        private DesignerActionList actionList;
        private Func<DesignerActionItem, DesignerActionItem> safeItemCallback;

        public DesignerActionListWrapper(DesignerActionList actionList)
            : this(actionList, null) {
        }

        public DesignerActionListWrapper(
            DesignerActionList actionList,
            Func<DesignerActionItem, DesignerActionItem> safeItemCallback) {

            this.actionList = actionList;
            this.safeItemCallback = safeItemCallback;
        }

        public bool AutoShow {
            get {
                return actionList.AutoShow;
            }
            set {
                actionList.AutoShow = value;
            }
        }

        protected internal DesignerActionList ActionList {
            get {
                return actionList;
            }
        }

        public virtual DesignerActionItemCollection GetSortedActionItems() {
            DesignerActionItemCollection items = actionList.GetSortedActionItems();
            DesignerActionItemCollection safeItems = new DesignerActionItemCollection();
            // Keeps the wrapped list's order. With items A (marked), B and C, and a callback that
            // returns B2 for B and null for C, the result is A, B2. Without a callback, only
            // marked items survive.
            foreach (DesignerActionItem item in items) {
                if (item.Properties.Contains(SafeDesignerActionItemPropertyKey)) {
                    safeItems.Add(item);
                }
                else if (safeItemCallback != null) {
                    DesignerActionItem safeItem = safeItemCallback(item);
                    if (safeItem != null) {
                        safeItems.Add(safeItem);
                    }
                }
            }
            return safeItems;
        }

    }
    
}
