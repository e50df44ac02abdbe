/*
 * Shared state handed to job host components: a de-duplicated list of the command types they
 * register, and a pass-through service lookup to the provider the context was built with. JobHost
 * builds one with itself as that provider.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace SelleZo.Sequence.Jobs.Design
{
    public sealed class JobHostContext : IServiceProvider
    {
        private IServiceProvider serviceProvider;
        private IList<Type> commands;

        public JobHostContext(IServiceProvider serviceProvider)
        {
            this.serviceProvider = serviceProvider;
            this.commands = new List<Type>();
        }

        public ReadOnlyCollection<Type> RegisteredCommands
        {
            // Wraps the live list in a new read-only view on each get, so commands registered
            // later show up in a view taken earlier, but callers cannot add to it.
            get { return new ReadOnlyCollection<Type>(this.commands); }
        }

        public void RegisterCommands(Type commandType)
        {
            // List.Contains scans linearly, so registering the same Type twice keeps one entry, in
            // its first position.
            if (!commands.Contains(commandType))
            {
                commands.Add(commandType);
            }
        }

        public object GetService(Type serviceType)
        {
            // Forwards unchanged to the provider given to the constructor; inside JobHost that
            // provider is the host itself.
            return serviceProvider.GetService(serviceType);
        }
    }
}
