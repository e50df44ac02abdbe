/*
 * Chooses a service instance's configuration section from the request's config value, taken from
 * the HTTP header or, when that is absent, from the posted form field; if both are missing, null
 * goes to ConfigUtil.GetSection.
 */
using SelleZo.Sequence.Flowtime.Services;
using SelleZo.Sequence.Flowtime.Services.Configuration;
using SelleZo.Sequence.HotOperations.Services.Utility;
using System.Web;

namespace SelleZo.Sequence.HotOperations.Services
{
    public class HotOperationsServiceInstanceProvider : FlowtimeServiceInstanceProvider
    {
        public HotOperationsServiceInstanceProvider(string serviceName) : base(serviceName) { }

        protected override ServiceConfigurationSection ConfigurationSection()
        {            
            return ConfigUtil.GetSection(this.ServiceName, HttpContext.Current.Request.Headers["config"] ?? HttpContext.Current.Request.Form["config"]);
        }
    }
}
