using System.Collections;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Web.Compilation;
using SelleZo.Sequence.Web.UI.Design;
using System.Web.UI;

namespace SelleZo.Sequence.Web.UI
{
    #region ControlBindingExpressionManager

    /// <summary>
    /// Represents a control binding expression manager object.
    /// </summary>
    internal sealed class ControlBindingExpressionManager : BindingExpressionManager
    {
        #region Fields

        private ControlBindingExpression bindingExpression;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ControlBindingExpressionManager"/> class.
        /// </summary>
        /// <param name="binding">The control binding.</param>
        /// <param name="owner">The binding expression owner.</param>
        internal ControlBindingExpressionManager(ControlBinding binding, Control owner)
            : base(owner)
        {
            // The cast holds because ControlBinding.CreateExpression always returns a
            // ControlBindingExpression.
            this.bindingExpression = (ControlBindingExpression)binding.CreateExpression(this);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Initializes the data bindings.
        /// </summary>
        internal override void SetInitialValues()
        {
            this.bindingExpression.SetInitialValues();
        }

        internal override void ExtractValues(IDictionary values)
        {
            this.bindingExpression.ExtractValues(values);
        }

        internal BindableControlAdapter BindableControlAdapter
        {
            get { return bindingExpression.BindableControlAdapter; }
        }

        #endregion
    }
    #endregion
}
