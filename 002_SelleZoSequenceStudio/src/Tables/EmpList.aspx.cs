/*
 * Empty code-behind class; all behavior is inherited from AdministrationSecuredPage.
 */
namespace SelleZo.Sequence.Studio.Tables
{
    using SelleZo.Sequence.Studio.BasePages;
    using SelleZo.Sequence.Studio.Resources;
    using SelleZo.Sequence.Web.Security;

    public class EmpList : AdministrationSecuredPage
    {
    }
}
