/*
 * Root web designer for a JobDefinition. It picks the editor or wizard control for the requested
 * window, lists the command types that may be edited, creates new definitions for other services,
 * and hands the host an edit context whose SubmitChanges saves through
 * IDesigntimeJobHostManagementService. On submit, a definition whose Id is still Guid.Empty is
 * added with a new Id and any other definition is updated, so the same context adds once and
 * updates afterwards.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Web.UI;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Jobs.Design.Services;
using SelleZo.Sequence.Jobs.Design.Web.UI.Jobs;

namespace SelleZo.Sequence.Jobs.Design.Web
{
    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable",
        Justification = "Not a disposable type.")]
    internal sealed class JobDefinitionDesigner : WebDesigner<JobDefinition>, IWebRootDesigner, IJobDefinitionDesigner
    {
        #region Properties

        public Type[] Commands
        {
            get
            {
                // Recomputed on every get from the design-time service's Host.RegisteredCommands,
                // so newly registered commands appear without a refresh.
                return Host.GetService<IDesigntimeJobHostManagementService>()
                    .Host.RegisteredCommands.Where(c =>
                                                        {
                                                            // The attribute is read without inheritance, so only
                                                            // types that carry CommandMetadataAttribute directly
                                                            // with Editable set to true are kept, and a command
                                                            // without the attribute never appears.
                                                            var metadata = (CommandMetadataAttribute)c.GetCustomAttributes(typeof(CommandMetadataAttribute), false).FirstOrDefault();
                                                            return metadata != null && metadata.Editable;
                                                        }).ToArray();
            }
        }

        #endregion

        #region Methods

        public override object GetView(WebDesignerWindowType viewType)
        {
            var loader = Host.GetService<IControlLoaderService>();
            if (viewType == WebDesignerWindowType.DesignerWindow)
            {
                return loader.LoadControl("~/Web/UI/Jobs/JobDefinitionEditor.ascx");
            }
            else if (viewType == WebDesignerWindowType.WizardWindow)
            {
                return loader.LoadControl("~/Web/UI/Jobs/JobDefinitionWizardView.ascx");
            }

            // Window types other than the designer and wizard windows get no control.
            return null;
        }
        
        #region IComponentDesignerService

        public IComponentEditContext RequestEditContext(out object component)
        {
            // Hands back the designer's Component both as the out value and inside a new edit
            // context; a fresh context is built on every call.
            component = Component;
            return new DummyJobDefinitionEditContext(Component, this.Host);
        }

        #endregion

        #endregion

        #region IJobDefinitionDesigner Members

        public JobDefinition CreateJobDefinition()
        {
            // ActivityBasedJobDefinitionResolutionService uses this for listeners whose job name
            // is empty or cannot be found.
            return new JobDefinition();
        }

        #endregion

        private class DummyJobDefinitionEditContext : IComponentEditContext
        {
            private JobDefinition definition;
            private ComponentDesignerHost host;

            /// <summary>
            /// Initializes a new instance of the <see cref="DummyJobDefinitionEditContext"/> class.
            /// </summary>
            /// <param name="definition">The definition.</param>
            /// <param name="host">The host.</param>
            public DummyJobDefinitionEditContext(JobDefinition definition, ComponentDesignerHost host)
            {
                this.definition = definition;
                this.host = host;
            }
            /// <summary>
            /// Gets the component to modify.
            /// </summary>
            public object Component
            {
                get { return definition; }
            }

            /// <summary>
            /// Gets the options describing how the host should submit changes.
            /// </summary>
            public ComponentSubmitChangesOptions SubmitChangesOptions
            {
                get
                {
                    // A new options object is built on each get and always asks the host to apply
                    // definition changes.
                    return new ComponentSubmitChangesOptions
                    {
                        ApplyDefinitionChanges = true,
                    };
                }
            }

            /// <summary>
            /// Gets a value indicating whether there are changes.
            /// </summary>
            public bool HasChanges
            {
                // Always true, so the host treats every context as changed whether or not anything
                // was edited.
                get { return true; }
            }

            /// <summary>
            /// Occurs when the context is disposed.
            /// </summary>
            public event EventHandler Disposing;

            /// <summary>
            /// Submits the component changes to the host.
            /// </summary>
            public void SubmitChanges()
            {
                // Fetched again on each submit; the host must provide this service.
                var managementService = (IDesigntimeJobHostManagementService)this.host.GetService(typeof(IDesigntimeJobHostManagementService));
                // Guid.Empty marks a definition that has not been stored yet. The first submit
                // gives it a fresh Guid and calls AddJobDefinition, and because that Id is written
                // onto the held definition, a second submit on the same context calls
                // UpdateJobDefinition.
                if (this.definition.Id == Guid.Empty)
                {
                    // The Id is assigned before AddJobDefinition so the service receives the
                    // definition already keyed.
                    this.definition.Id = Guid.NewGuid();
                    managementService.AddJobDefinition(this.definition);
                }
                else
                {
                    managementService.UpdateJobDefinition(this.definition);
                }
            }

            public void Dispose()
            {
                // Dispose only raises Disposing, so calling it twice raises the event twice.
                this.OnDisposing();
            }

            private void OnDisposing()
            {
                // The null check skips raising the event when nothing has subscribed.
                if (Disposing != null)
                {
                    Disposing(this, EventArgs.Empty);
                }
            }
        }
    }
}
