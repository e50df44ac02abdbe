/*
 * Cancelable event data for a wizard form command, carrying the command name and an argument
 * object; the two-argument constructor starts with Cancel false.
 */
using System.ComponentModel;

namespace SelleZo.Sequence.Design.Web.UI.WebControls
{
    public class WizardFormCommandEventArgs: CancelEventArgs
    {
        private string commandName;
        private object commandArgument;

        public WizardFormCommandEventArgs(string commandName, object commandArgument):
            this(commandName, commandArgument, false)
        {

        }

        /// <summary>
        /// Both values are stored as given, without null checks, and are read-only afterwards.
        /// </summary>
        public WizardFormCommandEventArgs(string commandName, object commandArgument, bool cancel)
            :base(cancel)
        {
            this.commandName = commandName;
            this.commandArgument = commandArgument;
        }

        public string CommandName
        {
            get { return this.commandName; }
        }

        public object CommandArgument
        {
            get { return this.commandArgument; }
        }
    }
}
