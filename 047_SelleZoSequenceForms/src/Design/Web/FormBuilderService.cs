#region Using Directives

using System;
using System.Collections.Generic;
using System.IO;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Collections;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Services;
using System.Web.UI;
using System.Xml.Linq;
using System.Xml;
using System.Security;


using SelleZo.Sequence.Configuration;
using SelleZo.Sequence.Extensions;
using SelleZo.Sequence.Forms.Configuration;
using SelleZo.Sequence.Forms.Design.Intellisense;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Forms.Design.UIGeneration;
using SelleZo.Sequence.Data.Modeling.Design;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Forms.Design.Utility;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Security;
using System.Web.UI.Design;
using SelleZo.Sequence.Design;
using SelleZo.Sequence.Forms.Design.Layout;
using System.Web.UI.Design.WebControls;
using System.Web.Script.Serialization;
using System.Web.Script.Services;
using System.Web.Caching;
using SecurityManager = SelleZo.Sequence.Security.SecurityManager;


using SelleZo.Sequence.Design.Web;

#endregion

namespace SelleZo.Sequence.Forms.Design.Web
{
    /// <summary>
    /// Exposes public web methods used for performing form template design operations using the current user context.
    /// </summary>
    [WebServiceAttribute(Namespace = "http://forms.example/sequence/2011/05/forms/design")]
    [ScriptService]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [GenerateScriptType(typeof(ClientFormDocumentDesigner), ScriptTypeId = "DocumentDesigner")]
    [GenerateScriptType(typeof(ClientFormElementDesigner), ScriptTypeId = "ElementDesigner")]
    [GenerateScriptType(typeof(ClientFormElementLocation), ScriptTypeId = "ElementLocation")]
    public class FormBuilderService : WebService
    {
        public FormBuilderService()
        {
        }

        /// <summary>
        /// Every web method reads this property before it opens a session, so an unauthenticated
        /// call fails with UnauthorizedAccessException before any design surface is touched.
        /// </summary>
        private int UserId
        {
            get
            {
                AuthenticatedUser currentUser = SecurityManager.CurrentAuthenticatedUser;

                if (currentUser == null)
                {
                    throw new UnauthorizedAccessException();
                }

                return currentUser.UserId;
            }
        }

        /// <summary>
        /// Gets the source code of the form template designer.
        /// </summary>
        /// <param name="designSurfaceId">The ID of the form tempate designer.</param>
        /// <param name="etag">The ID representing the current form template data.</param>
        /// <param name="encode">Indicates whether the result content is HTML encoded.</param>
        /// <returns>A FormDocumentSourceResponse wrapping the source code of the form tempate designer.</returns>
        [WebMethod(EnableSession = true)]
        public FormDocumentSourceResponse GetDocumentSource(string designSurfaceId, string etag, bool encode)
        {
            FormDocumentSourceResponse response = null;

            // A load session can come back null. The using statement allows this because it skips
            // Dispose on null, and the branch below handles that case.
            using (FormDesignSession session = FormDesignSession.CreateLoadSession(designSurfaceId, etag, UserId))
            {
                if(session == null)
                {
                    // The client is redirected back to the same URL only when the raw URL passes
                    // the local-URL check. Any other URL gets a SecurityException and no redirect.
                    if (!SelleZo.Sequence.Web.Utility.UrlUtility.IsLocalUrl(HttpContext.Current.Request.RawUrl))
                    {
                        throw new SecurityException();
                    }
                    HttpContext.Current.Response.Redirect(HttpContext.Current.Request.RawUrl);
                    // Response.Redirect(string) ends the response by default, so this return is
                    // normally not reached. It keeps the compiler satisfied on every path.
                    return null;
                }

                IDesignerHost designerHost = session.GetService<IDesignerHost>();
                FormDocumentLoader documentLoader = designerHost.GetService<FormDocumentLoader>();

                // The document is loaded lazily on first access. Later calls reuse the content the
                // loader already holds.
                if (!documentLoader.IsLoaded)
                {
                    documentLoader.Load(designerHost);
                }

                string content = documentLoader.DocumentContent;

                
                // Null or empty content is returned unchanged and never encoded.
                if(!String.IsNullOrEmpty(content) && encode)
                {
                    content = HttpUtility.HtmlEncode(content);
                }

                response = new FormDocumentSourceResponse();
                response.ETag = session.DocumentETag;
                response.HasPendingChanges = session.HasPendingChanges;
                response.Notification = session.Notification;
                response.Content = content;
            }

            return response;
        }

        /// <summary>
        /// Uploads and copies the specified source code to the underlying physical file of the form template designer.
        /// </summary>
        /// <param name="designSurfaceId">The ID of the form tempate designer.</param>
        /// <param name="etag">The ID representing the current form template data.</param>
        /// <param name="persistChanges">Indicates whether to save the updated source code to the underlying physical file.</param>
        /// <param name="content">The source code to copy to the form template designer.</param>
        /// <returns>A FormDocumentResponse wrapping the updated ETag of the form template data that reflects the source code changes (if applicable).</returns>
        [WebMethod(EnableSession = true)]
        public FormDocumentResponse SetDocumentSource(string designSurfaceId, string etag, bool persistChanges, string content)
        {
            FormDocumentResponse response = null;

            using (FormDesignSession session = FormDesignSession.CreateWriteSession(designSurfaceId, etag, UserId))
            {
                IDesignerHost designerHost = session.GetService<IDesignerHost>();
                FormDocumentLoader documentLoader = designerHost.GetService<FormDocumentLoader>();

                if (!documentLoader.IsLoaded)
                {
                    documentLoader.Load(designerHost);
                }

                // This assignment only changes the loader's in-memory content. Nothing reaches the
                // underlying file unless persistChanges is true and Flush runs.
                documentLoader.DocumentContent = content;

                if (persistChanges)
                {
                    documentLoader.Flush();
                }

                response = new FormDocumentResponse();
                response.ETag = session.DocumentETag;
                response.HasPendingChanges = session.HasPendingChanges;
                response.Notification = session.Notification;
            }

            return response;
        }

