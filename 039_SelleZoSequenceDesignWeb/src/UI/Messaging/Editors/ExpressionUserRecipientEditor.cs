namespace SelleZo.Sequence.Design.Web.UI.Messaging.Editors
{
	using SelleZo.Sequence.Messaging;
	using SelleZo.Sequence.Utility;
	using SelleZo.Sequence.InProcessServiceConsumers.Utility;
	using SelleZo.Sequence.Web.Security;

    /// <summary>
    /// A control for editing the <see cref="Recipient"/> for the <see cref="ExpressionUserRecipient"/> type.
    /// </summary>
    public class ExpressionUserRecipientEditor : ExpressionRecipientEditor
    {
        /// <summary>
        /// Called by the ASP.NET page framework to notify server controls that use composition-based implementation to create any child controls they contain in preparation for posting back or rendering.
        /// </summary>
		protected override void CreateChildControls()
        {
            // Calling the base first keeps whatever child controls the expression editor builds.
            base.CreateChildControls();

            ChildControlsCreated = true;
        }

        /// <summary>
        /// Updates this control state from the supplied <see cref="Recipient"/>.
        /// </summary>
        /// <param name="recipient">The <see cref="Recipient"/> to set.</param>
        public override void SetRecipient(Recipient recipient)
        {
			Guard.ArgumentNotNull("recipient", recipient);
			Guard.ArgumentIsOfType("recipient", typeof(ExpressionUserRecipient), recipient);

            // The expression editor's controls must exist before Expression is assigned.
            EnsureChildControls();

            ExpressionUserRecipient expressionRecipient = (ExpressionUserRecipient)recipient;

            Recipient = expressionRecipient;

            Expression = expressionRecipient.Expression;

            // The base is called after Expression is set, so any state it derives sees the new
            // value.
            base.SetRecipient(recipient);
        }

        /// <summary>
        /// Updates the supplied <see cref="Recipient"/> from this control state.
        /// </summary>
        /// <param name="recipient">The <see cref="Recipient"/> to save.</param>
        public override void Save(Recipient recipient)
        {
            Guard.ArgumentNotNull("recipient", recipient);
            Guard.ArgumentIsOfType("recipient", typeof(ExpressionUserRecipient), recipient);

            EnsureChildControls();

            ExpressionUserRecipient expressionRecipient = (ExpressionUserRecipient)recipient;

            expressionRecipient.Expression = Expression;
        }
    }
}
