namespace SelleZo.Sequence.Activities
{
    using System;
    using System.ComponentModel;
    using SelleZo.Sequence.Expressions.Compilation;
    using SelleZo.Sequence.Forms;
    using SelleZo.Sequence.Runtime;

    [Designer("SelleZo.Sequence.Design.Expressions.FormActivityExpressionTreeDesigner, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", "SelleZo.Sequence.Design.Expressions.IExpressionTreeDesigner, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1")]
    [ExpressionDefaultMember("FormData")]

    /// <summary>
    /// Provides expression services over a <see cref="FormActivity"/>.
    /// </summary>
    public class FormActivityView : DataBoundActivityView
    {
        /// <summary>
        /// The form data view members.
        /// </summary>
        private FormDataView formData;

        /// <summary>
        /// Initializes an instance of the <see cref="FormActivityView"/> class.
        /// </summary>
        /// <param name="activity">The data bound activity underlying this view.</param>
        public FormActivityView(FormActivity activity)
            : base(activity)
        {
        }

        /// <summary>
        /// Gets the form data bound to this instance.
        /// </summary>
        [FormActivityViewExpressionNormalizer]
        public FormDataView FormData
        {
            get
            {
                // The view is looked up once and then cached in this field; the shared item store
                // is checked before a new view is built.
                if (formData == null)
                {
                    formData = GetItem<FormDataView>("FormData");
                    if (formData == null)
                    {
                        // The new view is stored under "FormData", so later views over the same
                        // item store reuse it and do not build another.
                        formData = new FormActivityDataSource(this.Owner).GetFormDataView();
                        SetItem("FormData", formData);
                    }
                }
                return formData;
            }
        }
    }
}
