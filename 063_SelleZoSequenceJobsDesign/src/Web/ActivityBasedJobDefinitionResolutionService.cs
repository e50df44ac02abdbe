/*
 * Resolves the components an activity designer edits. For a JobListenerActivity parent it finds
 * the job definition that the activity names. For the root it delegates to whatever
 * ActivityResolutionServiceFactory builds from the query string given at construction. Both
 * BaseQuery properties return empty strings, so this service adds nothing to query strings.
 */
using System;
using System.Collections.Specialized;

using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Jobs.Activities;
using SelleZo.Sequence.Jobs.Design.Services;
using SelleZo.Sequence.Jobs.Design.Utility;

namespace SelleZo.Sequence.Jobs.Design.Web
{
    public sealed class ActivityBasedJobDefinitionResolutionService : IComponentResolutionService, IRootComponentResolutionService
    {
        private NameValueCollection query;
        private IJobDefinitionDesigner jobDesigner;

        public ActivityBasedJobDefinitionResolutionService(IJobDefinitionDesigner jobDesigner, NameValueCollection query)
        {
            this.query = query;
            this.jobDesigner = jobDesigner;
        }

        string IComponentResolutionService.BaseQuery
        {
            get { return string.Empty; }
        }

        object IComponentResolutionService.GetComponent(IComponentDesignerHost host, object parent)
        {
            Guard.ArgumentNotNull("host", host);
            Guard.ArgumentNotNull("parent", parent);

            // Parents of any type other than JobListenerActivity fall through and get null.
            var listener = parent as JobListenerActivity;
            if (listener != null)
            {
                JobDefinition definition = null;
                // A listener with no job name gets a new definition from the designer, so an
                // unconfigured listener starts from a blank job.
                if (String.IsNullOrEmpty(listener.JobName))
                {
                    definition = jobDesigner.CreateJobDefinition();
                }
                else
                {
                    // The host must provide IDesigntimeJobHostManagementService here; if it
                    // returns null, the next line throws NullReferenceException.
                    var designtimeService = (IDesigntimeJobHostManagementService)host.GetService(typeof(IDesigntimeJobHostManagementService));
                    definition = designtimeService.GetJobDefinition(listener.JobName);
                    // An unknown name also falls back to a new definition, so a listener whose job
                    // cannot be found opens a blank one instead of failing.
                    if (definition == null)
                    {
                        definition = jobDesigner.CreateJobDefinition();
                    }
                }

                return definition;
            }

            return null;
        }

        string IRootComponentResolutionService.BaseQuery
        {
            get { return String.Empty; }
        }

        object IRootComponentResolutionService.GetRootComponent(IComponentDesignerHost host)
        {
            var factory = new ActivityResolutionServiceFactory();
            IRootComponentResolutionService service;
            // The return value of TryCreate is not used; whether the out service is null decides
            // between delegating and returning null.
            factory.TryCreate(host, query, out service);
            if (service != null)
            {
                return service.GetRootComponent(host);
            }

            return null;
        }
    }
}