        /// <summary>
        /// Saves all pending updates to form template source code.
        /// </summary>
        /// <param name="designSurfaceId">The ID of the form tempate designer.</param>
        /// <param name="etag">The ID representing the current form template data.</param>
        /// <returns>A FormDocumentResponse object representing the updated ETag of the form template data.</returns>
        [WebMethod(EnableSession = true)]
        public FormDocumentResponse SaveDocument(string designSurfaceId, string etag)
        {
            FormDocumentResponse response = null;

            using (FormDesignSession session = FormDesignSession.CreateWriteSession(designSurfaceId, etag, UserId))
            {
                IDesignerHost designerHost = session.GetService<IDesignerHost>();
                FormDocumentLoader documentLoader = designerHost.GetService<FormDocumentLoader>();

                // If the document was never loaded there is nothing to flush, and the call only
                // reports the session state.
                if (documentLoader.IsLoaded)
                {
                    documentLoader.Flush();
                }

                response = new FormDocumentResponse();
                response.ETag = session.DocumentETag;
                response.HasPendingChanges = session.HasPendingChanges;
                response.Notification = session.Notification;
            }

            return response;
        }

        /// <summary>
        /// Resets the idle timeout of the specified form template designer instance.
        /// </summary>
        /// <param name="designSurfaceId">The ID of the form tempate designer.</param>
        /// <param name="etag">The ID representing the current form template data.</param>
        /// <returns>True, if the session is still active; otherwise false.</returns>
        [WebMethod(EnableSession = true)]
        public bool KeepAlive(string designSurfaceId, string etag)
        {
            // Opening a read session is the whole effect. The method returns true only if the
            // session opens; a failure surfaces as an exception and never as false.
            using (FormDesignSession session = FormDesignSession.CreateReadSession(designSurfaceId, etag, UserId))
            {
                return true;
            }
        }

        /// <summary>
        /// Returns a new instance of the form template designer and sets/caches it for the subsequent edit operations.
        /// </summary>
        /// <param name="designSurfaceId">The ID of the form tempate designer.</param>
        /// <param name="etag">The ID representing the current form template data.</param>
        /// <returns>A FormDocumentDesignerResponse wrapping the underlying root element designer.</returns>
        [WebMethod(EnableSession = true)]
        public FormDocumentDesignerResponse CreateRootDesigner(string designSurfaceId, string etag)
        {
            using (FormDesignSession session = FormDesignSession.CreateLoadSession(designSurfaceId, etag, UserId))
            {
                IDesignerHost designerHost = session.GetService<IDesignerHost>();

                // This branch runs only when the host is null, so the guard call always throws the
                // argument-null error here.
                if (designerHost == null)
                {
                    Guard.ArgumentNotNull("designerHost", designerHost);
                }

                // The designer tree is built only once per surface. Later calls return the
                // existing root designer without loading it again.
                if (designerHost.RootComponent == null)
                {
                    FormDesignerLoader designerLoader = session.GetService<FormDesignerLoader>();

                    // BeginLoad runs before Activate, so the root component exists by the time the
                    // host is activated and the root designer is read below.
                    session.DesignSurface.BeginLoad(designerLoader);
                    designerHost.Activate();
                }

                FormDocumentDesignerResponse response = new FormDocumentDesignerResponse();
                FormDocumentDesigner rootDesigner = (FormDocumentDesigner)designerHost.GetDesigner(designerHost.RootComponent);

                response.InitializeDesigners(rootDesigner);
                response.ETag = session.DocumentETag;
                response.HasPendingChanges = session.HasPendingChanges;
                response.Notification = session.Notification;

                return response;
            }
        }

        /// <summary>
        /// Returns a new instance of the form template designer without rebuilding the design surface.
        /// </summary>
        /// <param name="designSurfaceId">The ID of the form tempate designer.</param>
        /// <param name="etag">The ID representing the current form template data.</param>
        /// <returns>A FormDocumentDesignerResponse wrapping the underlying root element designer.</returns>
        [WebMethod(EnableSession = true)]
        public FormDocumentDesignerResponse ReloadDesigner(string designSurfaceId, string etag)
        {
            // A read session assumes CreateRootDesigner has already loaded the root component. It
            // does not load anything itself.
            using (FormDesignSession session = FormDesignSession.CreateReadSession(designSurfaceId, etag, UserId))
            {
                FormDocumentDesignerResponse response = new FormDocumentDesignerResponse();
                IDesignerHost designerHost = session.GetService<IDesignerHost>();
                FormDocumentDesigner rootDesigner = (FormDocumentDesigner)designerHost.GetDesigner(designerHost.RootComponent);

                response.InitializeDesigners(rootDesigner);
                response.ETag = session.DocumentETag;
                response.HasPendingChanges = session.HasPendingChanges;
                response.Notification = session.Notification;

                return response;
            }
        }

        /// <summary>
        /// Destroys the designer surface associated with the specified designSurfaceId and userId.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public void DestroyDesigner(string designSurfaceId)
        {
            FormDesignSurfaceManagerCache.RemoveDesignerSurface(designSurfaceId, UserId);
        }

