using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.WindowsServices.BRS.BuiltinTherads
{
	/// <summary>
	/// Closed Instances Separator.
	/// </summary>
	public interface IClosedInstancesSeparator
	{
		/// <summary>
		/// Separates colsed instances.
		/// </summary>
		void SeparateClosedInstances(IWorkflowEngine engine, int numOfServices, int modValue, int pageSize, ref bool bAbort);
	}
}
