/*
 * Declares a credential designer that receives a service provider through SetProvider and reports
 * the width it needs.
 */
using SelleZo.Sequence.Security.Configuration;
using System;
using System.Web.UI;
using System.Web.UI.WebControls;


namespace SelleZo.Sequence.Design.Web.UI.Security.Credentials
{
    public interface ICredentialDesigner
    {
        void SetProvider(IServiceProvider serviceProvider);

        Unit Width { get; }
    }
}
