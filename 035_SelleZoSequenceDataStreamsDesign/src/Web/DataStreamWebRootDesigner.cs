/*
 * Root designer for DataStream elements whose edit context wraps the designer's current component
 * rather than loading a separate copy.
 */
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Design.Web.WebControls;
using SelleZo.Sequence.Web.Services;
using SelleZo.Sequence.DataStreams.Design.Web;
using System;

namespace SelleZo.Sequence.DataStreams.Design.Web
{
	public sealed class DataStreamWebRootDesigner : SelleZo.Sequence.Design.Web.WorkflowElementWebRootDesigner<DataStream>
	{
		public override IComponentEditContext RequestEditContext(out DataStream component)
		{			
			var tempDataStream = this.Component;
			// The out value and the context refer to the same DataStream instance, so edits made
			// through either are seen by both.
			component = tempDataStream; //out

			return new DataStreamSessionEditContext(tempDataStream);
		}

		private class DataStreamSessionEditContext : IComponentEditContext
		{
			private readonly DataStream dataStream;

			public DataStreamSessionEditContext(DataStream dataStream)
			{
				this.dataStream = dataStream;
			}

			public object Component
			{
				get
				{
					return this.dataStream;
				}
			}

			public ComponentSubmitChangesOptions SubmitChangesOptions
			{
				get
				{
					return new ComponentSubmitChangesOptions { ApplyDefinitionChanges = true };
				}
			}

			/// <summary>
			/// Changes are always reported and SubmitChanges does nothing here, while the options
			/// ask for definition changes to be applied.
			/// </summary>
			public bool HasChanges
			{
				get { return true; }
			}			

			public void SubmitChanges()
			{				
			}

			public event EventHandler Disposing;

			/// <summary>
			/// Dispose only raises Disposing, once per call; the wrapped data stream is left as it
			/// is.
			/// </summary>
			public void Dispose()
			{
				OnDisposing();
			}

			private void OnDisposing()
			{
				if (Disposing != null)
				{
					this.Disposing(this, EventArgs.Empty);
				}
			}
		}
	}
}
