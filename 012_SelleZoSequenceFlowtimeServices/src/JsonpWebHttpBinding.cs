namespace SelleZo.Sequence.Flowtime.Services
{
    using System;
    using System.ServiceModel;

    /// <summary>
    /// The web binding of the portal services with JSONP on: a GET request naming a callback is
    /// answered with a script that calls it, so pages of another site can read the services.
    /// </summary>
    public class JsonpWebHttpBinding : WebHttpBinding
    {
        public JsonpWebHttpBinding()
        {
            CrossDomainScriptAccessEnabled = true;
        }

        public JsonpWebHttpBinding(String configurationName)
            : base(configurationName)
        {
            CrossDomainScriptAccessEnabled = true;
        }
    }
}
