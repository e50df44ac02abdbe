/*
 * Names the MessagesService configuration section that the shared activator base loads.
 */
namespace SelleZo.Sequence.Flowtime.Services.Activators
{
	public class MessagesServiceActivator : FlowtimeServiceActivator
	{
		public override string ServiceName
		{
			get { return "MessagesService"; }
		}
	}
}
