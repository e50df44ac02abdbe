/*
 * Registers the assembly's public concrete Command subclasses with the host's handler factories,
 * then lets the base factory build the component.
 */
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;

namespace SelleZo.Sequence.Jobs.BuiltInCommands
{
    internal sealed class BuiltInJobHostComponentFactory : JobHostComponentFactory
	{
		public override IJobHostComponent CreateComponent(JobHostContext context, NameValueCollection config)
		{
            // ExportedTypes limits the scan to publicly visible types, so non-public Command
            // subclasses are skipped.
            var commandTypes = Assembly.GetExecutingAssembly().ExportedTypes.Where(type => type.IsClass && !type.IsAbstract && type.IsSubclassOf(typeof(Command)));

            foreach (var type in commandTypes)
            {
                context.HandlerFactories.RegisterCommand(type);
            }

            return base.CreateComponent(context, config);
        }
	}
}
