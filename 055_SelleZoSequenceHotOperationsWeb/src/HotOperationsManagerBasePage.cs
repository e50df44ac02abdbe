/*
 * Base for operation-manager pages: its RoleName selects the ops-manager groups in the context,
 * and access requires IsOpsManager.
 */
namespace SelleZo.Sequence.HotOperations.Web
{
    public class HotOperationsManagerBasePage : HotOperationsPortalBasePage
    {
        protected override string RoleName
        {
            get 
            {
                return "HotOpsOperationManager";
            }
        }

        protected internal override bool ValidateAccess()
        {
            return SolutionContext.IsOpsManager;
        }        
    }
}
