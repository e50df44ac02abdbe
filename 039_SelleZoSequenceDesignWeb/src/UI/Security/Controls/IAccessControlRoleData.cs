/*
 * Declares the data for one access control role: its id and name, allowed and denied values, an
 * Everyone flag and a Populated flag.
 */
namespace SelleZo.Sequence.Design.Web.UI.Security.Controls
{
    public interface IAccessControlRoleData
    {
        string Allowed { get; set; }
        string Denied { get; set; }
        bool Everyone { get; set; }
        int Id { get; set; }
        string Name { get; set; }
        bool Populated { get; set; }
    }
}
