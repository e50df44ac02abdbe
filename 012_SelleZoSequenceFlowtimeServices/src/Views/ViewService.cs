/*
 * Base for services that answer a view request of type T with a response of type U. GetData keeps
 * a fixed order: the PrepareSettings hook runs first, then the response is created, then GetView
 * opens a reader that fills the response. The filling uses the same settings object. Subclasses
 * supply CreateSettings and GetView, and may change the response type and column-value lookup.
 */
using System.Collections.Generic;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Views;

namespace SelleZo.Sequence.Flowtime.Services.Views
{
    public abstract class ViewService<T, U> where T : ViewRequest where U : ViewResponse
    {
        ConfigurableService owner;
        T dataRequest;
        ViewSettings settings;

        public ViewService(ConfigurableService owner, T request)
        {
            this.owner = owner;
            this.dataRequest = request;
        }

        protected ConfigurableService Owner
        {
            get { return owner; }
        }

        protected IWorkflowEngine Engine
        {
            get { return WorkflowRuntime.Engine; }
        }

        protected internal T DataRequest
        {
            get { return dataRequest; }
        }

        /// <summary>
        /// Built once by CreateSettings on first access and then kept, so every step of one call
        /// sees the same object.
        /// </summary>
        protected ViewSettings Settings
        {
            get
            {
                if (settings == null)
                {
                    settings = CreateSettings();
                }
                return settings;
            }
        }

        protected virtual U CreateDataResponse()
        {
            // This casts a plain ViewResponse to U, so a service whose U is a subclass must
            // override it or the cast throws.
            return (U)(new ViewResponse(Owner));
        }

        protected abstract ViewSettings CreateSettings();

        protected abstract ObjectDataReader GetView();

        public virtual U GetData()
        {
            PrepareSettings();
            U dataResponse = CreateDataResponse();

            using (var dataReader = GetView())
            {
                dataResponse.FillData(dataReader, Settings);
            }

            return dataResponse;
        }

        public virtual List<object> GetColumnValues(string columnName)
        {
            PrepareSettings();
            return GetColumnValuesData(columnName);
        }

        protected virtual List<object> GetColumnValuesData(string columnName)
        {
            // Without an override, callers get null rather than an empty list.
            return null;
        }

        protected virtual void PrepareSettings()
        {
        }
    }
}