        /// <summary>
        /// Saves the changes and destroys the current design surface along with all the associated resources.
        /// </summary>
        /// <param name="designSurfaceId">The ID of the form tempate designer.</param>
        /// <param name="etag">The ID representing the current form template data.</param>
        [WebMethod(EnableSession = true)]
        public void SaveAndDestroyDesigner(string designSurfaceId, string etag)
        {
            // The save must run before the surface is destroyed, because destroying it drops any
            // unsaved changes. If the save throws, the destroy does not run.
            try
            {
                SaveDocument(designSurfaceId, etag);
                DestroyDesigner(designSurfaceId);
            }
            catch (UnauthorizedAccessException ex)
            {
                // Only an authorization failure is turned into a 403 status. Any other exception
                // propagates to the caller unchanged.
                Context.Response.StatusCode = 403;
                Context.Response.StatusDescription = ex.Message;
            }
        }

        /// <summary>
        /// Returns the element designer instance for a specific form element identified by its unique ID.
        /// </summary>
        /// <param name="designSurfaceId">The ID of the form tempate designer.</param>
        /// <param name="etag">The ID representing the current form template data.</param>
        /// <param name="elementId">The unique Id of the form element.</param>
        /// <returns>A FormDocumentDesignerResponse wrapping the resolved form element designer.</returns>
        [WebMethod(EnableSession = true)]
        public FormDocumentDesignerResponse GetElement(string designSurfaceId, string etag, string elementId)
        {
            using (FormDesignSession session = FormDesignSession.CreateReadSession(designSurfaceId, etag, UserId))
            {
                FormDocumentDesignerResponse response = new FormDocumentDesignerResponse();
                IDesignerHost designerHost = session.GetService<IDesignerHost>();
                FormDocumentDesigner rootDesigner = (FormDocumentDesigner)designerHost.GetDesigner(designerHost.RootComponent);

                response.InitializeDesigners(rootDesigner.GetElement(elementId));
                response.ETag = session.DocumentETag;
                response.HasPendingChanges = session.HasPendingChanges;
                response.Notification = session.Notification;

                return response;
            }
        }

        /// <summary>
        /// Processes the requests made to a custom designer handler referenced by the form element identified by its unique ID.
        /// </summary>
        /// <param name="designSurfaceId">The ID of the form tempate designer.</param>
        /// <param name="etag">The ID representing the current form template data.</param>
        /// <param name="elementId">The unique Id of the form element.</param>
        /// <param name="relatedElementId">The optional related element with custom action capability used to invoke the specified action.</param>
        /// <param name="actionName">The name of the element action to invoke.</param>
        /// <param name="actionArgument">The argument string to forward to the designer action invoker.</param>
        /// <param name="state">Represents the callback state information to forward to the custom action delegate.</param>
        /// <returns>A FormDocumentDesignerActionResponse wrapping the resolved element designer.</returns>
        [WebMethod(EnableSession = true)]
        public FormDocumentDesignerActionResponse InvokeDesignerAction(string designSurfaceId, string etag, string elementId, string relatedElementId, string actionName, string actionArgument, string state)
        {
            using (FormDesignSession session = FormDesignSession.CreateWriteSession(designSurfaceId, etag, UserId))
            {
                FormDocumentDesignerActionResponse response = new FormDocumentDesignerActionResponse();
                IDesignerHost designerHost = session.GetService<IDesignerHost>();
                FormDocumentDesigner rootDesigner = (FormDocumentDesigner)designerHost.GetDesigner(designerHost.RootComponent);
                // The 'as' cast returns null for designers of other types. The null check below
                // then skips the action and still returns a response.
                FormElementDesigner designerToInvoke = rootDesigner.GetElementDesignerInternal(elementId) as FormElementDesigner;
                FormElementDesigner actionOwnerDesigner = null;

                // With a related element, that element's designer runs the action. Without one,
                // the target element's own designer runs it.
                if (!String.IsNullOrEmpty(relatedElementId))
                {
                    actionOwnerDesigner = rootDesigner.GetElementDesigner(relatedElementId);
                }
                else
                {
                    actionOwnerDesigner = designerToInvoke;
                }

                if (designerToInvoke != null && actionOwnerDesigner != null)
                {
                    // Changes made inside this scope are collected by Populate. It must be called
                    // before the scope is disposed, or the response carries none of them.
                    using (FormDocumentDesignerActionScope designerActionScope = new FormDocumentDesignerActionScope(session))
                    {
                        actionOwnerDesigner.InvokeAction(actionName, actionArgument, state);
                        designerActionScope.Populate(response);

                        // If the target element was newly added by the action, it already appears
                        // in the response as an addition. Otherwise, a modified fragment for it is
                        // added below unless Populate already included one, so the client always
                        // gets a refreshed view of the target.
                        if (!designerActionScope.AddedElementIds.Any(fid => fid == elementId))
                        {
                            var updatedFragment = response.ModifiedElements.FirstOrDefault(f => f.ElementId == elementId);

                            if (updatedFragment == null)
                            {
                                ClientFormElementDesigner designerFragment = new ClientFormElementDesigner();

                                designerFragment.Initialize(designerToInvoke);

                                updatedFragment = new ClientFormElementFragment();
                                updatedFragment.ElementId = elementId;
                                updatedFragment.Elements.Add(designerFragment);

                                response.ModifiedElements.Add(updatedFragment);
                            }
                        }

                        // The action list is rebuilt after the action runs, because the action may
                        // have changed which actions are available.
                        ClientDesignerActionListCollection actionListCollection = new ClientDesignerActionListCollection();
                        actionListCollection.Initialize(designerToInvoke);
                        response.ActionList = actionListCollection;
                    }
                }

                response.SelectedElementId = elementId;
                response.ETag = session.DocumentETag;
                response.HasPendingChanges = session.HasPendingChanges;
                response.Notification = session.Notification;
                response.ActionName = "InvokeDesignerAction";

                return response;
            }
        }

