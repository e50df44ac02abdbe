/*
 * Resolves a form from the activity referenced by id, using that activity's Form when it is a form
 * activity.
 */
using SelleZo.Sequence.Forms;
using System;

namespace SelleZo.Sequence.Activities
{
    [Serializable]
    public sealed class ActivityFormResolver : ActivityReference, IFormResolver
    {
        public ActivityFormResolver()
        {
        }

        public ActivityFormResolver(Guid toId)
            : base(toId)
        {
        }

        public Form ResolveForm()
        {
            // Null is returned when Activity is null or does not implement IFormActivity.
            IFormActivity formActivity = this.Activity as IFormActivity;
            if (formActivity != null)
                return formActivity.Form;

            return null;
        }
    }
}
