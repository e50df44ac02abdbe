/*
 * Gives a form activity's view its data context, built through a FormActivityDataContextManager
 * over the form's entity data model.
 */
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Linq;
using SelleZo.Sequence.Forms.Core;
using SelleZo.Sequence.Forms.Runtime;
using SelleZo.Sequence.Linq;
using SelleZo.Sequence.Serialization;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Forms.Activities
{
    public sealed class FormActivityView : EntityBoundActivityView
    {
        public FormActivityView(FormActivity activity)
            : base(activity)
        { }

        protected override DataContext CreateDataContext()
        {
            // Builds a new manager on each call; the cast throws if the owner's activity is not an
            // IFormDefinition.
            return new FormActivityDataContextManager(
                ((IFormDefinition)this.Owner.Activity).DataModel,
                this.Owner)
                .GetDataContext();
        }
    }
}
