using System;
using System.Web;
using System.Web.UI;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Administration;
using SelleZo.Sequence.Configuration;
using SelleZo.Sequence.Design.Web.UI.Activities;
using SelleZo.Sequence.Logging;
using SelleZo.Sequence.Runtime;


namespace SelleZo.Sequence.Design.Web.UI.Activities.Sp
{
    /// <summary>
    /// Represents settings for the Activity Editor window.
    /// </summary>
    public class SpActivityEditorOpenWindowOptions : ActivityDetailsOpenWindowOptions
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SpActivityEditorOpenWindowOptions"/> class.
        /// </summary>
        /// <param name="activity">The activity.</param>
        /// <param name="owner">The owner.</param>
        public SpActivityEditorOpenWindowOptions(Activity activity, Control owner)
            : this(activity, owner, String.Empty)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SpActivityEditorOpenWindowOptions"/> class.
        /// </summary>
        /// <param name="activity">The activity.</param>
        /// <param name="owner">The owner.</param>
        /// <param name="query">The query.</param>
        internal SpActivityEditorOpenWindowOptions(Activity activity, Control owner, string query)
            : base(activity, owner, query)
        {
        }
    }

}
