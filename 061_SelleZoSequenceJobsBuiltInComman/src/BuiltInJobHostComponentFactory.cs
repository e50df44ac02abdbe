/*
 * Registers every concrete command class exported by the assembly that defines
 * StartWorkflowCommand with the job host context, then lets the base factory build the component,
 * so all commands are registered before the component exists.
 */
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using SelleZo.Sequence.Jobs.Design;

namespace SelleZo.Sequence.Jobs.BuiltInCommands.Design
{
    internal sealed class BuiltInJobHostComponentFactory : JobHostComponentFactory
    {
        public override IJobHostComponent CreateComponent(JobHostContext context, NameValueCollection config)
        {
            // Register commands.
            var assembly = Assembly.GetAssembly(typeof(StartWorkflowCommand));
            // IsSubclassOf also matches indirect descendants of Command, while abstract classes
            // and types not exported from the assembly are skipped.
            var assemblyTypes = assembly.ExportedTypes.Where(type => type.IsClass && !type.IsAbstract && type.IsSubclassOf(typeof(Command)));
            foreach(var commandType in assemblyTypes)
            {
                context.RegisterCommands(commandType);
            }

            return base.CreateComponent(context, config);
        }
    }
}
