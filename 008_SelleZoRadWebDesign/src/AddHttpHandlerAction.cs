using System;
using System.ComponentModel;
using System.Xml;
using SelleZo.Rad.Web.Design.WebConfig;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>
    /// Registers an HTTP handler (the control's resource, dialog or progress handler) in the
    /// web.config of the application the control is on, in both the classic
    /// (system.web/httpHandlers) and the integrated (system.webServer/handlers) sections.
    /// </summary>
    public class AddHttpHandlerAction
    {
        private const string AllVerbs = "*";

        private readonly IComponent component;
        private readonly string handlerUrl;
        private readonly Type handlerType;

        public AddHttpHandlerAction(IComponent component, string handlerUrl, Type handlerType)
        {
            this.component = component;
            this.handlerUrl = handlerUrl;
            this.handlerType = handlerType;
        }

        /// <summary>True when both sections of the web.config register the handler's path.</summary>
        public bool HandlerExists
        {
            get
            {
                WebConfigFile file = WebConfigFile.Find(component);
                if (file == null)
                {
                    return false;
                }
                XmlDocument document = file.Load();
                return new IIS6XmlAction(document).HandlerExists(handlerUrl)
                    && new IIS7XmlAction(document).HandlerExists(handlerUrl);
            }
        }

        /// <summary>Writes the handler into both sections of the web.config and saves it.</summary>
        public void AddHttpHandler()
        {
            WebConfigFile file = WebConfigFile.Find(component);
            if (file == null)
            {
                return;
            }
            XmlDocument document = file.Load();
            new IIS6XmlAction(document).AddHandler(handlerUrl, handlerType, AllVerbs);
            new IIS7XmlAction(document).AddHandler(handlerUrl, handlerType, AllVerbs);
            file.Save(document);
        }
    }
}
