/*
 * Exposes one form definition as a virtual directory of user-control files. Each enumeration walks
 * the definition's view templates and yields a new AspMarkupFormVirtualFile for every ASP markup
 * template that has a non-empty name.
 */
using System;
using System.Collections.Generic;
using SelleZo.Sequence.Forms.Core;
using SelleZo.Sequence.Web.Hosting;

namespace SelleZo.Sequence.Forms.Web.Hosting
{
    sealed class FormDefinitionVirtualDirectory : FormVirtualDirectory
    {
        private IFormDefinition form;

        internal FormDefinitionVirtualDirectory(IFormDefinition form, string virtualPath)
            : base(virtualPath)
        {
            this.form = form;
        }

        protected override IEnumerable<FormVirtualFile> VirtuaFiles
        {
            get
            {
                foreach (FormViewTemplate template in form.Template.Views)
                {
                    // Views of any other template kind get no file and are skipped.
                    AspMarkupFormViewTemplate webTemplate = template as AspMarkupFormViewTemplate;
                    if (webTemplate != null)
                    {
                        string name = template.Name;
                        if (!String.IsNullOrEmpty(name))
                        {
                            // The file name is the escaped view name plus .ascx, joined to this
                            // directory's path, which ends in a slash.
                            yield return new AspMarkupFormVirtualFile(webTemplate, VirtualPathUtilityEx.Combine(VirtualPath, VirtualPathUtilityEx.EscapeName(name) + ".ascx"));
                        }
                    }
                }
            }
        }
    }
}
