/*
 * Provides the shared base for the web parts that each wrap one control of type T loaded from an
 * .ascx template. Each subclass implements GetControl, and the Control property loads the control
 * lazily and caches it. CreateChildControls adds that control, or a placeholder for users with no
 * current user. OnInit makes sure one globalization context exists per request. OnPreRender pushes
 * culture, text direction and the site's server-relative URL onto the control. Subclasses override
 * OnPreRender, call the base first, and then copy their own personalized settings. Editor parts
 * supplied by GetEditors are given IDs and merged into the standard editor collection.
 */
using System;
using System.Web.UI.WebControls.WebParts;
using SelleZo.Sequence.Diagnostics;
using System.Diagnostics;
using System.Reflection;
using System.Collections.Generic;

using Microsoft.SharePoint;
using Microsoft.SharePoint.WebPartPages;
using SelleZo.Sequence.Globalization;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Flowtime.Controls;


namespace SelleZo.Sequence.Flowtime.SharePoint
{
    public abstract class BaseWebPart<T> : WebPart where T : FlowtimeControl
    {
        public abstract T GetControl();

        /// <summary>
        /// Static fields in a generic class exist once per closed type, so each
        /// BaseWebPart&lt;X&gt; computes and caches its own copy of these values.
        /// </summary>
        private static string controlTemplatesUrl;
        private static int sharePointVersion;

        /// <summary>
        /// These are file major versions of the SharePoint assembly, compared against
        /// SharePointVersion.
        /// </summary>
        public const int SharePoint2007 = 12;
        public const int SharePoint2010 = 14;
        public const int SharePoint2013 = 15;
        public const int SharePoint2016 = 16;
        /// <summary>
        /// Null until EnsureControl runs; after that it holds the same instance for the life of
        /// this web part object.
        /// </summary>
        private T control;
        public T Control
        {
            get
            {
                EnsureControl();
                return control;
            }
        }

        /// <summary>
        /// Reads the major file version of the assembly that defines SPLimitedWebPartManager. Zero
        /// means not yet read, so the lookup happens on first access only.
        /// </summary>
        public static int SharePointVersion
        {
            get
            {
                if (sharePointVersion == 0)
                {
                    sharePointVersion = FileVersionInfo.GetVersionInfo(Assembly.GetAssembly(typeof(SPLimitedWebPartManager)).Location).FileMajorPart;
                }
                return sharePointVersion;
            }
        }

        /// <summary>
        /// Versions 12 and 14 map to "~/_controltemplates/Flowtime/", and 15 and 16 map to
        /// "~/_controltemplates/15/Flowtime/". Any other version falls back to the path without
        /// "15". The result is cached after the first call.
        /// </summary>
        protected internal static string ControlTemplatesUrl
        {
            get
            {
                if (controlTemplatesUrl == null)
                {
                    switch (SharePointVersion)
                    {
                        case SharePoint2007:
                        case SharePoint2010:
                            controlTemplatesUrl = "~/_controltemplates/Flowtime/";
                            break;

                        case SharePoint2013:
                        case SharePoint2016:
                            controlTemplatesUrl = "~/_controltemplates/15/Flowtime/";
                            break;

                        default:
                            controlTemplatesUrl = "~/_controltemplates/Flowtime/";
                            break;
                    }
                }

                return controlTemplatesUrl;
            }
        }



        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // The request-wide Items dictionary acts as a flag. The first web part on the page
            // creates the context and registers the disposal handler, and later parts see the key
            // and skip both steps.
            if (!System.Web.HttpContext.Current.Items.Contains("__sqGlobalizationContext"))
            {
                GlobalizationContext context = GlobalizationContext.Create(LocalizationContext.Create());
                System.Web.HttpContext.Current.Items["__sqGlobalizationContext"] = context;
                Page.Disposed += new EventHandler(this.OnPageDisposed);
            }

        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Reading Control calls EnsureControl, so this check may load the template here if
            // CreateChildControls has not already done so.
            if (Control != null)
            {
                Control.Culture = GlobalizationInfo.Current.Culture.Name;
                Control.UICulture = GlobalizationInfo.Current.UICulture.Name;
                Control.Ltr = GlobalizationInfo.Current.IsLeftToRight;

                // A trailing slash is appended so callers can concatenate relative paths:
                // "/sites/team" becomes "/sites/team/", while "/" is left unchanged.
                var webServerRelUrl = SPContext.Current.Web.ServerRelativeUrl;
                if (!webServerRelUrl.EndsWith("/"))
                    webServerRelUrl += "/";

                Control.ServerRelativeUrl = webServerRelUrl;
            }
        }

        /// <summary>
        /// Calls GetControl only while the cached field is null. If GetControl returns null, it is
        /// tried again on the next access.
        /// </summary>
        public virtual void EnsureControl()
        {
            if(control == null)
                control = GetControl();
        }

        /// <summary>
        /// Any exception from the user check or from loading the control is logged and swallowed,
        /// leaving the part without child controls instead of failing the page.
        /// </summary>
        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            try
            {
                if (WorkflowRuntime.Engine.GetCurrentUser() != null)
                    this.Controls.Add(Control);
                else
                    this.Controls.Add(new NonAuthenticatedUserControl());
            }
            catch (Exception ex)
            {
                DiagnosticUtility.EventLog.LogError("", ex);
            }
        }


        /// <summary>
        /// Returns null by default, which makes CreateEditorParts return only the base editors.
        /// </summary>
        protected virtual List<EditorPart> GetEditors() { return null; }

        /// <summary>
        /// Editors without an ID get one built from this part's ID and their index. For example,
        /// part "WebPart1" gives "WebPart1EditorPart0" and "WebPart1EditorPart1", which keeps IDs
        /// unique when several parts share a page.
        /// </summary>
        public override EditorPartCollection CreateEditorParts()
        {
            List<EditorPart> editors = GetEditors();
            if (editors != null && editors.Count > 0)
            {
                for (int i = 0; i < editors.Count; i++)
                {
                    if (string.IsNullOrEmpty(editors[i].ID))
                    {
                        editors[i].ID = this.ID + "EditorPart" + i.ToString();
                    }
                }

                return new EditorPartCollection(base.CreateEditorParts(), editors);
            }

            return base.CreateEditorParts();
        }

        /// <summary>
        /// Disposes the context stored in OnInit. This handler is registered only by the web part
        /// that created that context.
        /// </summary>
        private void OnPageDisposed(object sender, EventArgs e)
        {
            GlobalizationContext context = System.Web.HttpContext.Current.Items["__sqGlobalizationContext"] as GlobalizationContext;
            if (context != null)
                context.Dispose();
        }

    }
}
