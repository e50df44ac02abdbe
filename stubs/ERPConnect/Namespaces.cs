// Stand-in (see R3Connection.cs): the IDoc and BW cube parts of the library, whose namespaces
// the generated SAP context classes import. The stand-in system serves neither IDocs nor cubes;
// only the base types the generated classes name are here.
namespace ERPConnect.Idocs
{
	public abstract class Idoc
	{
	}
}

namespace ERPConnect.BW
{
	public abstract class BWCube
	{
	}
}
