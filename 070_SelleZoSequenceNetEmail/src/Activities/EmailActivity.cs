/*
 * Defines a workflow activity that sends one SMTP email each time it runs, together with a view
 * that exposes the sent email to expressions. On execution it builds an email instance from the
 * Message template, copies it into a System.Net.Mail message, and sends it over the SMTP
 * connection named by SmtpConnectionName. It then saves the instance to the activity's entity data
 * store and marks the activity instance as executed. EmailActivityView reads that saved instance
 * back lazily through the same kind of store.
 */
using System;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Data;
using System.ComponentModel;
using System.Drawing;
using System.Net.Mail;
using System.Reflection;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Net.Email.ComponentModel;
using SelleZo.Sequence.Expressions.Compilation;
using System.Collections.Generic;
using SelleZo.Sequence.Activities.Operations;

namespace SelleZo.Sequence.Net.Email.Activities
{
	/// <summary>
	/// Represents an activity that allows to send SMTP mail.
	/// </summary>
	[Serializable]
	[TypeDescriptionProvider(typeof(EmailActivityTypeDescriptionProvider))]
	[ValidationProvider(typeof(EmailActivityValidationProvider))]
	[RsDisplayName("CmEmailActivityDisplayName")]
	[RsCategory("CmIntegrationSection")]
    [RsDescription("CmEmailActivityDescription")]
	[Designer(Cm.EmailActivityDesigner, typeof(IWebWorkflowElementDesigner))]
    [ToolboxBitmap(typeof(EmailActivity), "Toolbox.Bitmaps.EmailActivity.png")]
    [ActivityImage("MailActivity.png")]
    [ActivityMetadata("{E0F2343A-7433-439B-960F-E1ECA938F59F}", "Email")]
	public sealed class EmailActivity : OperationalActivity, IEntityBoundActivity, ICompensatableActivity
	{

		#region Public

        /// <summary>
        /// Gets or sets the email message.
        /// </summary>
        public EmailMessage Message
        {
            get
            {
                return GetOrCreate<EmailMessage>("Message");
            }
            set
            {
                Set("Message", value);
            }
        }

		/// <summary>
		/// Gets or sets the SMTP connection name.
		/// </summary>
        [Required]
        public string SmtpConnectionName
        {
            get
            {
                return Get<string>("SmtpConnectionName");
            }
            set
            {
                Set("SmtpConnectionName", value);
            }
        }
		#endregion

		#region Protected

		protected override DataModel CreateDataModel()
		{
			// The argument array fills the two embedded schema templates by position: the activity
			// Id is second, and the other three are fresh Guids created on every call.
			return ActivityEntityDataModel.CreateFromManifestResourceSchema(
				Assembly.GetExecutingAssembly(),
                "SelleZo.Sequence.Net.Email.Resources.EmailActivity.sqdml.sqtemplate",
                "SelleZo.Sequence.Net.Email.Resources.EmailActivity.sqeml.sqtemplate",
				new object[] {
					Guid.NewGuid(),
					Id,
					Guid.NewGuid(),
                    Guid.NewGuid()
				});
        }

		protected override void Execute(ActivityExecutionContext ctx)
		{
			ActivityInstance activityInstance = ctx.CurrentInstance;

			// Only a Created instance sends anything, so an instance already set to Executed is
			// skipped. If sending succeeds but saving throws, the status stays Created and a later
			// run sends again.
			if (activityInstance.Status == ActivityInstanceStatus.Created) {
				try {
					// The instance is resolved against both the execution context and this
					// activity instance, before any network work happens.
					EmailInstance email = Message.CreateInstance( new EmailMessageContext( ctx, activityInstance ) );
					
					// Disposing the MailMessage right after Send also releases any attachment
					// streams that InitializeFromEmailInstance added.
					using (MailMessage sendMessage = new MailMessage())
					{
						sendMessage.InitializeFromEmailInstance(email);
						SendEmailMessage(ctx, sendMessage);
					}

					// The store gets a factory rather than an open context, so it opens its data
					// context, bound to this activity instance, only when it needs one.
					EmailInstanceStore store =
                        new EmailInstanceStore(() => EntityBoundActivityDataContextManager.CreateDataContext(activityInstance));
                    store.SaveInstance(email);
					
					// Mark instance as completed.
					activityInstance.SetStatus( ActivityInstanceStatus.Executed );
				} catch ( Exception ex ) {
                    throw ex;
                } finally {
					// Runs on success and on failure alike, so the instance is flagged modified
					// even when the send throws.
					activityInstance.SetModified();
				}
			}
		}

