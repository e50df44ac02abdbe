using System;
using System.ComponentModel;
using System.Xml;
using SelleZo.Rad.Web.Design.WebConfig;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>
    /// Registers an HTTP module (the upload module) in the web.config of the application the
    /// control is on, in both the classic (system.web/httpModules) and the integrated
    /// (system.webServer/modules) sections.
    /// </summary>
    public class AddHttpModuleAction
    {
        private readonly IComponent component;
        private readonly string moduleName;
        private readonly Type moduleType;

        public AddHttpModuleAction(IComponent component, string moduleName, Type moduleType)
        {
            this.component = component;
            this.moduleName = moduleName;
            this.moduleType = moduleType;
        }

        /// <summary>True when both sections of the web.config register the module's type.</summary>
        public bool ModuleExists
        {
            get
            {
                WebConfigFile file = WebConfigFile.Find(component);
                if (file == null)
                {
                    return false;
                }
                XmlDocument document = file.Load();
                return new IIS6XmlAction(document).ModuleExists(moduleType)
                    && new IIS7XmlAction(document).ModuleExists(moduleType);
            }
        }

        /// <summary>Writes the module into both sections of the web.config and saves it.</summary>
        public void AddModule()
        {
            WebConfigFile file = WebConfigFile.Find(component);
            if (file == null)
            {
                return;
            }
            XmlDocument document = file.Load();
            new IIS6XmlAction(document).AddModule(moduleName, moduleType);
            new IIS7XmlAction(document).AddModule(moduleName, moduleType);
            file.Save(document);
        }
    }
}
