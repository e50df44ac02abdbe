/*
 * Binds the entity query page to the fixed monitoring charts query path.
 */
namespace SelleZo.Sequence.Studio.BasePages
{
	using SelleZo.Sequence.Design.Web.UI.Tables;

	public class MonitoringBasePage : EntityQueryPage
	{
		public override string QueryPath
		{
			get { return "sys:Monitoring/Charts"; }
		}
	}
}
