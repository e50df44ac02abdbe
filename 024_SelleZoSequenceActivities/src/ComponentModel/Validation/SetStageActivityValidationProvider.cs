namespace SelleZo.Sequence.Activities.ComponentModel.Validation
{
    using System;
    using System.Linq;

    using SelleZo.Sequence.Activities.Operations;
    using SelleZo.Sequence.ComponentModel;
    using SelleZo.Sequence.Messaging;
    using SelleZo.Sequence.Security;

    /// <summary>
    /// Provides validation for the <see cref="SetStageActivity"/>.
    /// </summary>
    public class SetStageActivityValidationProvider : ValidationProvider
    {
        #region Overrides

        /// <summary>
        /// Returns a <see cref="Validator"/> that allows validation of the instance.
        /// </summary>
        /// <param name="instance">The instance to validate.</param>
        /// <param name="serviceProvider">service provider.</param>
        /// <returns>Returns a <see cref="Validator"/> that allows validation of the instance.</returns>
        public override Validator GetValidator(object instance, System.IServiceProvider serviceProvider)
        {
            return new SetStageActivityValidator((SetStageActivity)instance);
        }

        #endregion
        
        #region Internal

        /// <summary>
        /// Represents the validator for the <see cref="SetStageActivity"/>.
        /// </summary>
        private class SetStageActivityValidator : ActivityValidator
        {
            #region Constructors

            /// <summary>
            /// Initializes a new instance of the <see cref="SetStageActivityValidator"/> class.
            /// </summary>
            /// <param name="instance">Instance.</param>
            public SetStageActivityValidator(SetStageActivity instance)
                : base(instance)
            {
            }

            #endregion    

            #region Properties

            /// <summary>
            /// Returns the instance.
            /// </summary>
            private new SetStageActivity Instance
            {
                get
                {
                    return (SetStageActivity)base.Instance;
                }
            }

            #endregion

            #region ValidateInstance

            /// <summary>
            /// Checks whether the stage of the activity is valid.
            /// </summary>
            /// <param name="context">The validation context.</param>
            protected override void ValidateInstance(ValidationContext context)
            {
                // The checks run in order and stop at the first failure, because each later check
                // needs the earlier one to have passed.
                base.ValidateInstance(context);

                SetStageActivity instance = this.Instance;

                Workflow workflow = instance.Workflow;

                if (instance.Stage == null)
                {
                    var error = new ValidationError(string.Format(Rs.CmValSetStageActivityStageIsNotDefined, instance.Name), ValidationErrorLevel.Error, null, context.SourceFullPath, null);

                    context.Errors.Add(error);

                    // Without a stage expression there is nothing to parse, so the later checks
                    // are skipped.
                    return;
                }

                // The parsed body must be a string, because the constant check below invokes it as
                // Invoke<string>.
                if (instance.Stage.Parse(workflow, instance).Body.Type != typeof(string))
                {
                    var error = new ValidationError(string.Format(Rs.CmValSetStageActivityStageIsNotString, instance.Name), ValidationErrorLevel.Error, null, context.SourceFullPath, null);

                    context.Errors.Add(error);

                    return;
                }

                // A stage that is only known at run time cannot be checked against the stage set,
                // so only constant stages are checked.
                if (instance.IsStageConstantValue)
                {
                   string stage = this.Instance.Stage.Invoke<string>(workflow, instance);

                   WorkflowStageItemSet stageItemSet = null;
                   // With no stage set name the set stays null, and any constant stage is reported
                   // as missing.
                   if (!string.IsNullOrEmpty(workflow.Stages.StageSetName))
                   {
                       stageItemSet = WorkflowStageItemSet.GetStageItemSet(workflow.Stages.StageSetName, (Runtime.IWorkflowEngine)context.Provider.GetService(typeof(Runtime.IWorkflowEngine)));
                   }

                   // The match compares names exactly and is case-sensitive; a null or empty set
                   // also counts as not found.
                   if (stageItemSet == null || stageItemSet.Items.Count == 0 || stageItemSet.Items.FirstOrDefault(item => item.Name == stage) == null)
                   {
                       var error = new ValidationError(string.Format(Rs.CmValSetStageActivityStageDoesNotExist, instance.Name), ValidationErrorLevel.Error, null, context.SourceFullPath, null);

                       context.Errors.Add(error);
                   }
                }
            }

            #endregion
        }

        #endregion
    }
}
