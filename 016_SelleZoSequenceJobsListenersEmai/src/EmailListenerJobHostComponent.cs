/*
 * Plugs the email listener into the job host: the constructor registers its command type and
 * publishes an account-service factory for later lookup.
 */
using SelleZo.Sequence.Jobs.Design;
using SelleZo.Sequence.Jobs.Listeners.Email.Design.Services;

namespace SelleZo.Sequence.Jobs.Listeners.Email.Design
{
    public class EmailListenerJobHostComponent : JobHostComponent
    {
        public EmailListenerJobHostComponent(JobHostContext context)
            : base(context)
        {
            context.RegisterCommands(typeof(EmailListenerCommand));
            // Passes this component as the factory's IServiceProvider, which each created account
            // service receives.
            ServiceContainer.AddService(typeof(IEmailAccountManagementServiceProviderFactory), new EmailAccountManagementServiceProviderFactory(this));
        }

        public override void Open()
        {
            base.Open();
        }

        public override void Close()
        {
            base.Close();
        }
    }
}
