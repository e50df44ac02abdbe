/*
 * Builds a lazy virtual directory tree for form files. The root yields one directory per workflow
 * space from the engine's definition service. Each space yields one directory per workflow, plus
 * an extra entry for its active workflow. The root also maps a form view template to an .ascx
 * path. The iterators run their lookups again on every enumeration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using SelleZo.Sequence.Forms.Core;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Web.Hosting;

namespace SelleZo.Sequence.Forms.Web.Hosting {
	internal sealed class WorkflowSpaceVirtualDirectory : FormVirtualDirectory {
		private WorkflowSpace workflowSpace;

		internal WorkflowSpaceVirtualDirectory( WorkflowSpace workflowSpace, String virtualPath ) : base( virtualPath ) {
			this.workflowSpace = workflowSpace;
		}

		/// <summary>
		/// The active workflow is yielded first, under the escaped name "{active}", ahead of the
		/// one entry per workflow name. With no active workflow, only the per-name entries appear.
		/// </summary>
		protected override IEnumerable<FormVirtualDirectory> VirtualDirectories {
			get {
				Workflow activeWorkflow = workflowSpace.ActiveWorkflow;

				if ( activeWorkflow != null ) {
					yield return new WorkflowVirtualDirectory( activeWorkflow, VirtualPathUtilityEx.Combine( VirtualPath,
						VirtualPathUtilityEx.EscapeName( "{active}" ) ) );
				}

				foreach ( Workflow workflow in workflowSpace.Workflows ) {
					yield return new WorkflowVirtualDirectory( workflow, VirtualPathUtilityEx.Combine( VirtualPath,
						VirtualPathUtilityEx.EscapeName( workflow.Name ) ) );
				}
			}
		}
	}

	internal sealed class WorkflowRootVirtualDirectory : FormVirtualDirectory {
		internal WorkflowRootVirtualDirectory( String virtualPath ) : base( virtualPath ) { }

		protected override IEnumerable<FormVirtualDirectory> VirtualDirectories {
			get {
				// If there is no engine or no definition service, the sequence is empty and no
				// exception is thrown.
				IWorkflowEngine workflowEngine = WorkflowRuntime.Engine;

				if ( workflowEngine != null ) {
					IWorkflowDefinitionService definitionService = workflowEngine.GetService<IWorkflowDefinitionService>();

					if ( definitionService != null ) {
						foreach ( WorkflowSpace workflowSpace in definitionService.WorkflowSpaces ) {
							yield return new WorkflowSpaceVirtualDirectory( workflowSpace, VirtualPathUtilityEx.Combine(
								VirtualPath, VirtualPathUtilityEx.EscapeName( workflowSpace.Name ) ) );
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns null unless the template's FormTemplate belongs to a Form that is an Activity.
		/// For example, space "S", workflow "W", activity "A" and template "Main" give
		/// "S/W/A/Main.ascx", which is combined with the absolute form of VirtualPath. Each name
		/// segment is escaped separately before being joined with "/".
		/// </summary>
		protected internal override string GetFileVirtualPath( IFormViewTemplate template ) {
			if ( template.FormTemplate != null && template.FormTemplate.Form is Activity ) {
				Activity activity = (Activity)template.FormTemplate.Form;
				StringBuilder sb = new StringBuilder();

				sb.Append( VirtualPathUtilityEx.EscapeName( activity.Workflow.Space.Name ) );
				sb.Append( "/" );
				sb.Append( VirtualPathUtilityEx.EscapeName( activity.Workflow.Name ) );
				sb.Append( "/" );
				sb.Append( VirtualPathUtilityEx.EscapeName( activity.Name ) );
				sb.Append( "/" );
				sb.Append( VirtualPathUtilityEx.EscapeName( template.Name ) );
				sb.Append( ".ascx" );

				return VirtualPathUtilityEx.Combine( VirtualPathUtilityEx.ToAbsolute( VirtualPath ),
					sb.ToString() );
			}

			return null;
		}
	}
}
