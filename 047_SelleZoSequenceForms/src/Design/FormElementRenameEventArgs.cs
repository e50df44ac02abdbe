/*
 * Event data for a renamed form element: the base FormElementEventArgs carries the element, and
 * this type adds its name before and after the rename.
 */
namespace SelleZo.Sequence.Forms.Design {
    internal class FormElementRenameEventArgs : FormElementEventArgs {

        private string oldName;
        private string newName;

        internal FormElementRenameEventArgs(IFormElement element, string oldName, string newName) : base(element) {
            this.oldName = oldName;
            this.newName = newName;
        }

        internal string OldName {
            get {
                return oldName;
            }
        }

        internal string NewName {
            get {
                return newName;
            }
        }

    }

}
