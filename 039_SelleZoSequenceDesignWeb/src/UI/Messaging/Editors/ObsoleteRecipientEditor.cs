/*
 * Base class for editors of obsolete recipient kinds: they are read-only, report IsEditable as
 * false and inherit all display behaviour.
 */
using SelleZo.Sequence.Messaging;
using System.Web.UI;

namespace SelleZo.Sequence.Design.Web.UI.Messaging.Editors
{
    public abstract class ObsoleteRecipientEditor : ReadonlyRecipientEditor
    {
        public override bool IsEditable
        {
            get
            {
                return false;
            }
        }
    }
}
