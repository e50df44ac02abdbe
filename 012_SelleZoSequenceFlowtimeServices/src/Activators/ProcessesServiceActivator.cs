/*
 * Binds this activator to the BusinessProcessesService configuration section used by the base.
 */
namespace SelleZo.Sequence.Flowtime.Services.Activators
{
	public class ProcessesServiceActivator : FlowtimeServiceActivator
	{
		public override string ServiceName
		{
			get { return "BusinessProcessesService"; }
		}
	}
}
