/*
 * Connects a ControlBinding to its target control when the binding is instantiated. The
 * constructor finds the control by ID under the owner and wraps it in a bindable control adapter.
 * It resolves the data field to an entity property when the binding manager exposes an entity
 * type, then subscribes to the owner's DataBinding event. SetValues and ExtractValues delegate to
 * the adapter. They pass the entity property when one was found; otherwise they pass the field
 * name with the CLR type derived from the source item's DataType.
 */
using System;
using System.Collections;
using System.Web.UI;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Globalization;
using SelleZo.Sequence.Linq;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Web.UI
{
    #region ControlBindingExpression

    /// <summary>
    /// Represents a control binding expression object.
    /// </summary>
    internal sealed class ControlBindingExpression : BindingExpression
    {
        #region Fields

        /// <summary>
        /// Stays null when there is no binding manager or no entity type, which selects the
        /// name-and-type path in SetValues and ExtractValues.
        /// </summary>
        private EntityProperty entityProperty;
        private BindableControlAdapter bindableControlAdapter;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ControlBindingExpression"/> class.
        /// </summary>
        /// <param name="binding">The owner binding.</param>
        /// <param name="manager">The binding expression manager.</param>
        internal ControlBindingExpression(ControlBinding binding, BindingExpressionManager manager)
            : base(binding, manager)
        {
            Control owner = manager.Owner;
            string controlID = binding.TargetBinding.ControlID;

            // Get related ControlAdapter
            if (String.IsNullOrEmpty(controlID))
            {
                // Checked before any lookup, so the error names the owner rather than a missing
                // control.
                throw ThrowUtilEx.WebTargetBindingControlIDCanNotBeEmpty(manager.Owner.ID);
            }

            Control targetControl = owner.FindControl(controlID);

            if (targetControl == null)
            {
                throw ThrowUtilEx.WebTargetBindingControlNotFound(owner.ID, controlID);
            }

            // A null adapter means the control's type has no adapter, reported with that type.
            this.bindableControlAdapter = BindableControlAdapterFactory.CreateBindableControlAdapter(targetControl);

            if (this.bindableControlAdapter == null)
            {
                throw ThrowUtilEx.WebBindableControlTargetControlTypeIsNotSupported(owner.ID, targetControl.GetType());
            }

            // Links the adapter back to this expression before the data field is checked.
            this.bindableControlAdapter.SetBindingExpression(this);

            string dataField = binding.DataField;

            if (String.IsNullOrEmpty(dataField))
            {
                throw ThrowUtilEx.WebSourceBindingDataFieldCanNotBeEmpty(owner.ID);
            }

            // Field names are validated only against a known entity type; otherwise a wrong name
            // surfaces later as a default value.
            if (this.BindingManager != null)
            {
                EntityType entityType = this.BindingManager.EntityType;

                if (entityType != null)
                {
                    this.entityProperty = entityType.GetMember(dataField);

                    if (entityProperty == null)
                    {
                        throw ThrowUtilEx.WebSourceBindingDataFieldNotFound(owner.ID, dataField);
                    }
                }
            }

            // Subscribed last, after every check, so a constructor that throws leaves no handler
            // on the owner.
            owner.DataBinding += this.OnDataBinding;
        }

        #endregion

        #region Properties

        internal ControlBinding ControlBinding
        {
            get { return (ControlBinding)this.Binding; }
        }

        internal BindableControlAdapter BindableControlAdapter
        {
            get { return this.bindableControlAdapter; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Sets the values of bound control.
        /// </summary>
        protected override void SetValues(BindingContext context)
        {
            if (entityProperty == null)
            {
                // DataType is converted to a CLR type on every call.
                this.bindableControlAdapter.SetValues(this.ControlBinding.DataField, BindingDataTypeConverter.GetType(ControlBinding.SourceBinding), context);
            }
            else
            {
                this.bindableControlAdapter.SetValues(this.entityProperty, context);
            }
        }

        protected override void ExtractValues(IDictionary dictionary, BindingContext context)
        {
            if (entityProperty == null)
            {
                this.bindableControlAdapter.ExtractValues(dictionary, this.ControlBinding.DataField, BindingDataTypeConverter.GetType(ControlBinding.SourceBinding), context);
            }
            else
            {
                this.bindableControlAdapter.ExtractValues(dictionary, this.entityProperty, context);
            }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Every DataBinding of the owner pushes the current values into the target control.
        /// </summary>
        private void OnDataBinding(object sender, System.EventArgs e)
        {
            this.SetValues();
        }

        #endregion

    }
    #endregion
}
