/*
 * Supplies the attribute sets that the XmlAction base writes into a web.config document for
 * different layouts. IIS6XmlAction places handler and module entries under system.web in
 * httpHandlers and httpModules. IIS7XmlAction places them under system.webServer in handlers and
 * modules and marks each one with preCondition integratedMode. IISXmlAction builds only the
 * section declaration used by EnsureTelerikGroupSection.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace SelleZo.Rad.Web.Design.WebConfig
{
    internal class IISXmlAction : XmlAction
    {
        private const string MachineToApplication = "MachineToApplication";

        protected override Dictionary<string, string> GetTelerikSectionNodeAttributes(string name, Type type)
        {
            // Convert.ToString(false) gives "False", which is lowered to "false". allowDefinition
            // takes the MachineToApplication constant.
            return new Dictionary<string, string>
            {
                {"name", name}, {"type", type.FullName}, {"allowDefinition", MachineToApplication},
                {"requirePermission", Convert.ToString(false).ToLower()}
            };
        }

        protected override Dictionary<string, string> GetNewHandlerAttributes(string path, Type type, string verb)
        {
            throw new NotImplementedException();
        }

        protected override Dictionary<string, string> GetNewModuleAttributes(string name, Type type)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// This constructor sets only the document, so the web, handler and module section names
        /// stay null. EnsureTelerikGroupSection does not read them.
        /// </summary>
        public IISXmlAction(XmlDocument configuration)
            : base(configuration)
        {

        }
    }

    internal class IIS6XmlAction : XmlAction
    {
        public IIS6XmlAction(XmlDocument configuration)
            : base(configuration, "system.web", "httpHandlers", "httpModules")
        {

        }

        protected override Dictionary<string, string> GetNewHandlerAttributes(string path, Type type, string verb)
        {
            return new Dictionary<string, string>
            {
                {"path", path},
                {"type", type.FullName},
                {"verb", verb},
                {"validate", "false"}
            };
        }
        protected override Dictionary<string, string> GetNewModuleAttributes(string name, Type type)
        {
            return new Dictionary<string, string> { { "name", name }, { "type", type.FullName } };
        }
    }

    internal class IIS7XmlAction : XmlAction
    {

        public IIS7XmlAction(XmlDocument configuration)
            : base(configuration, "system.webServer", "handlers", "modules")
        {

        }

        protected override Dictionary<string, string> GetNewHandlerAttributes(string path, Type type, string verb)
        {
            // The entry name is the path with dots turned into underscores, so "Chart.axd" becomes
            // "Chart_axd".
            return new Dictionary<string, string>
            {
                {"name", GetNameFromPath(path)},
                {"verb", verb},
                {"preCondition", "integratedMode"},
                {"path", path},
                {"type", type.FullName}
            };
        }

        protected override Dictionary<string, string> GetNewModuleAttributes(string name, Type type)
        {
            return new Dictionary<string, string>
            {
                {"name", name},
                {"preCondition", "integratedMode"},
                {"type", type.FullName}
            };
        }

        /// <summary>
        /// After the base add, this makes sure system.webServer/validation has
        /// validateIntegratedModeConfiguration set to false.
        /// </summary>
        internal override void AddModule(string name, Type type)
        {
            base.AddModule(name, type);
            this.EnsureValidationElement();
        }
    }
}
