/*
 * Lists where a script is registered: as a client script block, or at startup.
 */
namespace SelleZo.Sequence.Web.UI;

public enum ScriptRegistrationMode
{
	ClientScriptBlock,
	Startup
}