        /// <summary>
        /// Resizes the specified form template element to the desired dimensions asynchronously.
        /// </summary>
        /// <param name="designSurfaceId">The ID of the form tempate designer.</param>
        /// <param name="etag">The ID representing the current form template data.</param>
        /// <param name="elementId">The unique Id of the form element.</param>
        /// <param name="width">The desired width of the form element.</param>
        /// <param name="height">The desired height of the form element.</param>
        /// <returns>A FormDocumentDesignerActionResponse wrapping the updated element designer.</returns>
        [WebMethod(EnableSession = true)]
        public FormDocumentDesignerActionResponse ResizeElement(string designSurfaceId, string etag, string elementId, int width, int height)
        {
            using (FormDesignSession session = FormDesignSession.CreateWriteSession(designSurfaceId, etag, UserId))
            {
                FormDocumentDesignerActionResponse response = new FormDocumentDesignerActionResponse();
                IDesignerHost designerHost = session.GetService<IDesignerHost>();
                FormDocumentDesigner rootDesigner = (FormDocumentDesigner)designerHost.GetDesigner(designerHost.RootComponent);

                using (FormDocumentDesignerActionScope designerActionScope = new FormDocumentDesignerActionScope(session))
                {
                    rootDesigner.ResizeElement(elementId, width, height);
                    designerActionScope.Populate(response);
                }

                response.SelectedElementId = elementId;
                response.ETag = session.DocumentETag;
                response.HasPendingChanges = session.HasPendingChanges;
                response.Notification = session.Notification;
                response.ActionName = "ResizeElement";

                return response;
            }
        }

        /// <summary>
        /// Sets the location of the specified form template element that may represent a design-time control (either top level or nested).
        /// </summary>
        /// <param name="designSurfaceId">The ID of the form tempate designer.</param>
        /// <param name="etag">The ID representing the current form template data.</param>
        /// <param name="elementId">The unique Id of the form element.</param>
        /// <param name="left">The left component of the position coordinates.</param>
        /// <param name="top">The top component of the position coordinates.</param>
        /// <returns>A FormDocumentDesignerActionResponse wrapping the updated element designer.</returns>
        [WebMethod(EnableSession = true)]
        public FormDocumentDesignerActionResponse SetElementPosition(string designSurfaceId, string etag, string elementId, int left, int top)
        {
            using (FormDesignSession session = FormDesignSession.CreateWriteSession(designSurfaceId, etag, UserId))
            {
                FormDocumentDesignerActionResponse response = new FormDocumentDesignerActionResponse();
                IDesignerHost designerHost = session.GetService<IDesignerHost>();
                FormDocumentDesigner rootDesigner = (FormDocumentDesigner)designerHost.GetDesigner(designerHost.RootComponent);

                using (FormDocumentDesignerActionScope designerActionScope = new FormDocumentDesignerActionScope(session))
                {
                    rootDesigner.SetElementPosition(elementId, left, top);
                    designerActionScope.Populate(response);
                }

                response.SelectedElementId = elementId;
                response.ETag = session.DocumentETag;
                response.HasPendingChanges = session.HasPendingChanges;
                response.Notification = session.Notification;
                // This method reports the action name "ResizeElement". Clients see it under that
                // name and not a position-specific one.
                response.ActionName = "ResizeElement";

                return response;
            }
        }

        /// <summary>
        /// Invokes the specified toolbox item and inserts it into the form document tree.
        /// </summary>
        /// <param name="designSurfaceId">The ID of the form tempate designer.</param>
        /// <param name="etag">The ID representing the current form template data.</param>
        /// <param name="toolboxId">The ToolboxId of the owner toolbox item of Type FormToolboxWrapper.</param>
        /// <param name="toolId">The VisibleToolId of the toolbox item to invoke.</param>
        /// <param name="referenceControlId">The DesignerId of the reference form element.</param>
        /// <param name="referenceRegionIndex">The RegionIndex of the reference layout region inside the reference element.</param>
        /// <param name="referenceElementId">The DesignerId of the reference inner element.</param>
        /// <param name="location">The requested relocation of the newly created form element.</param>
        /// <returns>A FormDocumentDesignerActionResponse wrapping the inserted form element content.</returns>
        [WebMethod(EnableSession = true)]
        public FormDocumentDesignerActionResponse InvokeToolboxItem(string designSurfaceId, string etag, string toolboxId, string toolId, string referenceControlId, int referenceRegionIndex, string referenceElementId, ClientFormElementLocation location)
        {
            using (FormDesignSession session = FormDesignSession.CreateWriteSession(designSurfaceId, etag, UserId))
            {
                FormDocumentDesignerActionResponse response = new FormDocumentDesignerActionResponse();
                IDesignerHost designerHost = session.GetService<IDesignerHost>();
                FormDocumentDesigner rootDesigner = (FormDocumentDesigner)designerHost.GetDesigner(designerHost.RootComponent);

                using (FormDocumentDesignerActionScope designerActionScope = new FormDocumentDesignerActionScope(session))
                {
                    IEnumerable<IFormElement> elements = rootDesigner.InvokeToolboxItem(toolboxId, toolId, referenceControlId, referenceRegionIndex, referenceElementId, (FormElementLocation)location);
                    designerActionScope.Populate(response);
                    // This is the first returned element that has a designer, or null if none do.
                    // The selection is read inside the scope, right after Populate.
                    response.SelectedElementId = GetFirstAvailableSelection(elements);
                }

                response.ETag = session.DocumentETag;
                response.HasPendingChanges = session.HasPendingChanges;
                response.Notification = session.Notification;
                response.ActionName = "InvokeToolboxItem";

                return response;
            }
        }

