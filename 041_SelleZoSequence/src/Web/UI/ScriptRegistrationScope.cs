/*
 * Lists the scope of script registration: page or control.
 */
namespace SelleZo.Sequence.Web.UI;

public enum ScriptRegistrationScope
{
	Page,
	Control
}
