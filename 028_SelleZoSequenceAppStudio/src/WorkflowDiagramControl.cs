/*
 * Builds the client-side script for a browser-based workflow diagram editor and registers it on
 * the hosting page. In OnLoad it checks design-time edit permission, emits global JavaScript
 * constants and settings, and assembles a main(container) function. That function configures an
 * mxGraph instance, binds keys and events, and calls DrawGraph. DrawGraph is generated from the
 * current diagram's swimlanes, activities, containers, comments, labels and the workflow's links,
 * one AddNewVertex or insertEdge call per element. OnPreRender then adds the stylesheet, clipboard
 * variables and library includes, and a startup call to main. The session copy context marks cut
 * elements, and source-control status decides each activity's lock state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using SelleZo.Sequence.Design.Services;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Diagrams;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using System.Text;
using SelleZo.Sequence.Web.Utility;
using SelleZo.Sequence.Design.Security.AccessControl;
using SelleZo.Sequence.Services;
using SelleZo.Sequence.Web;
using System.Globalization;
using SelleZo.Sequence.SourceControl;
using System.Web.UI.HtmlControls;
using SelleZo.Sequence.AppStudio.DesignerOption;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Web.Security;

namespace SelleZo.Sequence.AppStudio
{
    public class WorkflowDiagramControl : SequenceUserControl
    {
        /// <summary>
        /// Values 1 to 3 match the SourceControlStatus object emitted in InitializeVariables,
        /// because each activity's status is written into its AddNewVertex call as a byte.
        /// </summary>
        enum SourceControlStatus : byte
        {
            CheckedIn = 1, 
            CheckedOut = 2, 
            Locked = 3,
        }

        /// <summary>
        /// Filled by DrawDiagram before any element script is built, and stays null when no
        /// source-control service is available; GetSourceControlStatus reads it to choose each
        /// activity's status.
        /// </summary>
        private IDictionary<WorkflowElement, WorkflowElementSourceControlStatus> sourceControlStatuses;        
        /// <summary>
        /// Set in OnLoad before any script is generated, because InitializeVariables writes it to
        /// the client and DrawDiagram uses it to decide whether the editing key bindings are
        /// emitted.
        /// </summary>
        private bool haveDesignTimeEditPermissions;

        private DesignerOptionServiceBase workflowDesigner;
        /// <summary>
        /// Resolved once through IDesignerOptionServiceWrapper and kept in the field; if the
        /// service returns null, the next read asks again.
        /// </summary>
        protected DesignerOptionServiceBase WorkflowDesigner
        {
            get 
            {
                if (workflowDesigner == null)
                {
                    workflowDesigner = GetService<IDesignerOptionServiceWrapper>().GetWorkflowDesigner();
                }

                return workflowDesigner;
            }
        }

        /// <summary>
        /// Null when there is no designer or when its options are not WorkflowDesignerOptions.
        /// InitializeVariables and DrawDiagram read its members directly, so usable options must
        /// exist whenever they run.
        /// </summary>
        private AppStudio.DesignerOption.WorkflowDesignerOptions DesignerOptions
        {
            get
            {
                if (WorkflowDesigner == null)
                {
                    return null;
                }

                return WorkflowDesigner.DesignerOptions as AppStudio.DesignerOption.WorkflowDesignerOptions;
            }
        }

        /// <summary>
        /// Guid.Empty means no workflow is selected, and then Workflow returns null.
        /// </summary>
        protected internal virtual Guid WorkflowId
        {
            get;
            set;
        }

        /// <summary>
        /// Guid.Empty selects the workflow's main Diagram; any other value picks the matching entry
        /// in Workflow.Diagrams.
        /// </summary>
        internal Guid DiagramId
        {
            get;
            set;
        }

        /// <summary>
        /// Nothing is stored here: each read asks IWorkflowDefinitionService again, so the many
        /// reads during one render each go through the service.
        /// </summary>
        protected virtual Workflow Workflow
        {
            get
            {
                if (this.WorkflowId == Guid.Empty)
                {
                    return null;
                }

                return base.GetService<IWorkflowDefinitionService>().GetWorkflow(this.WorkflowId);
            }
        }

        /// <summary>
        /// With an empty DiagramId this returns the workflow's main diagram. Otherwise
        /// SingleOrDefault returns the only diagram with that id, or null when none matches, and it
        /// throws if several match.
        /// </summary>
        protected WorkflowDiagram Diagram
        {
            get
            {
                if (this.Workflow != null && DiagramId == Guid.Empty)
                {
                    return this.Workflow.Diagram;
                }
                else
                {
                    return this.Workflow.Diagrams.SingleOrDefault(d => d.Id == DiagramId );   
                }
            }
        }

        protected virtual AuthenticatedUser CurrentUser
        {
            get
            {
                return SequencePage.CurrentUser;
            }
        }

        /// <summary>
        /// VirtualPathUtility turns the app-relative folder into an absolute path such as
        /// /app/Shared Resources/images/Diagram/; the client script prefixes it with the page's
        /// protocol and host.
        /// </summary>
        protected virtual string ImageUrl
        {
            get
            {
                return System.Web.VirtualPathUtility.ToAbsolute("~/Shared Resources/images/Diagram/");
            }
        }

        /// <summary>
        /// The order matters: the permission flag must be set before InitializeVariables and
        /// DrawDiagram read it. The diagram style scripts are registered first and their invoke
        /// texts are passed into DrawDiagram.
        /// </summary>
        protected override void OnLoad(EventArgs e) 
        {
            base.OnLoad(e);

            IWorkflowDesignService workflowDesignService = WorkflowRuntime.Engine.GetServiceWithCheck<IWorkflowDesignService>();
            // The result is stored for the whole request and decides both the client flag
            // haveDesignTimeEditPermission and the server-side choice to emit the F2, paste, cut
            // and delete bindings.
            haveDesignTimeEditPermissions = workflowDesignService.CheckDesignTimePermissions(
                this.Workflow, WorkflowDesignTimeAuthorizedActions.Edit);

            // The final true makes ASP.NET wrap the text in script tags, unlike the main block
            // below, which carries its own tags.
            Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "variables", InitializeVariables(), true);
            // DrawDiagram also registers the DrawGraph block as a side effect, so that block is
            // registered before main.
            string script = DrawDiagram(RegisterDiagramScriptResources());
            Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "main", script);
        }

        /// <summary>
        /// Returns global JavaScript: lookup objects for selection kinds, element type ids, vertex
        /// kinds, link styles and source-control states, plus per-page values. Booleans are written
        /// with ToString().ToLower() so that True becomes the JavaScript literal true. The
        /// workflow, its space, the diagram and the designer options must all be non-null here,
        /// because each is read directly.
        /// </summary>
        protected virtual string InitializeVariables()
        {
            return @"

                    var SelectionConstants = 
                    {
                        VERTEX: 1,          // Single vertex
                        EDGE: 2,            // Single edge
                        WORKFLOW: 3,        // Workflow
                        VERTICES: 4,        // Only vertices
                        EDGES: 5,           // Only deges
                        COMMENT: 6,         // Comment
                        MULTIPLE: 7,        // Vertices and edges
                        SWIMLANE: 8,        // Swimlane
                        LABEL: 9,           // Label
                        DIAGRAMCONTAINER: 10// Container
                    };

                    var DiagramElementTypes = 
                    {
                        // Activities
                        Form:       ""4408A8F5-4D83-4C00-A650-9F13F4B31E51"",
                        Task:       ""7BC85963-E107-4DA7-971A-D5F1B83EB91D"",
                        Start:      ""9E5CEE45-8B08-4F48-A766-B7DF2EC844B4"",
                        End:        ""BA57F332-C038-49BD-A678-B071BD268206"",
                        SP:         ""43758D35-686F-4354-A55A-E061864F32FE"",
                        SplitOr:    ""A244C735-97DC-43C6-A870-51B9AF8D1FAE"",
                        Switch:     ""D4A04280-13C1-4893-8ACE-9800C60EB86B"",
                        IfElse:     ""248AFD02-F0B9-423A-89F5-9EB5A1C4E08A"",
                        StartContainer: ""9874DC69-0B26-46EC-B8E6-C27EF6EDC6FE"",
                        EndContainer: ""7062485B-7AFB-4E7A-95D9-42CD05283ACD"",
                        _Form:      ""9FEA2829-1398-4C3E-97E2-F48FBDCDB532"",
                        _Task:      ""1B60824B-51E5-4B55-AC28-AA7B7A60DF90"",
                        DataModel:  ""d7137eb3-9cd1-4949-bf73-5114bc1ae912"",
                        // Other types
                        Workflow:   ""00000000-0000-0000-0000-000000000000"",
                        Link:       ""00000000-0000-0000-0000-000000000201"",
                        Comment:    ""00000000-0000-0000-0000-000000000101"",
                        Swimlane:   ""00000000-0000-0000-0000-000000000301"",
                        Label:      ""00000000-0000-0000-0000-000000000501"",
                        DiagramContainer: ""00000000-0000-0000-0000-000000000601""
                    };

                    var VertexType =
                    {
                        Other: -1,
                        Activity: 0,
                        Comment: 1,
                        Swimlane: 2,
                        Label: 3,
                        DiagramContainer: 4
                    };

                    var LinkStyle = 
                    {
                        EntityRelation: 0,
                        ElbowConnector: 1,
                        SideToSide: 2,
                        TopToBottom: 3,
                        SegmentConnector: 4,
                        OrthConnector: 5,
                        Loop :6 
                    };

                    var SourceControlStatus = 
                    {
                        CheckedIn: 1,
                        CheckedOut: 2,
                        Locked: 3
                    };

                    var workflowId = """ + this.Workflow.Id.ToString() + @""";
                    var workflowSpaceId = """ + this.Workflow.Space.Id.ToString() + @""";
                    var diagramId = """ + Diagram.Id.ToString() + @""";
                    var imageUrl = document.location.protocol +""//""+ document.location.host + """ + ImageUrl + @""";
                    var displayComments = " + DesignerOptions.DisplayComments.ToString().ToLower() + @";
                    var displaySwimlanes = " + DesignerOptions.DisplaySwimlanes.ToString().ToLower() + @";
                    var displayLabels = " + DesignerOptions.DisplayLabels.ToString().ToLower() + @";
                    var displayDescription = " + DesignerOptions.DisplayActivityDescription.ToString().ToLower() + @";
                    var displaySourceControl = " + DesignerOptions.DisplaySourceControl.ToString().ToLower() + @";
                    var haveDesignTimeEditPermission = " + haveDesignTimeEditPermissions.ToString().ToLower() + @";


        ";
        }

        /// <summary>
        /// Its result is inserted after the popup-menu handler and before the invoke scripts from
        /// RegisterDiagramScriptResources, so graph.loadDecorator runs before any per-assembly
        /// style code.
        /// </summary>
        protected virtual string BuildDiagramStyle()
        {
            return @"
                graph.loadDecorator();
                        ";
        }

        /// <summary>
        /// Double-click and resize handlers consume their events so no other listener acts on them;
        /// click and move are forwarded without consuming. The overlay renderer is wrapped so that
        /// mouse down, move and up on an overlay shape are re-fired as graph mouse events for the
        /// overlay's cell state, after the original installer has run.
        /// </summary>
        protected virtual string BuildGraphEvents()
        {
            return @"
                graph.addListener(mxEvent.DOUBLE_CLICK, function(sender, evt)
				{
					var cell = evt.getProperty('cell');
                    onCellDbClick(cell);
                    evt.consume();                    
				});

                graph.addListener(mxEvent.CELLS_RESIZED, function(sender, evt)
				{  
                    onCellResized(evt);
                    evt.consume();                    
				});
                
                graph.addListener(mxEvent.CLICK, function(sender, evt)
				{
                    onCellClicked(sender, evt);                    
                });

                graph.addListener(mxEvent.CELLS_MOVED, function(sender, evt)
				{
                    onCellMoved(sender, evt);
                });" +
@"var mxCellRendererInstallCellOverlayListeners = mxCellRenderer.prototype.installCellOverlayListeners;
                
				mxCellRenderer.prototype.installCellOverlayListeners = function(state, overlay, shape)
				{
					mxCellRendererInstallCellOverlayListeners.apply(this, arguments);
					var graph  = state.view.graph;
 
					mxEvent.addGestureListeners(shape.node,
						function (evt)
						{
							graph.fireMouseEvent(mxEvent.MOUSE_DOWN,
									new mxMouseEvent(evt, state));
						},
						function (evt)
						{
							graph.fireMouseEvent(mxEvent.MOUSE_MOVE,
								new mxMouseEvent(evt, state));
						},
                        function (evt)
						{
							graph.fireMouseEvent(mxEvent.MOUSE_UP,
								new mxMouseEvent(evt, state));
						});
					
//					if (!mxClient.IS_TOUCH)
//					{
//						mxEvent.addListener(shape.node, 'mouseup', function (evt)
//						{
//							overlay.fireEvent(new mxEventObject(mxEvent.CLICK,
//									'event', evt, 'cell', state.cell));
//						});
//					}
				};
            ";
        }
        
        /// <summary>
        /// The returned text becomes the body of the popup factory method that DrawDiagram assigns,
        /// so it must be a statement that returns the menu result.
        /// </summary>
        protected virtual string BuildGraphMenu()
        {
            return @"
                           return createPopupMenu(graph, menu, cell, evt);
                           ";
        }

        /// <summary>
        /// Configures the graph before any cells exist. Folding and edge reshaping are turned off.
        /// The original labelChanged is saved but not called, so finishing an edit only calls
        /// onVertexLabelChanging, and any error is shown in an alert. For relative-geometry child
        /// labels, getLabel keeps one line capped at the parent width divided by 6: with width 120
        /// the cap is 20, so a 32-character first line becomes its first 20 characters plus "...",
        /// and a short multi-line text gets " ...".
        /// </summary>
        protected virtual string BuildGraphDefinition()
        {
            return @"                

                // Disables the folding icon
				graph.isCellFoldable = function(cell)
				{
					return false;
				}

                // Disables edge manipulation
                graph.setCellsBendable(false);
                graph.setCellsDisconnectable(false);
                graph.setEdgeLabelsMovable(false);

                graph.getView().updateStyle = true;

                graph.setTooltips(true);
                graph.setHtmlLabels(true);
                graph.setCellsCloneable(false);

                mxGraphLabelChanged = mxGraph.prototype.labelChanged;
                mxGraph.prototype.labelChanged = function(cell, value, evt)
                {
                    try
                    {
                        onVertexLabelChanging(this, value);
                        //mxGraphLabelChanged.apply(this, arguments);
                    }
                    catch(ex)
                    {
                        alert(ex.message);
                    }
                };

                graph.getLabel = function(cell)
                {  
                    var label = mxGraph.prototype.getLabel.apply(this, arguments);
                    
                    if (label != null && this.model.isVertex(cell))  
                    {    
                        var geo = this.getCellGeometry(cell);
                        
                        if (geo != null && geo.relative == true)    
                        {
                            var lines = label.split('\n');
                            var max = parseInt(cell.getParent().geometry.width / 6);
                            var ellipsis = '';

                            if (lines.length > 1)           // Multi-line description
                                ellipsis = ' ...';
                            if (lines[0].length > max)      // Long first-line description
                                ellipsis = '...';
                            
                            lines[0] = lines[0].substring(0, max) + ellipsis;
                            label = lines[0];
                        }
                    }

                    return mxUtils.htmlEntities(label);
                }

                // Implements a tooltip that shows the actual
			    // source and target of an edge
                graph.getTooltipForCell = function(cell)
                {
                    if (cell.vertex)
                    {
                        var description = cell.getChildAt(0);
                        
                        if (description != null)
                        {
                            return mxUtils.htmlEntities(description.value, false);
                        }
                    }                    
                };

                // Enables wrapping for vertex labels
				graph.isWrapping = function(cell)
				{
					var geometry = this.model.getGeometry(cell);
					
					return geometry != null &&
						!geometry.relative &&
						(geometry.offset == null ||
						(geometry.offset.x == 0 &&
						geometry.offset.y == 0));
				};				                               
                ";
        }

        /// <summary>
        /// Generates two scripts: main, which is returned for OnLoad to register, and DrawGraph,
        /// which is registered here. Source-control statuses must be loaded before any element is
        /// built, because the activity builders read them. Vertices are emitted before links, and
        /// the mapping from activity ids to drawn node ids is filled while vertices are emitted and
        /// then used to wire the links.
        /// </summary>
        protected virtual string DrawDiagram(IEnumerable<string> invokeFunctions) 
        {
            try
            {
                string selectionConString = Request.QueryString["ConList"];
                if (selectionConString != null)
                {
                    string urlEncodeconString = selectionConString.ToString();
                }
                string selectionActString = Request.QueryString["ActList"];
                if (selectionActString != null)
                {
                    string urlEncodeActString = selectionActString.ToString();
                }

                StringBuilder sbMain = new StringBuilder();
                StringBuilder sbActivitiesAndContainers = new StringBuilder();
   
                // Source Control
                var service = GetService<ISourceControlService>();
                // Without a source-control service the dictionary stays null, and
                // GetSourceControlStatus then reports every activity as checked out by the current
                // user.
                if (service != null)
                {
                    sourceControlStatuses = service.GetWorkflowElementsStatus(this.Workflow);
                }
                
                // The script is only defined here and runs when the startup call registered in
                // OnPreRender invokes main. IE9 in standards mode is switched to SVG rendering.
                // Copy (key code 67) is always bound, but F2 editing, paste (86), cut (88) and
                // Delete (46) are emitted only when the user has edit permission. Paste first
                // records the last mouse position so the pasted elements land there.
                sbMain.Append(@"
    <script type='text/javascript'>

        function main(container)
        {
            if (!mxClient.isBrowserSupported())
            {
                mxUtils.error('Browser is not supported!', 200, false);
            }
            else
            {
                if (navigator.userAgent.indexOf('MSIE 9') >= 0 &&
                    document.compatMode == 'CSS1Compat')
                {
	                mxClient.IS_VML = false;
	                mxClient.IS_SVG = true;
	                mxClient.NO_FO = true;
                }

                graph = new mxGraph(container);
                mxElbowEdgeHandler.prototype.doubleClickOrientationResource = '';
                new mxRubberband(graph);

                " + BuildGraphDefinition() + @"
                
                // Disables built-in context menu
                mxEvent.disableContextMenu(container);                
                

                var keyHandler = new mxKeyHandler(graph);
                //ctrl+C  -> copy
	            keyHandler.bindControlKey(67, function (evt) {
                    InvokeMenuAction([""CopyWorkflowElements""]);
	            });

                " + (!haveDesignTimeEditPermissions ? "" : @"

                // Allow editing when user presses F2
                keyHandler.bindKey(113, function(evt)
                {
                    graph.startEditing(evt);
                });

                //ctrl+V  -> paste
	            keyHandler.bindControlKey(86, function (evt) {
                    copiedActivityX = graph.lastMouseX;
                    copiedActivityY = graph.lastMouseY;
                    InvokeMenuAction([""PasteWorkflowElements""]);
	            });
                
                //ctrl+X -> cut
	            keyHandler.bindControlKey(88, function (evt) {
                    InvokeMenuAction([""CutWorkflowElements""]);
	            });

                // delete
	            keyHandler.bindKey(46, function (evt) {
                    OnDeleteKeyDown();
	            });") + @"
                
//                // esc
//	            mxKeyHandler.prototype.escape = function (evt) {
//                    if (isCut)
//                    {
//                        UnmarkElementsSelectedForCut(true);
//                    }
//
//                    this.graph.isEscapeEnabled() && this.graph.escape(evt);
//	            };                                     

                " + BuildGraphEvents() + @"                
                
                // Installs a popupmenu handler using local function
                ");


                // In IE8 and below use panning handler
                if (Request.Browser.Browser == "IE" && Request.Browser.MajorVersion <= 8)
                {
                    // Old IE (major version 8 or lower) gets the context menu through the panning
                    // handler; other browsers use popupMenuHandler. OnPreRender likewise loads a
                    // separate mxClient build for those browsers.
                    sbMain.Append("graph.panningHandler.factoryMethod");
                }
                else
                {
                    sbMain.Append("graph.popupMenuHandler.factoryMethod");
                }

                sbMain.Append(@" = function(menu, cell, evt)
                {                   
                   " + BuildGraphMenu( ) + @"
                };
                
                " + BuildDiagramStyle() + "\n");

                // Each text read from an InvokeDiagramStylesScript.js resource is placed on its
                // own line inside main, so it runs after graph setup and before any cells are
                // drawn.
                foreach (string function in invokeFunctions)
                {
                    sbMain.AppendFormat("{0}\n", function);
                }

                // The zoom is formatted with the invariant culture so the JavaScript gets a dot as
                // decimal separator, such as 1.5 rather than 1,5 under a comma-decimal culture.
                // All drawing happens inside one beginUpdate/endUpdate pair, so the display
                // refreshes once at the end.
                sbMain.Append(@"
                
                var parent = graph.getDefaultParent();

                graph.getModel().beginUpdate();
				try
				{
                    mxConstants['VERTEX_SELECTION_COLOR'] = 'gray';
                    graph.zoom(" + DesignerOptions.Zoom.ToString(CultureInfo.InvariantCulture) + @");
                    SetLinkStyle(" + ((int)DesignerOptions.LinkStyle).ToString() + @");
                    DrawGraph(graph, parent);
                    graph.clearSelection();
				}
				finally
				{
					// Updates the display
					graph.getModel().endUpdate();
                    graph.container.focus();
                    PerformClick();
				}
            }
        }
    </script>");


                // DrawGraph resets nodeArray on each call. The generated insertEdge lines look up
                // their end points in nodeArray by id, which is why every vertex line comes before
                // the link lines.
                sbActivitiesAndContainers.Append(@"   <script type='text/javascript'>
        function DrawGraph(graph, parent)
        {
            nodeArray = new Array();
            var node;

            // Add nodes
");
                WorkflowDiagramElementCollection elements = this.Diagram.Elements;
                // Maps a link end id to the id of the node that should carry the edge. Drawn
                // activities map to themselves, and a container's start and end event targets map
                // to the container.
                var linksMapping = new Dictionary<Guid, Guid>();
                sbActivitiesAndContainers.Append("\n\t\t\t// Add swimlanes\n");
                // Swimlanes are inserted first, so later vertices are added after them in the
                // graph's child order.
                foreach (SwimlaneWorkflowDiagramElement swimlaneElement in elements.OfType<SwimlaneWorkflowDiagramElement>())
                {
                    BuildScriptToSwimlane(swimlaneElement, sbActivitiesAndContainers);
                }
                foreach (ActivityWorkflowDiagramElement activityElement in elements.OfType<ActivityWorkflowDiagramElement>())
                {
                    var activity = activityElement.ActivityRef.Activity;
                    // Elements whose activity reference does not resolve get neither a vertex nor
                    // a mapping entry, so links to them are skipped later.
                    if (activity != null)
                    {
                        // Dictionary.Add throws on a duplicate key, so the same activity appearing
                        // twice on a diagram makes DrawDiagram fail.
                        linksMapping.Add(activity.Id, activity.Id);
                        // Guid.ToString() gives lowercase hyphenated text, so the literal must
                        // stay lowercase to match. It is the same id the client table lists as
                        // IfElse, and those activities are drawn by BuildScriptToCon.
                        if (SelleZo.Sequence.Utility.WfUtil.GetActivityTypeId(activity).ToString() == "248afd02-f0b9-423a-89f5-9eb5a1c4e08a")
                        {
                            BuildScriptToCon(activityElement, sbActivitiesAndContainers, activity);

                        }
                        else
                        {
                            BuildScriptToActivity(activityElement, sbActivitiesAndContainers, activity);
                        }
                    }
                }

                sbActivitiesAndContainers.Append("\n\t\t\t// Add Containers\n");
                // A container is always drawn. Only when its referenced diagram is a
                // ContainerWorkflowDiagram with resolved start or end activities are their targets
                // redirected to it, and a ToId already present in the map makes Add throw.
                foreach (ContainerWorkflowDiagramElement diagramContainer in elements.OfType<ContainerWorkflowDiagramElement>())
                {
                    if (diagramContainer.DiagramRef != null && diagramContainer.DiagramRef.Diagram != null)
                    {
                        if (diagramContainer.DiagramRef.Diagram is ContainerWorkflowDiagram wfdc)
                        {
                            if (wfdc.StartEventActivity != null
                                && wfdc.StartEventActivity.Activity != null)
                            {
                                // Links that point at this ToId are drawn to or from the container
                                // vertex instead.
                                linksMapping.Add(wfdc.StartEventActivity.ToId, diagramContainer.Id);
                            }
                            if (wfdc.EndEventActivity != null
                                && wfdc.EndEventActivity.Activity != null)
                            {
                                linksMapping.Add(wfdc.EndEventActivity.ToId, diagramContainer.Id);
                            }
                        }
                    }
                    BuildScriptToContainer(diagramContainer, sbActivitiesAndContainers);
                }

                sbActivitiesAndContainers.Append("\n\t\t\t// Add comments\n");
                foreach (CommentWorkflowDiagramElement comment in elements.OfType<CommentWorkflowDiagramElement>())
                {
                    BuildScriptToComment(comment, sbActivitiesAndContainers);
                }

                sbActivitiesAndContainers.Append("\n\t\t\t// Add labels\n");
                foreach (LabelWorkflowDiagramElement label in elements.OfType<LabelWorkflowDiagramElement>())
                {
                    BuildScriptToLabel(label, sbActivitiesAndContainers);
                }

                sbActivitiesAndContainers.Append("\n\t\t\t// Add links\n");
                // Iterates every link of the workflow, not only this diagram's. BuildScriptToLink
                // drops those whose ends are not both in linksMapping.
                foreach (var item in this.Workflow.Links)
                {
                    BuildScriptToLink(item, sbActivitiesAndContainers, linksMapping);
                }

                sbActivitiesAndContainers.Append("\t\t}\n\t</script>\n");
                // Registered before OnLoad registers main, so DrawGraph's definition precedes the
                // main script on the page.
                Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "DrawGraph", sbActivitiesAndContainers.ToString());

                return sbMain.ToString();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// If the element is checked out, the result is CheckedOut when the current user holds it
        /// and Locked when someone else does; if not, it is CheckedIn. With no loaded statuses, it
        /// falls back to CheckedOut.
        /// </summary>
        private SourceControlStatus GetSourceControlStatus(WorkflowElement element)
        {
            if (sourceControlStatuses != null)
            {
                // This indexer is used without a key check, so every activity being drawn needs an
                // entry in the statuses returned for the workflow.
                var status = sourceControlStatuses[element];
                if (status.IsCheckedOut)
                {
                    if (status.CheckedOutByUserId == CurrentUser.UserId)
                    {
                        return SourceControlStatus.CheckedOut;
                    }
                    else
                    {
                        return SourceControlStatus.Locked;
                    }
                }
                else
                {
                    return SourceControlStatus.CheckedIn;
                }
            }

            // Reached only when no source-control service supplied statuses; treating the element
            // as held by the current user leaves it unlocked for editing.
            return SourceControlStatus.CheckedOut;
        }

        /// <summary>
        /// Maps a status to an icon file name in the diagram image folder; CheckedIn and any other
        /// value give an empty string, meaning no icon.
        /// </summary>
        private string GetSourceControlStatusImage(SourceControlStatus status)
        {
            string path = "";
            switch (status)
            {
                case SourceControlStatus.CheckedOut:
                    path = "checkedOutByCurrent.png";
                    break;

                case SourceControlStatus.Locked:
                    path = "checkedOutByOther.png";
                    break;

                default:
                    break;
            }

            return path;
        }

        /// <summary>
        /// Emits one AddNewVertex call for an ordinary activity with its geometry, escaped name and
        /// description, style, overlay name and source-control status byte. The description is
        /// included only when the element's DisplayDescription is set.
        /// </summary>
        protected virtual void BuildScriptToActivity(ActivityWorkflowDiagramElement diagramElement, StringBuilder sb, Activity activity)
        {
            // The session copy context is shared with OnPreRender and the paste actions; only its
            // IsCut flag and element list matter here.
            var context = Session["AppStudio.Diagram.CopyContext"] as WorkflowDiagramElementsSelection;

            int X = diagramElement.PointX;
            int Y = diagramElement.PointY;
            int Width = diagramElement.Width;
            int Height = diagramElement.Height;
            string imageHorizontalAlignment = diagramElement.ImageHorizontalAlignment.ToString().ToLower();
            string imageVertincalAlignment = diagramElement.ImageVerticalAlignment.ToString().ToLower();
            // Text is first made into a JavaScript string value and then passed through JScript
            // escape, so it reaches the client percent-encoded.
            string strDesc = (diagramElement.DisplayDescription) ? Microsoft.JScript.GlobalObject.escape(activity.Description.StringToJsValueString(true)) : string.Empty;
            string activityId = activity.Id.ToString("D").ToUpper();
            var activityType = WfUtil.GetActivityTypeId(activity);
            string activityTypeString = activityType.ToString("D").ToUpper();

            var sourceControlStatus = GetSourceControlStatus(activity);
            string sourceControlStatusImage = GetSourceControlStatusImage(sourceControlStatus);

            // Style is the element's named style plus fixed overrides, with the border in the
            // element's colour. A cut mark is appended only when the copy context is a cut that
            // lists this activity as a non-link Activity entry.
            string style = diagramElement.StyleName + ";gradientColor=none;fillColor=white;strokeWidth=2;strokeColor=" + GetHtmlColor(diagramElement.Color);
            // If there is an active cut context, append the cut mark to the style (if needed)
            if (context != null
                && context.IsCut
                && context.Elements.Any(element => element.Type == WorkflowDiagramElementType.Activity && !element.IsLink && element.Id == activity.Id))
            {
                style += ";cut;";
            }

            ActivityImageAttribute activityImageAttribute = null;
            try
            {
                activityImageAttribute = WfUtil.GetActivityImageAttribute(activity);
            }
            catch { }

            if (activityImageAttribute != null)
            {
                string imageUrl = activityImageAttribute.GetImage(activity);
            }

            // The eleventh argument is the status enum cast to byte, such as 3 for Locked,
            // matching the client SourceControlStatus values; the trailing false is fixed for
            // activities.
            sb.AppendFormat("			AddNewVertex('{0}', '{1}', '{2}', {3}, {4}, {5}, {6}, '{7}', '{8}', '{9}', '{10}', false);\n",
    activityId, activityTypeString, Microsoft.JScript.GlobalObject.escape(activity.Name.StringToJsValueString(true)), X, Y, Width, Height, strDesc, style, diagramElement.OverlayName, (byte)sourceControlStatus);

        }
        /// <summary>
        /// Draws activities of the IfElse type id with the same vertex call as
        /// BuildScriptToActivity, but with an empty description and overlay name. Only geometry,
        /// style, cut mark and status are carried over.
        /// </summary>
        protected virtual void BuildScriptToCon(ActivityWorkflowDiagramElement diagramElement, StringBuilder sb, Activity activity)
        {
            var context = Session["AppStudio.Diagram.CopyContext"] as WorkflowDiagramElementsSelection;

            string activityName = WfUtil.GetActivityDisplayName(activity);
            Type asd = activity.GetType();
            string activityId = activity.Id.ToString("D").ToUpper();
            var activityType = WfUtil.GetActivityTypeId(activity);
            string activityTypeString = activityType.ToString("D").ToUpper();

            var sourceControlStatus = GetSourceControlStatus(activity);

            if (diagramElement.PointX.ToString().Length != 0)
            {
                int X = diagramElement.PointX;
                int Y = diagramElement.PointY;
                int Width = diagramElement.Width;
                int Height = diagramElement.Height;

                string style = diagramElement.StyleName + ";gradientColor=none;fillColor=white;strokeWidth=2;strokeColor=" + GetHtmlColor(diagramElement.Color);
                string imageHorizontalAlignment = diagramElement.ImageHorizontalAlignment.ToString().ToLower();
                string imageVertincalAlignment = diagramElement.ImageVerticalAlignment.ToString().ToLower();

                // If there is an active cut context, append the cut mark to the style (if needed)
                if (context != null
                    && context.IsCut
                    && context.Elements.Any(element => element.Type == WorkflowDiagramElementType.Activity && !element.IsLink && element.Id == activity.Id))
                {
                    style += ";cut;";

                }
                sb.AppendFormat("		AddNewVertex('{0}', '{1}', '{2}', {3}, {4}, {5}, {6}, '{7}', '{8}', '{9}', '{10}', false);\n",
        activityId, activityTypeString, Microsoft.JScript.GlobalObject.escape(activity.Name.StringToJsValueString(true)), X, Y, Width, Height, "", style, "", (byte)sourceControlStatus);
            }
        }



        /// <summary>
        /// Comments use the Comment type id from the client table. Their text is escaped and then
        /// made into a JavaScript string value, the reverse order of the activity name.
        /// </summary>
        protected virtual void BuildScriptToComment(CommentWorkflowDiagramElement diagramElement, StringBuilder sb)
        {
            var context = Session["AppStudio.Diagram.CopyContext"] as WorkflowDiagramElementsSelection;

            string strDesc = Microsoft.JScript.GlobalObject.escape(string.IsNullOrEmpty(diagramElement.Text) ? string.Empty : diagramElement.Text);

            int X = diagramElement.PointX;
            int Y = diagramElement.PointY;
            int Width = diagramElement.Width;
            int Height = diagramElement.Height;

            string style = diagramElement.StyleName + ";gradientColor=none;fillColor=" + GetHtmlColor(diagramElement.Color);

            // If there is an active cut context, append the cut mark to the style (if needed)
            if (context != null
                && context.IsCut
                && context.Elements.Any(element => element.Type == WorkflowDiagramElementType.Comment && !element.IsLink && element.Id == diagramElement.Id))
            {
                style += ";cut;";
            }

            // The status argument is null, and string formatting renders null as empty, so the
            // client receives '' for comments.
            sb.AppendFormat(CultureInfo.InvariantCulture, "			AddNewVertex('{0}', '{1}', '{2}', {3}, {4}, {5}, {6}, '{7}', '{8}', '{9}', '{10}',false);\n",
                diagramElement.Id.ToString("D").ToUpper(), "00000000-0000-0000-0000-000000000101", strDesc.StringToJsValueString(true), X, Y, Width, Height, string.Empty, style, string.Empty, null);
        }

        /// <summary>
        /// Containers are drawn with the DiagramContainer type id and their name as the label.
        /// Unlike activities, the call omits the trailing boolean, and the cut check matches
        /// Container entries.
        /// </summary>
        private void BuildScriptToContainer(ContainerWorkflowDiagramElement diagramElement, StringBuilder sb)
        {
            var context = Session["AppStudio.Diagram.CopyContext"] as WorkflowDiagramElementsSelection;

            string strDesc = Microsoft.JScript.GlobalObject.escape(string.IsNullOrEmpty(diagramElement.Name) ? string.Empty : diagramElement.Name);

            int X = diagramElement.PointX;
            int Y = diagramElement.PointY;
            int Width = diagramElement.Width;
            int Height = diagramElement.Height;

            string style = diagramElement.StyleName + ";gradientColor=none;fillColor=white;strokeWidth=2;strokeColor=" + GetHtmlColor(diagramElement.Color);

            // If there is an active cut context, append the cut mark to the style (if needed)
            if (context != null
                && context.IsCut
                && context.Elements.Any(element => element.Type == WorkflowDiagramElementType.Container && !element.IsLink && element.Id == diagramElement.Id))
            {
                style += ";cut;";
            }

            sb.AppendFormat(CultureInfo.InvariantCulture, "			AddNewVertex('{0}', '{1}', '{2}', {3}, {4}, {5}, {6}, '{7}', '{8}', '{9}', '{10}');\n",
                diagramElement.Id.ToString("D").ToUpper(), "00000000-0000-0000-0000-000000000601", AntiXss.JavaScriptEncode(strDesc, false), X, Y, Width, Height, string.Empty, style, diagramElement.OverlayName, null);
        }

        /// <summary>
        /// Labels start from their named style with no gradient. The fill follows the element
        /// colour unless that colour is transparent, and the cut check matches Label entries.
        /// </summary>
        private void BuildScriptToLabel(LabelWorkflowDiagramElement diagramElement, StringBuilder sb)
        {
            var context = Session["AppStudio.Diagram.CopyContext"] as WorkflowDiagramElementsSelection;
            
            string strDesc = Microsoft.JScript.GlobalObject.escape(string.IsNullOrEmpty(diagramElement.Text) ? string.Empty : diagramElement.Text);

            int X = diagramElement.PointX;
            int Y = diagramElement.PointY;
            int Width = diagramElement.Width;
            int Height = diagramElement.Height;

            string style = diagramElement.StyleName + ";gradientColor=none";
            
            // If there is an active cut context, append the cut mark to the style (if needed)
            if (context != null 
                && context.IsCut
                && context.Elements.Any(element => element.Type == WorkflowDiagramElementType.Label && !element.IsLink && element.Id == diagramElement.Id))
            {
                style += ";cut;";
            }

            // Only a colour whose ARGB value equals Color.Transparent's gives fillColor=none;
            // other partly transparent colours still get a fill.
            if (diagramElement.Color.ToArgb() != System.Drawing.Color.Transparent.ToArgb())
            {
                style = style + ";fillColor=" + GetHtmlColor(diagramElement.Color);
            }
            else
            {
                style += ";fillColor=none";
            }

            sb.AppendFormat(CultureInfo.InvariantCulture, "			AddNewVertex('{0}', '{1}', '{2}', {3}, {4}, {5}, {6}, '{7}', '{8}', '{9}', '{10}');\n",
                diagramElement.Id.ToString("D").ToUpper(), "00000000-0000-0000-0000-000000000501", AntiXss.JavaScriptEncode(strDesc, false),  X, Y, Width, Height, string.Empty, style, string.Empty, null);
        }

        /// <summary>
        /// Swimlanes use the Swimlane type id and their text. They are called first in DrawGraph so
        /// other vertices are added after them.
        /// </summary>
        protected virtual void BuildScriptToSwimlane(SwimlaneWorkflowDiagramElement diagramElement, StringBuilder sb)
        {
            var context = Session["AppStudio.Diagram.CopyContext"] as WorkflowDiagramElementsSelection;

            // Get swimlane text
            string strDesc = Microsoft.JScript.GlobalObject.escape(string.IsNullOrEmpty(diagramElement.Text) ? string.Empty : diagramElement.Text);

            int X = diagramElement.PointX;
            int Y = diagramElement.PointY;
            int Width = diagramElement.Width;
            int Height = diagramElement.Height;
            string style = diagramElement.StyleName + ";gradientColor=none;fillColor=" + GetHtmlColor(diagramElement.Color);
            
            // If there is an active cut context, append the cut mark to the style (if needed)
            if (context != null
                && context.IsCut
                && context.Elements.Any(element => element.Type == WorkflowDiagramElementType.Swimlane && !element.IsLink && element.Id == diagramElement.Id))
            {
                style += ";cut;";
            }

            sb.AppendFormat(CultureInfo.InvariantCulture, "			AddNewVertex('{0}', '{1}', '{2}', {3}, {4}, {5}, {6}, '{7}', '{8}', '{9}', '{10}');\n",
                diagramElement.Id.ToString("D").ToUpper(), "00000000-0000-0000-0000-000000000301", strDesc.StringToJsValueString(true), X, Y, Width, Height, string.Empty, style, string.Empty, null);
        }

        /// <summary>
        /// Emits an insertEdge call for a link only when both ends resolve through linkMapping. The
        /// edge value encodes the branch kind: 1 for the IfElse true link, 2 for its else link and
        /// 3 for anything else.
        /// </summary>
        protected virtual void BuildScriptToLink( Link link, StringBuilder sb, Dictionary<Guid,Guid>  linkMapping)
        {
            var context = Session["AppStudio.Diagram.CopyContext"] as WorkflowDiagramElementsSelection;

            // Serial-redirect links get the dedge style with a dash pattern; all others use the
            // plain edge style.
            string linkStyle = (link.RedirectMode == WorkflowRedirectMode.Serial) ? "dedge;stroke-dasharray=10,2" : "edge";
            int type = 3;
            Guid sourceGuid;
            Guid targetGuid;
            // A link whose source or target was not drawn on this diagram, as a vertex or through
            // a container, is skipped.
            if (linkMapping.TryGetValue(link.SourceActivityId, out sourceGuid) && linkMapping.TryGetValue(link.TargetActivityId, out targetGuid))
            {
                // Both ends can map to one node, for example when a container's start and end
                // targets are linked, and such a link is dropped instead of drawing a self-loop.
                if (sourceGuid == targetGuid)
                {
                    return;
                }

                // IfElse branches are identified by comparing link references with the activity's
                // IfTrueLink and ElseLink, and each is given its own stroke colour.
                if (link.SourceActivity is IfElseActivity)
                {
                    IfElseActivity sourceActivty = (IfElseActivity)link.SourceActivity;
                    if (sourceActivty.IfTrueLink != null
                        && sourceActivty.IfTrueLink.Link == link)
                    {
                        // If-yes link
                        linkStyle = linkStyle + ";strokeColor=#5DD78D";

                        type = 1;
                    }
                    else if (sourceActivty.ElseLink != null
                        && sourceActivty.ElseLink.Link == link)
                    {
                        // If-no link
                        linkStyle = linkStyle + ";strokeColor=#EA5641";

                        type = 2;
                    }
                }

                // If there is an active cut context, append the cut mark to the style (if needed)
                if (context != null
                    && context.IsCut
                    && context.Elements.Any(element => element.IsLink && element.Id == link.Id))
                {
                    linkStyle += ";cut;";
                }

                // nodeArray is keyed by uppercase hyphenated ids, so source and target are
                // formatted the same way the vertex calls format their ids.
                sb.AppendFormat("			graph.insertEdge(parent, '{0}', '{1}', nodeArray['{2}'], nodeArray['{3}'], '{4}');\n",
                    link.Id.ToString("D").ToUpper(), type, sourceGuid.ToString("D").ToUpper(), targetGuid.ToString("D").ToUpper(), linkStyle);
            }
        }

        /// <summary>
        /// Adds the diagram stylesheet to the page header, writes the clipboard state for the
        /// client and registers the script libraries. It then queues the startup call that runs
        /// main on the element with id diagramContainer, which must exist in the page.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            HtmlLink includeCssLink = new HtmlLink();
            includeCssLink.ID = "WorkflowEditorCss";
            includeCssLink.Href = UrlUtility.GetFingerprint("~/Web/UI/AppStudio/Resources/Styles/workflowdiagram.css");
            includeCssLink.Attributes["rel"] = "stylesheet";
            includeCssLink.Attributes["type"] = "text/css";
            this.Page.Header.Controls.Add(includeCssLink);

            // Cut & Copy logic
            var context = Session["AppStudio.Diagram.CopyContext"] as WorkflowDiagramElementsSelection;
            AppStudio.Proxies.PasteWorkflowElementsStatus pasteWorkflowElementsStatus = null;
            
            // If there is no clipboard active, status is exhapusted
            if (context == null)
            {
                // With no clipboard context, all three flags are false, so paste is unavailable,
                // no copy-form prompt is shown and nothing is treated as cut.
                pasteWorkflowElementsStatus = new AppStudio.Proxies.PasteWorkflowElementsStatus(false, false, false);
            }
            else
            {
                // With a context, the status is built from its ShouldAskCopyForm and IsCut values
                // plus a true flag, and CanPaste, ShouldAskCopyForm and IsCut are read back below.
                pasteWorkflowElementsStatus = new AppStudio.Proxies.PasteWorkflowElementsStatus(context.ShouldAskCopyForm, true, context.IsCut);
            }

            StringBuilder jsVarsDeveloperCommentRules = new StringBuilder();
            // These values become global JavaScript variables. Booleans are lowercased to form
            // literals, and relPath is the application root resolved for the page.
            jsVarsDeveloperCommentRules.AppendFormat("var clipboardInUse = {0};\n", pasteWorkflowElementsStatus.CanPaste.ToString().ToLower());
            jsVarsDeveloperCommentRules.AppendFormat("var shouldAskToCopyForm = {0};\n", pasteWorkflowElementsStatus.ShouldAskCopyForm.ToString().ToLower());
            jsVarsDeveloperCommentRules.AppendFormat("var isCut = {0};\n", pasteWorkflowElementsStatus.IsCut.ToString().ToLower());
            jsVarsDeveloperCommentRules.AppendFormat("var relPath = \"{0}\";\n", Page.ResolveUrl("~/"));
            Page.ClientScript.RegisterClientScriptBlock(typeof(Page), "jsVars", jsVarsDeveloperCommentRules.ToString(), true);

            string mxGraphClientFile = null;

            // Same old-IE test as in DrawDiagram, so the IE8 mxClient build is loaded exactly when
            // the panning-handler popup code is emitted.
            if (Request.Browser.Browser == "IE" && Request.Browser.MajorVersion <= 8)
            {
                mxGraphClientFile = UrlUtility.GetFingerprint("~/Shared Resources/Components/mxGraph/js/mxClient.IE8.js");
            }
            else
            {
                mxGraphClientFile = UrlUtility.GetFingerprint("~/Shared Resources/Components/mxGraph/js/mxClient.js");
            }

            Page.ClientScript.RegisterClientScriptInclude(
                typeof(Page),
                "CrossBrowserXmlDomjs",
                 UrlUtility.GetFingerprint("~/Shared Resources/js/CrossBrowserXmlDom.js"));

            Page.ClientScript.RegisterClientScriptInclude(
                typeof(Page),
                "workflowdiagramjs",
                UrlUtility.GetFingerprint("~/Web/UI/AppStudio/Resources/Js/WorkflowDiagram.min.js"));

            Page.ClientScript.RegisterClientScriptInclude(
                typeof(Page),
                "mxgraphclient",
                mxGraphClientFile);

            Page.ClientScript.RegisterClientScriptInclude(
                typeof(Page),
                "mxgraphutil",
                UrlUtility.GetFingerprint("~/Shared Resources/Components/mxGraph/js/mxGraphUtil.js"));

            Page.ClientScript.RegisterClientScriptInclude(
                typeof(Page),
                "evetnsjs",
                 UrlUtility.GetFingerprint("~/Web/UI/AppStudio/Resources/Js/Events.min.js"));

            Page.ClientScript.RegisterClientScriptInclude(
                typeof(Page),
                "shapesjs",
                 UrlUtility.GetFingerprint("~/Shared Resources/Components/mxGraph/js/Shapes.js"));

            // Registered as a startup script so it runs after the included libraries and the
            // script blocks defining main and DrawGraph are on the page.
            Page.ClientScript.RegisterStartupScript(this.GetType(), "onload", "main(document.getElementById('diagramContainer'));\n", true);

            // Registering an include again with the same type and key has no effect, so this
            // repeated call adds no duplicate tags; its returned invoke texts are discarded.
            RegisterDiagramScriptResources();
        }

        /// <summary>
        /// Formats the colour's ARGB value as uppercase hex and left-pads it to six digits. Opaque
        /// black 0xFF000000 stays "FF000000", and 0x000000FF becomes "0000FF".
        /// </summary>
        private string FixGradientColor(System.Drawing.Color color)
        {
            string colorValue = color.ToArgb().ToString("X");

            while (colorValue.Length < 6)
            {
                colorValue = "0" + colorValue;
            }

            return colorValue;
        }

        /// <summary>
        /// ColorTranslator.ToHtml gives a name for named colours, such as White, and #RRGGBB
        /// otherwise; alpha is not included.
        /// </summary>
        private string GetHtmlColor(System.Drawing.Color color)
        {
            return System.Drawing.ColorTranslator.ToHtml(color);
        }

        /// <summary>
        /// For each distinct assembly that defines activity types, registers that assembly's
        /// embedded diagram-styles script as an include. It also collects the text of the
        /// assembly's invoke script, which DrawDiagram inlines inside main. Assemblies without a
        /// styles script contribute nothing.
        /// </summary>
        private IEnumerable<string> RegisterDiagramScriptResources()
        {
            List<string> functions = new List<string>();

            foreach (System.Reflection.Assembly  assembly in GetService<IWorkflowDefinitionService>().Factory.GetActivityTypes().Select(type => type.Assembly).Distinct())
            {
                // The invoke script's name also ends with DiagramStylesScript.js, so it is
                // excluded explicitly; otherwise FirstOrDefault could pick the invoke script as
                // the styles include.
                var scriptName = assembly.GetManifestResourceNames()
                    .FirstOrDefault(name => name.EndsWith("DiagramStylesScript.js", StringComparison.OrdinalIgnoreCase)
                        && !name.EndsWith("InvokeDiagramStylesScript.js", StringComparison.OrdinalIgnoreCase));
                var invokeFunction = assembly.GetManifestResourceNames()
                    .FirstOrDefault(name => name.EndsWith("InvokeDiagramStylesScript.js", StringComparison.OrdinalIgnoreCase));

                if (scriptName != null)
                {
                    // The resource name doubles as the include key, and the assembly's first type
                    // serves as the anchor for GetWebResourceUrl.
                    Page.ClientScript.RegisterClientScriptInclude(typeof(Page), scriptName, this.Page.ClientScript.GetWebResourceUrl(assembly.GetTypes().FirstOrDefault(), scriptName));
                    // An assembly that embeds a styles script must also embed an invoke script,
                    // because the invoke resource name is passed to GetManifestResourceStream here
                    // without a check.
                    using (var stream = assembly.GetManifestResourceStream(invokeFunction))
                    using (var sr = new System.IO.StreamReader(stream))
                    {
                        functions.Add(sr.ReadToEnd());
                    }
                }
            }

            return functions;
        }       
    }
}
