/*
 * Supplies form designer options in two ways. A serializable option service, created under the
 * "UXStudio" name, has a factory method that produces a fresh FormDesignerOptions. An internal
 * accessor finds the current options through the workflow engine's option service wrapper and
 * exposes them through IFormDesignerOptionService.
 */
using System;
using System.Security.Permissions;

using SelleZo.Sequence.Design.Services;
using SelleZo.Sequence.Forms.Design;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.UXStudio.DesignerOption
{
    [Serializable()]
    public class FormDesignerOptionService : DesignerOptionServiceBase
    {
        public FormDesignerOptionService()
            : base("UXStudio")
        { }

        protected override DesignerOptions CreateDesignerOption()
        {
            return new FormDesignerOptions();
        }
    }

    internal class FormDesignerOptionServiceAccessor : IFormDesignerOptionService
    {
        internal FormDesignerOptionServiceAccessor()
        { }

        internal FormDesignerOptions Options
        {
            get
            {
                FormDesignerOptions options = null;
                IDesignerOptionServiceWrapper designerOptionSericeWrapper = WorkflowRuntime.Engine.GetService<IDesignerOptionServiceWrapper>();
                if (designerOptionSericeWrapper != null)
                {
                    DesignerOptionServiceBase designerOptionServceBase = designerOptionSericeWrapper.GetFormDesigner();
                    if (designerOptionServceBase != null)
                    {
                        options = designerOptionServceBase.DesignerOptions as FormDesignerOptions;
                    }
                }
                // A missing wrapper service, a missing form designer service, or options of
                // another type all yield a new default FormDesignerOptions, so callers never get
                // null.
                return options ?? new FormDesignerOptions();
            }
        }

        /// <summary>
        /// Explicit interface member that forwards to the internal property, so interface callers
        /// get the same fallback.
        /// </summary>
        FormDesignerOptions IFormDesignerOptionService.Options
        {
            get
            {
                return this.Options;
            }
        }
    }
}
