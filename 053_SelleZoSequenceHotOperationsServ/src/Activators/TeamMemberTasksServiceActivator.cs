/*
 * Leaves host creation to the base activator untouched and only reports the service name, so no
 * extra authorization setup is added.
 */
using SelleZo.Sequence.HotOperations.Services.Configuration;
using System.IdentityModel.Policy;
using System.ServiceModel;

namespace SelleZo.Sequence.HotOperations.Services.Activators
{
    public class TeamMemberTasksServiceActivator : HotOperationsServiceActivator
    {
        public override string ServiceName
        {
            get { return "TeamMemberTasksService"; }
        }
    }
}