        /// <summary>
        /// Invokes the specified entity specific form element generator and responds with the newly created form elements.
        /// </summary>
        /// <param name="designSurfaceId">The ID of the form tempate designer.</param>
        /// <param name="etag">The ID representing the current form template data.</param>
        /// <param name="queryName">The logical name of the target query or the parent query of the target template to apply the generator to. This parameter cannot be null or empty.</param>
        /// <param name="templateName">The template part of the query to apply the generator to or null if not specified.</param>
        /// <param name="propertyName">The name of the DependencyProperty from the spevified query/template to apply the generator to or null if not specified.</param>
        /// <param name="referenceControlId">The DesignerId of the reference form element.</param>
        /// <param name="referenceRegionIndex">The RegionIndex of the reference layout region inside the reference element.</param>
        /// <param name="referenceElementId">The DesignerId of the reference inner element.</param>
        /// <param name="location">The requested position of the newly generated form elements.</param>
        /// <returns>A FormDocumentDesignerActionResponse wrapping the createg form elmenets.</returns>
        [WebMethod(EnableSession = true)]
        public FormDocumentDesignerActionResponse InvokeUIGenerator(string designSurfaceId, string etag, string queryName, string templateName, string propertyName, string referenceControlId, int referenceRegionIndex, string referenceElementId, ClientFormElementLocation location)
        {
            using (FormDesignSession session = FormDesignSession.CreateWriteSession(designSurfaceId, etag, UserId))
            {
                FormDocumentDesignerActionResponse response = new FormDocumentDesignerActionResponse();
                IDesignerHost designerHost = session.GetService<IDesignerHost>();
                FormDocumentDesigner rootDesigner = (FormDocumentDesigner)designerHost.GetDesigner(designerHost.RootComponent);

                using (FormDocumentDesignerActionScope designerActionScope = new FormDocumentDesignerActionScope(session))
                {
                    IEnumerable<IFormElement> elements = rootDesigner.InvokeUIGenerator(queryName, templateName, propertyName, referenceControlId, referenceRegionIndex, referenceElementId, (FormElementLocation)location);
                    designerActionScope.Populate(response);
                    response.SelectedElementId = GetFirstAvailableSelection(elements);
                }

                response.ETag = session.DocumentETag;
                response.HasPendingChanges = session.HasPendingChanges;
                response.Notification = session.Notification;
                response.ActionName = "InvokeUIGenerator";

                return response;
            }
        }

        /// <summary>
        /// Removes the specified element from the form document tree.
        /// </summary>
        /// <param name="designSurfaceId">The ID of the form tempate designer.</param>
        /// <param name="etag">The ID representing the current form template data.</param>
        /// <param name="elementId">The DesignerId of the form element.</param>
        /// <returns>A FormDocumentDesignerActionResponse represting the removed form element source code.</returns>
        [WebMethod(EnableSession = true)]
        public FormDocumentDesignerActionResponse RemoveElement(string designSurfaceId, string etag, string elementId)
        {
            using (FormDesignSession session = FormDesignSession.CreateWriteSession(designSurfaceId, etag, UserId))
            {
                FormDocumentDesignerActionResponse response = new FormDocumentDesignerActionResponse();
                IDesignerHost designerHost = session.GetService<IDesignerHost>();
                FormDocumentDesigner rootDesigner = (FormDocumentDesigner)designerHost.GetDesigner(designerHost.RootComponent);

                using (FormDocumentDesignerActionScope designerActionScope = new FormDocumentDesignerActionScope(session))
                {
                    rootDesigner.RemoveElementFromDocument(elementId);
                    designerActionScope.Populate(response);
                }

                response.ETag = session.DocumentETag;
                response.HasPendingChanges = session.HasPendingChanges;
                response.Notification = session.Notification;
                // This method reports the action name "InvokeToolboxItem".
                response.ActionName = "InvokeToolboxItem";

                return response;
            }
        }

        /// <summary>
        /// Inserts the specified form template contents to the designer using the specified HTML relocation information.
        /// </summary>
        /// <param name="designSurfaceId">The ID of the form tempate designer.</param>
        /// <param name="etag">The ID representing the current form template data.</param>
        /// <param name="content">The form fragment of XML content to insert in the underlying document gree.</param>
        /// <param name="referenceControlId">The DesignerId of the reference form element.</param>
        /// <param name="referenceRegionIndex">The RegionIndex of the reference layout region inside the reference element.</param>
        /// <param name="referenceElementId">The DesignerId of the reference inner element.</param>
        /// <param name="location">The requested position of the newly generated form elements.</param>
        /// <returns>A FormDocumentDesignerActionResponse wrapping the inserted form content.</returns>
        [WebMethod(EnableSession = true)]
        public FormDocumentDesignerActionResponse AddElement(string designSurfaceId, string etag, string content, string referenceControlId, int referenceRegionIndex, string referenceElementId, ClientFormElementLocation location)
        {
            using (FormDesignSession session = FormDesignSession.CreateWriteSession(designSurfaceId, etag, UserId))
            {
                FormDocumentDesignerActionResponse response = new FormDocumentDesignerActionResponse();
                IDesignerHost designerHost = session.GetService<IDesignerHost>();
                FormDocumentDesigner rootDesigner = (FormDocumentDesigner)designerHost.GetDesigner(designerHost.RootComponent);

                using (FormDocumentDesignerActionScope designerActionScope = new FormDocumentDesignerActionScope(session))
                {
                    IEnumerable<IFormElement> elements = rootDesigner.AddElementsToDocument(content, referenceControlId, referenceRegionIndex, referenceElementId, (FormElementLocation)location);
                    designerActionScope.Populate(response);
                    response.SelectedElementId = GetFirstAvailableSelection(elements);
                }

                response.ETag = session.DocumentETag;
                response.HasPendingChanges = session.HasPendingChanges;
                response.Notification = session.Notification;
                response.ActionName = "AddElement";

                return response;
            }
        }

