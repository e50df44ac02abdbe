/*
 * Creates the email listener host component for a job host context; the configuration collection
 * is accepted but not read.
 */
using System.Collections.Specialized;
using SelleZo.Sequence.Jobs.Design;

namespace SelleZo.Sequence.Jobs.Listeners.Email.Design
{
    public class EmailListenerJobHostComponentFactory : JobHostComponentFactory
    {
        public override IJobHostComponent CreateComponent(JobHostContext context, NameValueCollection config)
        {
            return new EmailListenerJobHostComponent(context);
        }
    }
}
