/*
 * Answers every resource URL request with an empty string, whatever type or resource name is asked
 * for.
 */
using System;
    using System.Web.UI;

namespace SelleZo.Sequence.Forms.Design.Services
{
    internal sealed class ResourceUrlGenerator : IResourceUrlGenerator
    {
        internal ResourceUrlGenerator()
        { }

        string IResourceUrlGenerator.GetResourceUrl(System.Type type, string resourceName)
        {
			return string.Empty;
        }
    }
}