        /// <summary>
        /// Moved the referenced form template element to the designer using the specified HTML relocation information.
        /// </summary>
        /// <param name="designSurfaceId">The ID of the form tempate designer.</param>
        /// <param name="etag">The ID representing the current form template data.</param>
        /// <param name="elementId">The unique Id of the form element.</param>
        /// <param name="referenceControlId">The DesignerId of the reference form element.</param>
        /// <param name="referenceRegionIndex">The RegionIndex of the reference layout region inside the reference element.</param>
        /// <param name="referenceElementId">The DesignerId of the reference inner element.</param>
        /// <param name="location">The requested position of the newly generated form elements.</param>
        /// <returns>A FormDocumentDesignerActionResponse wrapping the inserted form content.</returns>
        [WebMethod(EnableSession = true)]
        public FormDocumentDesignerActionResponse MoveElement(string designSurfaceId, string etag, string elementId, string referenceControlId, int referenceRegionIndex, string referenceElementId, ClientFormElementLocation location)
        {
            using (FormDesignSession session = FormDesignSession.CreateWriteSession(designSurfaceId, etag, UserId))
            {
                FormDocumentDesignerActionResponse response = new FormDocumentDesignerActionResponse();
                IDesignerHost designerHost = session.GetService<IDesignerHost>();
                FormDocumentDesigner rootDesigner = (FormDocumentDesigner)designerHost.GetDesigner(designerHost.RootComponent);

                using (FormDocumentDesignerActionScope designerActionScope = new FormDocumentDesignerActionScope(session))
                {
                    IEnumerable<IFormElement> elements = rootDesigner.MoveElement(elementId, referenceControlId, referenceRegionIndex, referenceElementId, (FormElementLocation)location);
                    designerActionScope.Populate(response);
                    response.SelectedElementId = GetFirstAvailableSelection(elements);
                }

                response.ETag = session.DocumentETag;
                response.HasPendingChanges = session.HasPendingChanges;
                response.Notification = session.Notification;
                response.ActionName = "MoveElement";

                return response;
            }
        }

        /// <summary>
        /// Returns the collection of available actions for the specified element.
        /// </summary>
        /// <param name="designSurfaceId">The ID of the form tempate designer.</param>
        /// <param name="etag">The ID representing the current form template data.</param>
        /// <param name="elementId">The unique Id of the form element.</param>
        /// <returns>A FormDocumentActionListResponse containing the collection of available actions.</returns>
        [WebMethod(EnableSession = true)]
        public FormDocumentActionListResponse GetElementActionList(string designSurfaceId, string etag, string elementId)
        {
            using (FormDesignSession session = FormDesignSession.CreateReadSession(designSurfaceId, etag, UserId))
            {
                FormDocumentActionListResponse response = new FormDocumentActionListResponse();
                IDesignerHost designerHost = session.GetService<IDesignerHost>();
                FormDocumentDesigner rootDesigner = (FormDocumentDesigner)designerHost.GetDesigner(designerHost.RootComponent);
                FormElementDesigner designerToInvoke = rootDesigner.GetElementDesignerInternal(elementId) as FormElementDesigner;

                if (designerToInvoke != null)
                {
                    response.Initialize(designerToInvoke);
                }

                response.ETag = session.DocumentETag;
                response.HasPendingChanges = session.HasPendingChanges;
                response.Notification = session.Notification;
                response.ElementId = elementId;

                return response;
            }
        }

        /// <summary>
        /// Invokes the specified property UI generation logic for the specified entity model and generator identifiers.
        /// </summary>
        /// <param name="designSurfaceId">The ID of the form tempate designer.</param>
        /// <param name="etag">The ID representing the current form template data.</param>
        /// <param name="propertyName">The DependencyProperty Name of the target template property to update its generator. Pass an empty string to target query level generator.</param>
        /// <param name="queryName">The target query name to update its generator.</param>
        /// <param name="generatorId">The indetifier of the property UI generator template to apply.</param>
        /// <returns>True.</returns>
        [WebMethod(EnableSession = true)]
        public bool InvokeUpdateUIGenerator(string designSurfaceId, string etag, string propertyName, string queryName, string generatorId)
        {
            using (FormDesignSession session = FormDesignSession.CreateWriteSession(designSurfaceId, etag, UserId))
            {
                IDesignerHost designerHost = session.GetService<IDesignerHost>();
                IDesignTimeDataModelProvider dataModelProvider = designerHost.GetService<IDesignTimeDataModelProvider>();

                List<IDesigntimeEntityModelInspector> inspectors = new List<IDesigntimeEntityModelInspector>();
                inspectors.Add(new UIGenerationEntityModelInspector());
                IUIGenerationMetadataProvider uiGenerationMetadataProvider = session.GetService<IUIGenerationMetadataProvider>();

                DesigntimeEntityModelFactory currentFactory = new DesigntimeEntityModelFactory(dataModelProvider.GetDataModel(designerHost), inspectors, designerHost);
                QueryUIBuilder uiGenerationBuilder = ModelUIBuilder.Create(currentFactory, uiGenerationMetadataProvider).GetQuery(queryName);

                // Only an exact empty string selects the query-level generator. A null
                // propertyName takes the property branch.
                if (propertyName == string.Empty)
                {
                    // new Guid throws FormatException when generatorId is not a valid GUID string,
                    // and ArgumentNullException when it is null.
                    uiGenerationBuilder.GeneratorInfo = uiGenerationMetadataProvider.GetQueryGenerator(new Guid(generatorId));
                }
                else
                {
                    // Property generators are always set on the "EditItemTemplate" template of the
                    // query.
                    uiGenerationBuilder.GetTemplate("EditItemTemplate").GetProperty(propertyName).GeneratorInfo =
                        uiGenerationMetadataProvider.GetPropertyGenerator(new Guid(generatorId));
                }

                // The whole factory is written to XML and stored as the entity model fragment. The
                // submit in the edit context then commits it.
                StringBuilder fragment = new StringBuilder();
                using (XmlWriter writer = XmlWriter.Create(fragment))
                {
                    currentFactory.WriteTo(writer);
                }

                EntityDataModel dataModel;
                using (IComponentEditContext editContext = dataModelProvider.RequestEditContext(designerHost, out dataModel))
                {
                    dataModel.EntityModelFragment = fragment.ToString();
                    editContext.SubmitChanges();
                }
                return true;
            }
        }

