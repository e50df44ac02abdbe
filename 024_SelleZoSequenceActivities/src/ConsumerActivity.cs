/*
 * ConsumerActivity is the base for activities that invoke a MethodDefinition supplied by a
 * subclass. Init makes sure a data source exists. Execute invokes the method with the activity
 * instance as its argument and stores the request and response XML in a message table row keyed by
 * activity instance id. It then either rethrows the call's error or marks the instance Completed.
 * A compensating activity can be attached by reference.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using SelleZo.Sequence.Activities.Internal;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Dynamic;

namespace SelleZo.Sequence.Activities
{
    [Serializable]
    [TypeDescriptionProvider(typeof(ActivityTypeDescriptionProvider<ConsumerActivity>))]
    [ActivityExecutionPersistenceMode(ActivityExecutionPersistenceMode.All)]
    public abstract class ConsumerActivity : OperationalActivity, ICompensatableActivity, IDynamicMethodActivity
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ConsumerActivity"/> class.
        /// </summary>
        /// <remarks>
        /// <para>This is the default constructor to use when adding a new
        /// <see cref="ConsumerActivity"/> activity instance to a
        /// <see cref="WorkflowDefinition"/> and before serializing a
        /// <see cref="WorkflowDefinition">workflow definition</see> instance.</para>
        /// </remarks>
        public ConsumerActivity()
            : base()
        {
        }

        [Browsable(false)]
        public bool HasCompensatingActivity
        {
            // True whenever a reference is stored, whether or not it resolves to an existing
            // activity.
            get { return this.CompensatingActivity != null; }
        }

        /// <summary>
        /// Gets or sets the compensating activity reference.
        /// </summary>
        /// <value>A <see cref="ActivityReference"/> containing the compensating activity.</value>
        [Browsable(false)]
        public ActivityReference CompensatingActivity
        {
            get { return Get<ActivityReference>("CompensatingActivity"); }
            set { Set("CompensatingActivity", value); }
        }

        [Browsable(false)]
        public abstract MethodDefinition Method { get; }

        public override ActivityView GetView()
        {
            return new DynamicMethodActivityView(this);
        }

        protected override void Init()
        {
            base.Init();

            // A data source is created only when none is set, so one already assigned to the
            // definition is kept.
            if (this.DataSource == null)
            {
                var ds = this.CreateDataSource();
                this.Set("DataSource", ds);
            }
        }

        protected override IEnumerable<IPersistenceManager> GetPersistanceManagers()
        {
            // XmlMessagePersistenceManager defines the table that the request/response row below
            // is inserted into.
            return new IPersistenceManager[] { new XmlMessagePersistenceManager(this) };
        }

        protected override void Execute(ActivityExecutionContext ctx)
        {
            var activityInstance = ctx.CurrentInstance;
            if (activityInstance.Status == ActivityInstanceStatus.Created)
            {
                try
                {
                    // When CreateInstance returns null, nothing is stored and the status stays
                    // Created; only SetModified runs.
                    var methodInstance =
                        this.Method.CreateInstance(new MethodInvocationOptions(false, new object[] { activityInstance }));

                    if (methodInstance != null)
                    {
                        var exception = methodInstance.Error;
                        string request = methodInstance.RequestXml;
                        string response = methodInstance.ResponseXml;

                        // A row is skipped only when the call failed and produced neither request
                        // nor response XML. For example, an error with request "<a/>" and an empty
                        // response still writes the row, and the error is then thrown below.
                        if (exception == null || !string.IsNullOrEmpty(request) || !string.IsNullOrEmpty(response))
                        {
                            var tableParameters = new XmlMessageTableParameters();
                            tableParameters.ActivityInstanceId = activityInstance.Id;
                            tableParameters.RequestField = request;
                            tableParameters.ResponseField = response;

                            var dataSource = ctx.WorkflowInstance.Store.GetExecutor(this.DataSource);
                            dataSource.ExecuteInsert(tableParameters);
                            // The data key is set only when a row was written, so after a failed
                            // call with no XML the instance has no key to its data.
                            activityInstance.DataKeyValue = new Data.DataKey("fldIActId", activityInstance.Id);
                        }

                        if (exception != null)
                        {
                            // Rethrowing leaves the status Created, so the Completed line is
                            // reached only by a call without error.
                            throw exception;
                        }

                        activityInstance.SetStatus(ActivityInstanceStatus.Completed);
                    }
                }
                finally
                {
                    activityInstance.SetModified();
                }
            }
        }
    }
}
