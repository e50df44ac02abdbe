/*
 * Restricts the listener activity to the email listener command and gives new job definitions a
 * default schedule when the base designer supplies none.
 */
using System;
using SelleZo.Sequence.Forms.Web;
using P = SelleZo.Sequence.Jobs.Design.Web;

namespace SelleZo.Sequence.Jobs.Listeners.Email.Design.Web.UI.Activities
{
    public class EmailListenerActivityDesigner : P.JobListenerActivityDesigner
    {
        static readonly Type[] allowedTypes = new Type[] { typeof(EmailListenerCommand) };
        public override Type[] Commands
        {
            get
            {
                return allowedTypes;
            }
        }

        public override JobDefinition CreateJobDefinition()
        {
            JobDefinition definition = base.CreateJobDefinition();
            if (definition.Trigger == null)
            {
                // The default trigger first runs after a one-minute delay, then repeats every ten
                // minutes, with start and end boundaries set to DateTime.MinValue and
                // DateTime.MaxValue.
                definition.Trigger = 
                    new StartTrigger
                        {
                            Delay = TimeSpan.FromMinutes(1)
                            , EndBoundary = DateTime.MaxValue
                            , StartBoundary = DateTime.MinValue
                            , Repetition = new RepetitionPattern { Interval = TimeSpan.FromMinutes(10) }
                        };

                // The 30-minute execution limit is set only together with the default trigger; a
                // definition that already had a trigger keeps its own limit.
                definition.ExecutionTimeLimit = TimeSpan.FromMinutes(30);
            }

            return definition;
        }

    }
}