        protected sealed override DbDataSourceDefinition CreateDataSource()
		{
			return null;
        }

		#endregion

		#region IEntityBoundActivity

		EntityDataModel IEntityBoundActivity.DataModel
		{
			get
			{
				return (EntityDataModel)DataModel;
			}
		}

		Guid IEntityBoundActivity.Id
		{
			get
			{
				return Id;
			}
		}

		#endregion

		#region ActivityExpression

        public override ActivityView GetView()
        {
            return new EmailActivityView(this);
        }
				
		#endregion

		#region DataBoundActivity Protected

		protected override IEnumerable<IPersistenceManager> GetPersistanceManagers()
		{
			return new EntityBoundActivityPersistenceManagerProvider( this ).GetPersistenceManagers();
		}

		protected override IEnumerable<DbDataSourceDefinition> EnumerateDataSources()
		{
            return new EntityBoundActivityHelper(this);
		}

		#endregion

		#region ICompensatableActivity

		[Browsable( false )]
		public bool HasCompensatingActivity
		{
			get
			{
				// True exactly when a reference has been stored under "CompensatingActivity".
				return CompensatingActivity != null;
			}
		}

		[Browsable(false)]
		public ActivityReference CompensatingActivity
		{
			get
			{
                return Get<ActivityReference>("CompensatingActivity");
			}
			set
			{
                Set("CompensatingActivity", value);
			}
		}
		#endregion

		protected override T GetExecutor<T>(object instance)
		{
			ActivityInstance activityInstance = instance as ActivityInstance;
			// Only a request for IRetryableActivityExecutor made with an ActivityInstance gets the
			// retry executor. For example, GetExecutor<IRetryableActivityExecutor>(someString)
			// falls through to the base class.
			if ( activityInstance != null && typeof( T ) == typeof( IRetryableActivityExecutor ) ) {
				return ( T )( object )new RetryableActivityExecutor( activityInstance );
			}

			return base.GetExecutor<T>( instance );
		}

        private void SendEmailMessage(ActivityExecutionContext ctx, MailMessage message)
		{
            // The connection is looked up by name, and its CredentialName then selects the
            // credential, so both definitions must exist in the context.
            SmtpConnectionDefinition smtpConnection = GetSmtpConnection(ctx, SmtpConnectionName);
            var smtpDefinition = CredentialDefinition.GetCredential(ctx, smtpConnection.CredentialName);

            // Send is synchronous, and any SMTP failure propagates to Execute before the email
            // instance is saved.
            using (var client = new SmtpClient(smtpConnection.Server, smtpConnection.Port))
            {
                client.Credentials = smtpDefinition.ToNetworkCredential();
                client.EnableSsl = smtpConnection.Ssl;
                client.Send(message);
            }
        }

        private SmtpConnectionDefinition GetSmtpConnection(IServiceProvider ctx, string name)
        {
            return SmtpConnectionDefinition.GetConnection(ctx, name);
        }
	}

    #region EmailActivityView

    // This attribute states what member will get called when the ExpressionTree will be used w/o any member acces.
    [ExpressionDefaultMember("Email")]
    [Designer(Cm.EmailActivityExpressionTreeDesigner, Cm.RuntimeExpressionTreeDesigner)]
    public class EmailActivityView : ActivityView
    {
        /// <summary>
        /// Cached on first access to Email and null until then.
        /// </summary>
        private EmailInstanceView email;

        public EmailActivityView(EmailActivity activity) : base(activity)
        { }

        [WellKnownType(typeof(EmailInstanceView))]
        public EmailInstanceView Email
        {
            get
            {
                EnsureEmail();
                return email;
            }
        }

        private void EnsureEmail()
        {
            // The lookup order is the local field, then the item cache under "Email", then the
            // data store.
            if (email == null)
            {
                email = GetItem<EmailInstanceView>("Email");
                if (email == null)
                {
                    EmailInstance emailInstance = new EmailInstanceStore(() => EntityBoundActivityDataContextManager.CreateDataContext(Owner)).GetInstance();
                    // When the store has no instance, nothing is cached, so Email returns null and
                    // the next access queries the store again.
                    if (emailInstance != null)
                    {
                        EmailInstanceView emailInstanceView = new EmailInstanceView(emailInstance);
                        SetItem("Email", emailInstanceView);
                        email = emailInstanceView;
                    }
                }
            }
        }
    }

    #endregion

}