        /// <summary>
        /// Gets the top level tag information collection to use for displaying HTML intellisense.
        /// </summary>
        /// <param name="designSurfaceId">The ID of the form tempate designer.</param>
        /// <param name="etag">The ID representing the current form template data.</param>
        /// <returns>The collection of available ScriptOnly TagInfo descriptors.</returns>
        [WebMethod(EnableSession = true)]
        public IEnumerable<TagInfo> GetTopLevelTagInfo(string designSurfaceId, string etag)
        {
            using (FormDesignSession session = FormDesignSession.CreateReadSession(designSurfaceId, etag, UserId))
            {
                // When no autocomplete service is registered, the session is still disposed and
                // the method returns null.
                IAspAutoCompleteService autoCompleteProvider = session.GetService<IDesignerHost>().GetService<IAspAutoCompleteService>();

                if (autoCompleteProvider != null)
                {
                    return autoCompleteProvider.GetTopLevelTagInfo();
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the TagInfo collection to use for displaying HTML intellisense.
        /// </summary>
        /// <param name="designSurfaceId">The ID of the form tempate designer.</param>
        /// <param name="etag">The ID representing the current form template data.</param>
        /// <param name="tagName">The full name of the element tag / identifier.</param>
        /// <param name="path">The element path to the requested element or null.</param>
        /// <param name="loadIndex">Indicates whether to load the element at the deepest nested level. (Obsolete)</param>
        /// <returns>The collection of available TagInfo descriptors for either toplevel / named tag or the specified element path.</returns>
        [WebMethod(EnableSession = true)]
        public IEnumerable<TagInfo> GetTagInfoByTagName(string designSurfaceId, string etag, string tagName, string path, int loadIndex)
        {
            using (FormDesignSession session = FormDesignSession.CreateReadSession(designSurfaceId, etag, UserId))
            {
                IAspAutoCompleteService autoCompleteProvider = session.GetService<IDesignerHost>().GetService<IAspAutoCompleteService>();

                if (autoCompleteProvider != null)
                {
                    // The path is split on '/', for example "a/b" becomes ["a","b"]. A null or
                    // empty path passes null.
                    return autoCompleteProvider.GetTagInfoByTagName(tagName, string.IsNullOrEmpty(path) ? null : path.Split(new char[] { '/' }), loadIndex);
                }
            }

            return null;
        }

        /// <summary>
        /// Returns null when no element has a designer. The elements are enumerated only up to the
        /// first match.
        /// </summary>
        private string GetFirstAvailableSelection(IEnumerable<IFormElement> elements)
        {
            foreach (IFormElement element in elements)
            {
                if (element.Designer != null)
                {
                    return element.DesignerId;
                }
            }

            return null;
        }
    }

    /// <summary>
    /// Holds one design surface per user ID for a single design surface ID, and is stored in
    /// HttpRuntime.Cache under that ID. Disposing it disposes every surface it holds.
    /// </summary>
    internal sealed class FormDesignSurfaceManagerCache : IDisposable
    {
        private string designSurfaceId;
        private Dictionary<int, FormDesignSurface> designSurfaces;

        private FormDesignSurfaceManagerCache(string designSurfaceId)
        {
            this.designSurfaceId = designSurfaceId;
            this.designSurfaces = new Dictionary<int, FormDesignSurface>();
        }

        #region Internal Methods

        internal static string GenerateDesignSurfaceId(ComponentDesignerHost host)
        {
            if (host == null)
            {
                return null;
            }

            // The ID is derived from the host's ComponentQuery, so the same query always maps to
            // the same ID. Users editing the same query therefore share one cache entry, and each
            // user keeps a separate surface inside it.
            return GuidUtil.StringToGuid(host.ComponentQuery).ToString("N");
        }

        /// <summary>
        /// Creates the cache entry on first use for the ID, then returns this user's surface and
        /// creates it if needed. The callback is invoked only when a new surface has to be built.
        /// </summary>
        internal static FormDesignSurface GetOrCreateDesignSurface(string designSurfaceId, int userId, ServiceContainerCreatorCallback serviceContainerCallback)
        {
            FormDesignSurfaceManagerCache cache = GetDesignSurfaceManagerFromCache(designSurfaceId);

            if (cache == null)
            {
                cache = new FormDesignSurfaceManagerCache(designSurfaceId);
                AddDesignSurfaceManagerToCache(cache);
            }

            return cache.GetOrCreateDesignSurface(userId, serviceContainerCallback);
        }

        /// <summary>
        /// Throws InvalidOperationException when no cache entry exists for the ID. Returns null
        /// when the entry exists but this user has no surface in it.
        /// </summary>
        internal static FormDesignSurface GetDesignSurface(string designSurfaceId, int userId)
        {
            FormDesignSurfaceManagerCache designSurfaceManagerCache = FormDesignSurfaceManagerCache.GetDesignSurfaceManagerFromCache(designSurfaceId);

            if (designSurfaceManagerCache == null)
            {
                throw new InvalidOperationException();
            }

            return designSurfaceManagerCache.GetDesignSurface(userId);
        }

        /// <summary>
        /// Does nothing when neither the entry nor the user's surface exists, so calling it again
        /// for the same ID and user has no effect.
        /// </summary>
        internal static void RemoveDesignerSurface(string designSurfaceId, int userId)
        {
            FormDesignSurfaceManagerCache designSurfaceCache = GetDesignSurfaceManagerFromCache(designSurfaceId);

            if (designSurfaceCache != null)
            {
                FormDesignSurface designSurfaceManager = designSurfaceCache.GetDesignSurface(userId);

                if (designSurfaceManager != null)
                {
                    try
                    {
                        designSurfaceManager.Dispose();
                    }
                    catch
                    {
                        // The surface is removed from the map here only when Dispose throws. On
                        // the normal path the Disposed handler removes it, so a failed dispose
                        // still does not leave a broken surface cached for the user.
                        designSurfaceCache.RemoveDesignSurface(designSurfaceManager);
                    }
                }
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// A new surface is stamped with the user ID before it is added. RemoveDesignSurface later
        /// uses that ID as the dictionary key.
        /// </summary>
        private FormDesignSurface GetOrCreateDesignSurface(int userId, ServiceContainerCreatorCallback serviceContainerCallback)
        {
            FormDesignSurface designSurface;

            lock (designSurfaces)
            {
                if (!designSurfaces.TryGetValue(userId, out designSurface))
                {
                    IServiceContainer serviceContainer = serviceContainerCallback();
                    ClientFormDesignSurfaceManager designerManager = new ClientFormDesignSurfaceManager(serviceContainer);
                    designSurface = (FormDesignSurface)designerManager.CreateDesignSurface(serviceContainer);
                    designSurface.UserId = userId;
                    // Subscribing here lets a surface that is disposed anywhere else remove itself
                    // from this per-user map, so the next request for the same user builds a fresh
                    // surface and does not reuse a disposed one.
                    designSurface.Disposed += new EventHandler(OnDesignSurfaceDisposed);

                    designSurfaces.Add(userId, designSurface);
                }
            }

            return designSurface;
        }

        private void OnDesignSurfaceDisposed(object sender, EventArgs e)
        {
            FormDesignSurface designSurface = (FormDesignSurface)sender;
            RemoveDesignSurface(designSurface);
        }

        private FormDesignSurface GetDesignSurface(int userId)
        {
            FormDesignSurface designSurface = null;
            lock (designSurfaces)
            {
                designSurfaces.TryGetValue(userId, out designSurface);
            }

            return designSurface;
        }

        private void RemoveDesignSurface(FormDesignSurface designSurface)
        {
            // Removes by the surface's UserId. Removing a user who is not present is a no-op,
            // because Dictionary.Remove just returns false.
            lock (designSurfaces)
            {
                designSurfaces.Remove(designSurface.UserId);
            }
        }

        #endregion

        #region HttpCache Methods

        private static FormDesignSurfaceManagerCache GetDesignSurfaceManagerFromCache(string designSurfaceId)
        {
            return HttpRuntime.Cache.Get(designSurfaceId) as FormDesignSurfaceManagerCache;
        }

        private static void AddDesignSurfaceManagerToCache(FormDesignSurfaceManagerCache designSurface)
        {
            CacheItemRemovedCallback onRemove = new CacheItemRemovedCallback(OnDesignSurfaceManagerRemovedCallback);

            // Cache.Add keeps an entry that already exists under the same key and does not replace
            // it, so the existing entry stays cached. The sliding expiration is one day, and
            // NotRemovable keeps memory pressure from evicting the entry. It is removed only on
            // expiry or an explicit remove, and then the callback disposes every surface in it.
            HttpRuntime.Cache.Add(designSurface.designSurfaceId, designSurface, null,
               Cache.NoAbsoluteExpiration, TimeSpan.FromDays(1), CacheItemPriority.NotRemovable, onRemove);
        }

        /// <summary>
        /// When the cache drops an entry, this disposes all per-user surfaces held under that
        /// design surface ID. Their Disposed handlers then empty the dictionary of an object that
        /// is no longer cached.
        /// </summary>
        private static void OnDesignSurfaceManagerRemovedCallback(string key, object value, CacheItemRemovedReason r)
        {
            ((IDisposable)value).Dispose();
        }

        #endregion

        void IDisposable.Dispose()
        {
            // ToList() copies the values first, because each Dispose raises Disposed, and
            // OnDesignSurfaceDisposed removes that surface from the dictionary during the loop.
            List<FormDesignSurface> surfacesToDispose;
            lock (designSurfaces)
            {
                surfacesToDispose = designSurfaces.Values.ToList();
            }
            foreach (FormDesignSurface designSurface in surfacesToDispose)
            {
                designSurface.Dispose();
            }
        }
    }
}
