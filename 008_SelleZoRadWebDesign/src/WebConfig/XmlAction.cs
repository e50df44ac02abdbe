/*
 * Edits a web.config XmlDocument in place; saving the document is left to the caller. Handler and
 * module add entries go under a web section whose element names the subclass passes to the
 * constructor, and their attribute sets come from the abstract hooks. Provider entries live under
 * telerik.web.ui. A section declaration goes into the telerik.web.ui sectionGroup of
 * configSections. Each add first removes matching entries, so running it again replaces an entry
 * instead of duplicating it. Missing parent elements are created on the way by
 * EnsureElementPathExists.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;

namespace SelleZo.Rad.Web.Design.WebConfig
{
    internal abstract class XmlAction
    {
        private const string TelerikSectionName = "telerik.web.ui";
        private const string TelerikGroupSection = "configSections/sectionGroup[@name='telerik.web.ui']";

        /// <summary>
        /// These three element names come from the four-argument constructor. The one-argument
        /// constructor leaves them null, which only suits EnsureTelerikGroupSection.
        /// </summary>
        private string _webSection;
        private string _handlersSection;
        private string _modulesSection;
        private XmlDocument _document;

        private string WebSection
        {
            get { return this._webSection; }
        }

        private string HandlersSection
        {
            get { return this._handlersSection; }
        }

        private string ModulesSection
        {
            get { return this._modulesSection; }
        }

        private XmlDocument Document
        {
            get { return this._document; }
        }


        public XmlAction(XmlDocument document, string webSection, string handlersSection, string modulesSection)
        {
            this._webSection = webSection;
            this._handlersSection = handlersSection;
            this._modulesSection = modulesSection;

            this._document = document;
        }

        public XmlAction(XmlDocument document)
        {
            this._document = document;
        }

        /// <summary>
        /// Matches the path exactly. The path is placed inside a single-quoted XPath literal, so it
        /// must not contain an apostrophe.
        /// </summary>
        public bool HandlerExists(string path)
        {
            XmlNode handlersNode = this.GetHandlersNode(this.Document, false);
            if (handlersNode == null)
                return false;

            return handlersNode.SelectSingleNode(String.Format("add[@path='{0}']", path)) != null;
        }

        /// <summary>
        /// Removing by exact path first makes a second call replace the entry. The new entry goes
        /// to the end of the handlers element, which is created if it is missing.
        /// </summary>
        public void AddHandler(string path, Type type, string verb)
        {
            this.RemoveHandler(path);
            Dictionary<string, string> attributes = GetNewHandlerAttributes(path, type, verb);
            AddNode(null, this.HandlersSection, attributes, true);
        }

        /// <summary>
        /// Uses starts-with on the type attribute, so an entry such as "Ns.Module, NsAssembly"
        /// still counts for the type "Ns.Module".
        /// </summary>
        internal bool ModuleExists(Type type)
        {
            XmlNode modulesNode = this.GetModulesNode(this.Document, false);
            if (modulesNode == null)
                return false;

            Dictionary<string, string> attributes = new Dictionary<string, string>();
            attributes["type"] = type.FullName;
            return modulesNode.SelectSingleNode(this.GetXPath(attributes, true)) != null;
        }

        /// <summary>
        /// The entry is removed by type prefix before the add, so a module stays listed only once.
        /// IIS7XmlAction overrides this method.
        /// </summary>
        internal virtual void AddModule(string name, Type type)
        {
            this.RemoveModule(type);
            Dictionary<string, string> attributes = this.GetNewModuleAttributes(name, type);
            this.AddNode(null, this.ModulesSection, attributes, true);
        }

        public Dictionary<string, string> GetProvider(string name)
        {
            string providerXpath = String.Format("{0}//add[@name='{1}']", TelerikSectionName, name);
            XmlNode node = this.GetSectionNode(this.Document, false, providerXpath, false, true);

            Dictionary<string, string> attributes = new Dictionary<string, string>();

            if (node != null)
            {
                foreach (XmlAttribute attribute in node.Attributes)
                {
                    if (attribute.Name != "name" &&
                        attribute.Name != "type")
                    {
                        attributes.Add(attribute.Name, attribute.Value);
                    }
                }
            }

            return attributes;
        }

        /// <summary>
        /// The dictionary must contain "type", otherwise its indexer throws. The entry is appended
        /// under configuration/telerik.web.ui/sectionName/subSectionName, and any missing level is
        /// created. It is not treated as a web section, so no validation element is added.
        /// </summary>
        public void AddProvider(string sectionName, string subSectionName, Dictionary<string,string> attributes)
        {
            //Always remove provider before add to avoid duplicate entries
            this.RemoveProvider(attributes["type"]);

            string providerXpath = String.Format("{0}/{1}/{2}", TelerikSectionName, sectionName, subSectionName);
            this.AddNode(null, providerXpath, attributes, false);
        }

        /// <summary>
        /// Works only in a subclass that overrides GetTelerikSectionNodeAttributes. The base hook
        /// returns null, and the next step reads attributes["name"].
        /// </summary>
        public void EnsureTelerikGroupSection(string name, Type type)
        {
            Dictionary<string, string> attributes = GetTelerikSectionNodeAttributes(name, type);
            this.EnsureTelerikGroupSectionNode(attributes);
        }

        #region Virtual Methods
        protected virtual Dictionary<string, string> GetTelerikSectionNodeAttributes(string name, Type type)
        {
            return null;
        }
        #endregion



        #region Abstract Methods

        /// <summary>
        /// Entries in the returned dictionary become attributes in its enumeration order.
        /// </summary>
        protected abstract Dictionary<string, string> GetNewHandlerAttributes(string path, Type type, string verb);

        protected abstract Dictionary<string, string> GetNewModuleAttributes(string name, Type type);

        #endregion

        private void RemoveHandler(string path)
        {
            // This uses an exact match and looks only under the web section.
            this.RemoveNode(Document, this.HandlersSection, "path", path, false, false);
        }

        private void RemoveModule(Type type)
        {
            this.RemoveNode(Document, this.ModulesSection, "type", type.FullName, true, false);
        }

        private void RemoveProvider(string typeName)
        {
            // The final flag makes RemoveNode look for the telerik.web.ui element at any depth
            // below configuration.
            this.RemoveNode(Document, TelerikSectionName, "type", typeName, true, true);
        }

        /// <summary>
        /// A given node is used as the parent as it is. Otherwise the parent path is built under
        /// the web section or directly under configuration. Every web section add also writes the
        /// system.webServer validation element, even when the web section is system.web.
        /// </summary>
        private void AddNode(XmlNode node, string section, Dictionary<string, string> attributes, bool isInWebSection)
        {
            XmlNode addParentNode;

            if (node != null)
            {
                addParentNode = node;
            }
            else
            {
                if (isInWebSection)
                {
                    addParentNode = this.EnsureElementPathExists(Document,
                        String.Format("/configuration/{0}/{1}", this.WebSection, section));
                }
                else
                {
                    addParentNode = this.EnsureElementPathExists(Document, String.Format("/configuration/{0}", section));
                }
            }


            this.AddNode(addParentNode, attributes, "add");
            if (isInWebSection)
            {
                this.EnsureValidationElement();
            }
        }

        /// <summary>
        /// The element is appended as the last child of the parent. EnsureAttribute then sets each
        /// attribute, overwriting a value that is already there.
        /// </summary>
        private void AddNode(XmlNode parentNode, Dictionary<string, string> attributes, string nodeName)
        {
            var newNode = Document.CreateElement(nodeName);
            parentNode.AppendChild(newNode);

            foreach (string attributeName in attributes.Keys)
            {
                EnsureAttribute(Document, newNode, attributeName, attributes[attributeName]);
            }
        }

        /// <summary>
        /// Creates any missing level of the path, then sets the attribute to "false" whether or not
        /// it already exists.
        /// </summary>
        protected void EnsureValidationElement()
        {
            XmlNode addElement = this.EnsureElementPathExists(Document, "/configuration/system.webServer/validation");
            this.EnsureAttribute(Document, addElement, "validateIntegratedModeConfiguration", "false");
        }

        private void RemoveNode(XmlDocument document, string section, string keyAttributeName, string keyAttributeValue, bool useStartsWith, bool useReccursive)
        {
            Dictionary<string, string> attributes = new Dictionary<string, string>();
            attributes[keyAttributeName] = keyAttributeValue;
            string xpath = this.GetXPath(attributes, useStartsWith);

            // A recursive search is never a web section search, so the two flags are passed as
            // opposites.
            XmlNode sectionNode = this.GetSectionNode(document, false, section, !useReccursive, useReccursive);
            if (sectionNode == null)
                return ;

            XmlNodeList nodes = sectionNode.SelectNodes(String.Format("{0}{1}", (useReccursive ? "//" : string.Empty), xpath));
            if (nodes.Count == 0)
                return;

            foreach(XmlNode node in nodes)
                node.ParentNode.RemoveChild(node);
        }

        private XmlNode GetHandlersNode(XmlDocument document, bool createNonExistent)
        {
            return this.GetSectionNode(document, createNonExistent, this.HandlersSection, true, false);
        }

        private XmlNode GetModulesNode(XmlDocument document, bool createNonExistent)
        {
            return this.GetSectionNode(document, createNonExistent, this.ModulesSection, true, false);
        }

        /// <summary>
        /// For example, WebSection "system.webServer" with "handlers" gives
        /// "/configuration/system.webServer/handlers". Outside the web section, the name follows
        /// "/configuration/" or, when recursive, "/configuration//". The format arguments are in
        /// reverse order to place the separator first.
        /// </summary>
        private XmlNode GetSectionNode(XmlDocument document, bool createNonExistent, string sectionName, bool isInWebSection, bool useReccursive)
        {
            string xPath;
            if (isInWebSection)
            {
                xPath = String.Format("/configuration/{0}/{1}", this.WebSection, sectionName);
            }
            else
            {
                xPath = String.Format("/configuration{1}{0}", sectionName, useReccursive ? "//" : "/");
            }

            if (createNonExistent)
                this.EnsureElementPathExists(document, xPath);

            return document.SelectSingleNode(xPath);
        }

        /// <summary>
        /// Takes an XPath expression of element names and ensures all nodes
        /// are created. Returns the last node of the path.
        /// </summary>
        private XmlNode EnsureElementPathExists(XmlDocument document, string absoluteXPath)
        {
            // The slashes at both ends are stripped so that Split yields only names:
            // "/configuration/system.webServer/validation" becomes configuration,
            // system.webServer, validation.
            if (absoluteXPath.StartsWith("/"))
                absoluteXPath = absoluteXPath.Substring(1);

            if (absoluteXPath.EndsWith("/"))
                absoluteXPath = absoluteXPath.Substring(0, absoluteXPath.Length - 1);

            string[] elements = absoluteXPath.Split('/');
            XmlNode current = document;

            foreach (string element in elements)
            {
                // Each name is used as a relative XPath and picks the first child element with
                // that name, so each step must be a plain element name.
                XmlElement childElement = (XmlElement)current.SelectSingleNode(element);

                if (childElement == null)
                {
                    childElement = document.CreateElement(element);
                    current.AppendChild(childElement);
                }

                current = childElement;
            }

            return current;
        }

        /// <summary>
        /// Nothing is added when the group already declares a section with this name. The document
        /// must have a configuration root, because its node is used without a check.
        /// </summary>
        private void EnsureTelerikGroupSectionNode(Dictionary<string,string> attributes)
        {
            XmlNode configurationNode = Document.SelectSingleNode("configuration");
            XmlNode telerikGroupSection = configurationNode.SelectSingleNode(TelerikGroupSection);
            string sectionXpath = String.Format("section[@name='{0}']", attributes["name"]);
            if (telerikGroupSection != null && telerikGroupSection.SelectSingleNode(sectionXpath) != null)
                return;

            XmlNode sectionGroupNode;
            string[] nodes = { "configSections", "sectionGroup" };
            XmlNode configSectionsNode = configurationNode.SelectSingleNode(nodes[0]);
            if (configSectionsNode == null)
            {
                configSectionsNode = Document.CreateElement(nodes[0]);
                // .NET configuration requires configSections to be the first child of
                // configuration, so a new one is inserted at the front rather than appended.
                configurationNode.InsertBefore(configSectionsNode, configurationNode.FirstChild);
                sectionGroupNode = Document.CreateElement(nodes[1]);
                XmlAttribute nameAttributeToCreate = Document.CreateAttribute("name");
                nameAttributeToCreate.Value = TelerikSectionName;
                sectionGroupNode.Attributes.Append(nameAttributeToCreate);
                configSectionsNode.AppendChild(sectionGroupNode);
            }
            else
            {
                
                // An existing configSections may lack the telerik.web.ui group. In that case the
                // group is appended after the groups already there.
                sectionGroupNode = configSectionsNode.SelectSingleNode(String.Format("{0}[@name='{1}']", nodes[1], TelerikSectionName));
                if (sectionGroupNode == null)
                {
                    sectionGroupNode = Document.CreateElement(nodes[1]);
                    XmlAttribute nameAttributeToCreate = Document.CreateAttribute("name");
                    nameAttributeToCreate.Value = TelerikSectionName;
                    sectionGroupNode.Attributes.Append(nameAttributeToCreate);
                    configSectionsNode.AppendChild(sectionGroupNode);
                }
            }

            AddNode(sectionGroupNode, attributes, "section");
        }

        private void EnsureAttribute(XmlDocument document, XmlNode addElement, string attributeName, string attributeValue)
        {
            if (addElement.Attributes[attributeName] == null)
            {
                XmlAttribute nameAttributeToCreate = document.CreateAttribute(attributeName);
                nameAttributeToCreate.Value = attributeValue;
                addElement.Attributes.Append(nameAttributeToCreate);
            }
            else
            {
                addElement.Attributes[attributeName].Value = attributeValue;
            }
        }

        private string GetXPath(Dictionary<string, string> attributes, bool useStartsWith)
        {
            StringBuilder xpathBuilder = new StringBuilder();
            bool insertAndClause = false;

            xpathBuilder.Append("add[");

            string attributeSelector;

            if (useStartsWith)
                attributeSelector = "starts-with(@{0}, '{1}')";
            else
                attributeSelector = "@{0}='{1}'";

            foreach (string attributeName in attributes.Keys)
            {
                if (insertAndClause)
                    xpathBuilder.Append(" and ");

                xpathBuilder.AppendFormat(attributeSelector, attributeName, attributes[attributeName]);
                insertAndClause = true;
            }

            xpathBuilder.Append("]");

            return xpathBuilder.ToString();
        }

        protected static string GetNameFromPath(string path)
        {
            return path.Replace('.', '_');
        }
    }
}
