/*
 * Keeps data companions in step with the controls they serve while a form document is edited in
 * the designer. The companions are DataControlExtender components whose TargetControlID names a
 * control, and data source controls named by a control's DataSourceID. On construction the service
 * subscribes to element and component change events, unless the root designer is read-only. When
 * elements are added, it can create BoundControl extenders and data sources, depending on the
 * designer options. Moves and removals run in two phases. The "-ing" handler stores a helper in
 * the event State that snapshots the affected controls, and the "-ed" handler calls Complete to
 * move or delete the companions left behind. ID changes are followed by stashing each control's
 * targeting extenders in its UserData before the change and retargeting them afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Reflection;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.WebControls;
using System.Windows.Forms.Design;
using SelleZo.Sequence.Forms.Design.Utility;
using SelleZo.Sequence.Web.UI;

namespace SelleZo.Sequence.Forms.Design.Services
{
	/// <summary>
	/// One instance serves one designer host; disposing it detaches every handler the constructor
	/// attached.
	/// </summary>
	internal sealed class DataControlExtenderService : IDataControlExtenderService, IDisposable
	{
		/// <summary>
		/// UserData key under which OnComponentChanging parks the extenders targeting a control,
		/// for OnComponentChanged to read back and then remove.
		/// </summary>
		private const string AppliedDataControlExtenderListKey = "SQ_AppliedDataControlExtenderList";

		/// <summary>
		/// Services are resolved once from the host at construction and are also read by the nested
		/// operation helpers through their service reference.
		/// </summary>
		FormDocumentDesigner rootDesigner;
		IDesignerHost designerHost;
		IFormDocumentChangeService elementChangeService;
		IComponentChangeService componentChangeService;
		INameCreationService nameCreationService;
		WebFormsReferenceManager referenceManager;
		IFormDesignerOptionService optionsService;
		IFormDesignerEnvironmentSettings environmentSettings;

		/// <summary>
		/// Read once at construction; ConnectToDataModel resolves this prefix and name through
		/// referenceManager to the type of data source control it creates.
		/// </summary>
		string defaultDataSourceTagPrefix;
		string defaultDataSourceTagName;

		/// <summary>
		/// Set while this service is itself adding elements, so the add, move and remove handlers
		/// that its own edits trigger return early; it is always reset in finally blocks.
		/// </summary>
		bool ignoreChangeServiceEvents;

		internal DataControlExtenderService(IDesignerHost designerHost)
		{
			this.designerHost = designerHost;
			// The direct cast requires the root component's designer to be a FormDocumentDesigner;
			// any other designer type throws here.
			this.rootDesigner = (FormDocumentDesigner)designerHost.GetDesigner(designerHost.RootComponent);

			this.elementChangeService = this.designerHost.GetService<IFormDocumentChangeService>();
			this.componentChangeService = this.designerHost.GetService<IComponentChangeService>();
			this.nameCreationService = this.designerHost.GetService<INameCreationService>();
			this.referenceManager = this.designerHost.GetService<WebFormsReferenceManager>();
			this.optionsService = this.designerHost.GetService<IFormDesignerOptionService>();
			this.environmentSettings = this.designerHost.GetService<IFormDesignerEnvironmentSettings>();

			// Unlike the other services, environment settings are dereferenced immediately, so the
			// host must supply IFormDesignerEnvironmentSettings.
			this.defaultDataSourceTagPrefix = this.environmentSettings.ControlTagPrefix;
			this.defaultDataSourceTagName = this.environmentSettings.DataSourceControlTagName;

			// Handlers are attached only for an editable document that has both change services;
			// otherwise the service still answers the query and action-list methods.
			if (!this.rootDesigner.IsReadOnly && this.elementChangeService != null && this.componentChangeService != null)
			{
				this.elementChangeService.ElementAdded += this.OnElementAdded;

				this.elementChangeService.ElementMoving += this.OnFormElementMoving;
				this.elementChangeService.ElementMoved += this.OnFormElementMoved;

				this.elementChangeService.ElementRemoving += this.OnFormElementRemoving;
				this.elementChangeService.ElementRemoved += this.OnFormElementRemoved;

				this.componentChangeService.ComponentChanging += this.OnComponentChanging;
				this.componentChangeService.ComponentChanged += this.OnComponentChanged;
			}
		}

		/// <summary>
		/// Read live from the option service on every call, so an option change applies to the next
		/// event; false when no option service exists.
		/// </summary>
		internal bool AutoRegisterWithDataManager
		{
			get
			{
				return this.optionsService != null ? this.optionsService.Options.AutoRegisterWithDataManager : false;
			}
		}

		private bool AutoManageDataSource
		{
			get
			{
				return this.optionsService != null ? this.optionsService.Options.AutoManageDataSource : false;
			}
		}

		public bool IsDataControlExtender(IComponent component)
		{
			return component is DataControlExtender;
		}

		/// <summary>
		/// Extenders get no actions. Any other component gets the bound-control list when
		/// BoundControl.IsApplicable accepts it, otherwise the bindable list if eligible, never
		/// both.
		/// </summary>
		public void GetComponentDesignerActions(IComponent component, DesignerActionListCollection actionLists)
		{
			if (!IsDataControlExtender(component))
			{
				if (IsBoundControlApplicable(component))
				{
					actionLists.Add(new SelleZo.Sequence.Web.UI.Design.BoundControlActionList(component, this));
				}
				else
				{
					if(IsBindableControlApplicable(component))
						actionLists.Add(new SelleZo.Sequence.Web.UI.Design.BindableControlActionList(component));
				}
			}
		}

		public bool IsBoundControlApplicable(IComponent component)
		{
			Control control = component as Control;

			return control != null ? BoundControl.IsApplicable(control) : false;
		}

		/// <summary>
		/// A control qualifies only when three things hold: it is not marked non-bindable, its
		/// naming container's designer exposes an entity data source view schema with a non-null
		/// Query, and BindableControl.IsApplicable accepts it. Every other path returns false.
		/// </summary>
		public bool IsBindableControlApplicable(IComponent component)
		{
			Control control = component as Control;

			if (control != null)
			{
				BindableAttribute bindableAttribute = (BindableAttribute)TypeDescriptor.GetAttributes(control)[typeof(BindableAttribute)];
				if (bindableAttribute != null && !bindableAttribute.Bindable)
					return false;

				IDesigner containerDesigner = ControlDesignerHelper.GetNamingContainerDesigner(component);

				if(containerDesigner != null)
				{
					IDataBindingSchemaProvider dataBindingSchemaProvider = containerDesigner as IDataBindingSchemaProvider;
					if (dataBindingSchemaProvider != null)
					{
						SelleZo.Sequence.Web.UI.Design.IEntityDataSourceViewSchema entityDataSourceViewSchema = null;

						// Reading the schema may throw; the exception goes to the debug service
						// when one exists, and the method then falls through to false.
						try
						{

							entityDataSourceViewSchema = dataBindingSchemaProvider.Schema as SelleZo.Sequence.Web.UI.Design.IEntityDataSourceViewSchema;

							if (entityDataSourceViewSchema != null && entityDataSourceViewSchema.Query != null)
							{
								return BindableControl.IsApplicable(control);
							}
						}
						catch (Exception e)
						{
							IComponentDesignerDebugService componentDesignerDebugService = designerHost.GetService<IComponentDesignerDebugService>();
							if (componentDesignerDebugService != null)
							{
								componentDesignerDebugService.Fail(String.Format("ExDataControlExtenderServiceAccessDataSourceViewSchema", e.Message));
							}
						}
					}
				}

			}
			return false;
		}

		/// <summary>
		/// Creates a data source of the configured type, names it through the name creation
		/// service, inserts it before the control and points the control's DataSourceID at it. A
		/// null at any step (no reference manager, non-Control, unresolved type, type that isn't a
		/// DataSourceControl) makes this a no-op.
		/// </summary>
		public void ConnectToDataModel(IComponent component)
		{
			if (this.referenceManager != null)
			{
				Control control = component as Control;

				if (control != null)
				{
					Type dataSourceControlType = this.referenceManager.GetType(this.defaultDataSourceTagPrefix, this.defaultDataSourceTagName);

					if (dataSourceControlType != null)
					{
						DataSourceControl dataSourceControl = Activator.CreateInstance(dataSourceControlType) as DataSourceControl;
						if (dataSourceControl != null)
						{
							// Naming uses the control's site container, so the control must
							// already be sited.
							string ID = CreateName(control.Site.Container, dataSourceControl.GetType());

							dataSourceControl.ID = ID;

							this.rootDesigner.AddControlToDocument(dataSourceControl, control, ControlLocation.Before);

							ChangeDataSourceID(control, ID);
						}
					}
				}
			}
		}

		/// <summary>
		/// Reverses ConnectToDataModel: removes the control's current data source from the document
		/// and clears DataSourceID to an empty string.
		/// </summary>
		public void DisconnectFromDataModel(IComponent component)
		{
			Control control = component as Control;

			if (control != null)
			{
				Control dataControl = ControlDesignerHelper.GetControlDataSource(control) as Control;

				if (dataControl != null)
				{
					this.rootDesigner.RemoveControlFromDocument(dataControl);

					ChangeDataSourceID(control, String.Empty);
				}
			}
		}

		public bool IsDataModelApplicable(IComponent component)
		{
			return component is IEntityDataSource;
		}

		/// <summary>
		/// Adds a BoundControl right after the control unless one already targets its ID. A control
		/// without an ID gets an error through IUIService and is skipped, or
		/// InvalidOperationException is thrown when no UI service is available.
		/// </summary>
		internal void AddBoundControlExtender(ControlDesignerAdapter adapter)
		{
			if (!HasBoundControlExtender(adapter))
			{
				string targetControlID = adapter.Control.ID;

				if (string.IsNullOrEmpty(targetControlID))
				{
					string message = "The control must have an ID in order to register it with the DataManager.";

					IUIService uiService = (IUIService)adapter.DesignerHost.GetService(typeof(IUIService));
					if (uiService != null)
					{
						uiService.ShowError(message);
						return;
					}
					else
					{
						throw new InvalidOperationException(message);
					}
				}

				BoundControl boundControl = new BoundControl();
				boundControl.TargetControlID = targetControlID;

				adapter.RootDesigner.AddControlToDocument(boundControl, adapter.Control, ControlLocation.After);
			}
		}

		/// <summary>
		/// Removes every BoundControl whose TargetControlID equals the control's ID, ignoring case.
		/// Matches are gathered into a list first, so no removal happens while the container's
		/// components are being enumerated.
		/// </summary>
		internal void RemoveBoundControlExtender(ControlDesignerAdapter adapter)
		{
			string controlId = adapter.Control.ID;

			if (!string.IsNullOrEmpty(controlId))
			{
				List<Control> extenders = new List<Control>();

				foreach (IComponent component in adapter.Container.Components)
				{
					if (component is BoundControl)
					{
						BoundControl boundControl = (BoundControl)component;

						if (controlId.Equals(boundControl.TargetControlID, StringComparison.CurrentCultureIgnoreCase))
						{
							extenders.Add(boundControl);
						}
					}
				}

				FormDocumentDesigner rootDesigner = adapter.RootDesigner;

				foreach (Control extender in extenders)
				{
					rootDesigner.RemoveControlFromDocument(extender);
				}
			}
		}

		/// <summary>
		/// True as soon as any BoundControl in the container targets the control's ID, compared
		/// without case; always false for a control with an empty ID.
		/// </summary>
		internal bool HasBoundControlExtender(ControlDesignerAdapter adapter)
		{
			string controlId = adapter.Control.ID;

			if (!string.IsNullOrEmpty(controlId))
			{
				foreach (IComponent component in adapter.Container.Components)
				{
					if (component is BoundControl)
					{
						BoundControl boundControl = (BoundControl)component;

						if (controlId.Equals(boundControl.TargetControlID, StringComparison.CurrentCultureIgnoreCase))
						{
							return true;
						}
					}
				}
			}

			return false;
		}

		private bool IsDataSourceControl(IComponent component)
		{
			return component is IEntityDataSource;
		}

		/// <summary>
		/// Makes two independent passes over the added elements, each guarded by its option and the
		/// re-entry flag. The first gives each applicable control that has an ID a BoundControl
		/// extender. The second connects each applicable data-bound control with an empty
		/// DataSourceID to a new data source. The flag is held during each pass, so elements added
		/// by AddBoundControlExtender or ConnectToDataModel are not processed again. Example:
		/// dropping a grid with both options on yields a BoundControl after it, then a data source
		/// before it.
		/// </summary>
		private void OnElementAdded(object sender, FormDocumentFragmentEventArgs e)
		{
			if (this.AutoRegisterWithDataManager && !this.ignoreChangeServiceEvents)
			{
				try
				{
					this.ignoreChangeServiceEvents = true;

					foreach (IFormElement element in e.Elements)
					{
						if (element.IsControl)
						{
							ControlDesignerAdapter adapter = element.Designer as ControlDesignerAdapter;
							if (adapter != null && this.IsBoundControlApplicable(adapter.Component) && !string.IsNullOrEmpty(adapter.Control.ID))
							{
								this.AddBoundControlExtender(adapter);
							}
						}
					}
				}
				finally
				{
					this.ignoreChangeServiceEvents = false;
				}
			}

			if (this.AutoManageDataSource && !this.ignoreChangeServiceEvents && this.referenceManager != null)
			{
				try
				{
					this.ignoreChangeServiceEvents = true;

					foreach (IFormElement element in e.Elements)
					{
						if (element.IsControl)
						{
							ControlDesignerAdapter adapter = element.Designer as ControlDesignerAdapter;
							if (adapter != null && this.IsBoundControlApplicable(adapter.Component))
							{
								if (ControlDesignerHelper.IsDataBoundControl(adapter.Component))
								{
									IComponent component = adapter.Component;
									if (this.IsBoundControlApplicable(component) && ControlDesignerHelper.IsDataBoundControl(component) && string.IsNullOrEmpty(ControlDesignerHelper.GetControlDataSourceID(component)))
										this.ConnectToDataModel(component);
								}
							}
						}
					}
				}
				finally
				{
					this.ignoreChangeServiceEvents = false;
				}
			}
		}

		/// <summary>
		/// Resolves the source and destination containers from the parent regions of the element's
		/// current document and of the target document; when they share a document the containers
		/// are the same. A same-container move gets a helper that repositions companions
		/// afterwards. A cross-container move gets one that watches components arriving in the
		/// destination. The helper is stored in the event State under the interface type for
		/// OnFormElementMoved.
		/// </summary>
		private void OnFormElementMoving(object sender, FormDocumentFragmentEventArgs e)
		{
			if (this.ignoreChangeServiceEvents)
				return;

			IContainer destinationContainer = rootDesigner.GetContainerFromRegion(e.Document.ParentRegion as DesignerRegionAdapter);
			IContainer sourceContainer = null;

			if (e.Element.Document == e.Document)
			{
				sourceContainer = destinationContainer;
			}
			else
			{
				sourceContainer = rootDesigner.GetContainerFromRegion(e.Element.Document.ParentRegion as DesignerRegionAdapter);
			}

			IFormElementOperationHelper formElementOperationHelper = null;

			if(sourceContainer == destinationContainer)
			{
				formElementOperationHelper = new MoveFormElementOperationHelper(this, e.Element, sourceContainer);
			}
			else
			{
				formElementOperationHelper = new CrossContainerMoveFormElementOperationHelper(this, e.Element, sourceContainer, destinationContainer);
			}

			e.State[typeof(IFormElementOperationHelper)] = formElementOperationHelper;
		}

		private void OnFormElementMoved(object sender, FormDocumentFragmentEventArgs e)
		{
			if (this.ignoreChangeServiceEvents)
				return;

			// The entry is absent when the moving handler returned early, and the cast then yields
			// null, so nothing is completed.
			IFormElementOperationHelper formElementOperationHelper = (IFormElementOperationHelper)e.State[typeof(IFormElementOperationHelper)];

			if(formElementOperationHelper != null)
			{
				formElementOperationHelper.Complete();
			}
		}

		private void OnFormElementRemoving(object sender, FormElementEventArgs e)
		{
			if (this.ignoreChangeServiceEvents)
				return;

			// The helper snapshots the removed content's controls and IDs now, while the element
			// is still in its document and its container can be resolved from the document's
			// region.
			e.State[typeof(IFormElementOperationHelper)] = new RemoveFormElementOperationHelper(this, e.Element, this.rootDesigner.GetContainerFromRegion(e.Element.Document.ParentRegion as DesignerRegionAdapter));
		}

		private void OnFormElementRemoved(object sender, FormElementEventArgs e)
		{
			if (this.ignoreChangeServiceEvents)
				return;

			IFormElementOperationHelper formElementOperationHelper = (IFormElementOperationHelper)e.State[typeof(IFormElementOperationHelper)];

			if (formElementOperationHelper != null)
			{
				formElementOperationHelper.Complete();
			}
		}

		/// <summary>
		/// Runs for an ID change or an unspecified change (null Member). The extenders targeting
		/// the current ID are recorded now, because GetAppliedDataControlExtenderList matches by
		/// control.ID and could no longer find them once the ID has changed. Extenders themselves
		/// are excluded, so ChangeTargetControlID does not feed back here.
		/// </summary>
		private void OnComponentChanging(object sender, ComponentChangingEventArgs e)
		{
			Control control = e.Component as Control;

			if(control != null && !this.IsDataControlExtender(control) && !string.IsNullOrEmpty(control.ID))
			{
				if (e.Member == null || string.Equals(e.Member.Name, "ID", StringComparison.CurrentCultureIgnoreCase))
				{
					ControlDesignerAdapter designerAdapter = ControlDesignerAdapter.GetControlDesignerAdapter(control);

					if (designerAdapter != null)
					{
						List<DataControlExtender> appliedDataControlExtenders = GetAppliedDataControlExtenderList(designerAdapter);

						IDictionary userData = ((IControlDesignerAccessor)control).UserData;

						if (userData != null)
							userData[AppliedDataControlExtenderListKey] = appliedDataControlExtenders;
					}
				}
			}
		}

		/// <summary>
		/// Retargets each extender recorded before the change to the control's new ID. Example:
		/// renaming TextBox1 to Name changes an extender's TargetControlID from TextBox1 to Name.
		/// An empty new ID or an already matching target is left alone. The UserData entry is
		/// removed in finally, so a stale list is never reused by a later change.
		/// </summary>
		private void OnComponentChanged(object sender, ComponentChangedEventArgs e)
		{
			Control control = e.Component as Control;

			if (control != null && !this.IsDataControlExtender(control))
			{
				if (e.Member == null || string.Equals(e.Member.Name, "ID", StringComparison.CurrentCultureIgnoreCase))
				{
					string newID = control.ID;

					IDictionary userData = ((IControlDesignerAccessor)control).UserData;

					if (userData != null)
					{
						List<DataControlExtender> oldAppliedDataControlExtenders = userData[AppliedDataControlExtenderListKey] as List<DataControlExtender>;

						if (oldAppliedDataControlExtenders != null)
						{
							try
							{
								foreach (DataControlExtender extender in oldAppliedDataControlExtenders)
								{
									if (!string.IsNullOrEmpty(newID) && !newID.Equals(extender.TargetControlID, StringComparison.CurrentCultureIgnoreCase))
									{
										ChangeTargetControlID(extender, newID);
									}
								}
							}
							finally
							{
								userData.Remove(AppliedDataControlExtenderListKey);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns an empty list, never null, when the control has no ID or no container.
		/// </summary>
		private List<DataControlExtender> GetAppliedDataControlExtenderList(ControlDesignerAdapter adapter)
		{
			List<DataControlExtender> extenders = new List<DataControlExtender>();

			string controlId = adapter.Control.ID;

			if (!string.IsNullOrEmpty(controlId))
			{
				IContainer container = adapter.Container;
				if (container != null)
				{
					foreach (IComponent component in container.Components)
					{
						if (IsDataControlExtender(component))
						{
							DataControlExtender extender = (DataControlExtender)component;
							if (controlId.Equals(extender.TargetControlID, StringComparison.CurrentCultureIgnoreCase))
							{
								extenders.Add(extender);
							}
						}
					}
				}
			}

			return extenders;
		}

		/// <summary>
		/// Collects the companions of controlID in a container: every extender targeting that ID,
		/// plus, when AutoManageDataSource is on and the control is a DataBoundControl, its data
		/// source if it is an IEntityDataSource. The ID is passed apart from the control so callers
		/// can look up under a pre-rename ID. An empty ID gives an empty list.
		/// </summary>
		private List<ControlDesignerAdapter> GetRelatedControlDesignerAdapters(string controlID, System.Web.UI.Control control, IContainer container)
		{
			List<ControlDesignerAdapter> list = new List<ControlDesignerAdapter>();

			if (!string.IsNullOrEmpty(controlID))
			{
				foreach (IComponent component in container.Components)
				{
					if (IsDataControlExtender(component))
					{
						DataControlExtender extender = (DataControlExtender)component;

						if (controlID.Equals(extender.TargetControlID, StringComparison.CurrentCultureIgnoreCase))
						{
							ControlDesignerAdapter designerAdapter = ControlDesignerAdapter.GetControlDesignerAdapter(extender);

							if (extender != null)
							{
								list.Add(designerAdapter);
							}
						}
					}
				}

				if (this.AutoManageDataSource && control is DataBoundControl)
				{
					string dataSourceID = ((DataBoundControl)control).DataSourceID;

					if (!string.IsNullOrEmpty(dataSourceID))
					{
						// The container is indexed by component name, so this finds the data
						// source only when its site name equals the DataSourceID.
						DataSourceControl dataSourceControl = container.Components[dataSourceID] as DataSourceControl;

						if (dataSourceControl != null && this.IsDataSourceControl(dataSourceControl))
						{
							ControlDesignerAdapter designerAdapter = ControlDesignerAdapter.GetControlDesignerAdapter(dataSourceControl);

							if (dataSourceControl != null)
							{
								list.Add(designerAdapter);
							}
						}
					}
				}
			}

			return list;
		}

		private string CreateName(IContainer container, Type dataType)
		{
			return nameCreationService.CreateName(container, dataType);
		}

		/// <summary>
		/// The change is bracketed by OnComponentChanging and OnComponentChanged with the old and
		/// new values, so the host's change listeners see it. Changed is raised in finally even if
		/// the setter throws.
		/// </summary>
		private void ChangeTargetControlID(DataControlExtender extender, string newID)
		{
			PropertyDescriptor propertyDescriptor = TypeDescriptor.GetProperties(typeof(DataControlExtender))["TargetControlID"];

			if (propertyDescriptor != null)
			{
				string currentId = extender.TargetControlID;

				this.componentChangeService.OnComponentChanging(extender, propertyDescriptor);
				try
				{
					extender.TargetControlID = newID;
				}
				finally
				{
					this.componentChangeService.OnComponentChanged(extender, propertyDescriptor, currentId, newID);
				}
			}
		}

		/// <summary>
		/// Prefers the data-bound designer's DataSourceID setter. Otherwise it sets the property
		/// through its descriptor, and does nothing when the control type has no DataSourceID
		/// property.
		/// </summary>
		private void ChangeDataSourceID(System.Web.UI.Control control, string newDataSourceID)
		{
			ControlDesignerAdapter adapter = ControlDesignerAdapter.GetControlDesignerAdapter(control);

			if (adapter != null)
			{
				System.Web.UI.Design.WebControls.BaseDataBoundControlDesigner dataBoundControlDesigner = adapter.ControlDesigner as System.Web.UI.Design.WebControls.BaseDataBoundControlDesigner;

				if (dataBoundControlDesigner != null)
				{
					dataBoundControlDesigner.DataSourceID = newDataSourceID;
					return;
				}
			}

			PropertyDescriptor propertyDescriptor = TypeDescriptor.GetProperties(control.GetType())["DataSourceID"];

			if (propertyDescriptor != null)
			{
				propertyDescriptor.SetValue(control, newDataSourceID);
			}
		}

		/// <summary>
		/// Depth-first walk over the control adapters in the elements and in their nested region
		/// documents. Regions that are naming containers are not entered, since their controls
		/// belong to a separate ID scope.
		/// </summary>
		private static void VisitControlAdaptersInContainerFromElements(IEnumerable<IFormElement> elements, Action<ControlDesignerAdapter> acceptAction)
		{
			foreach (IFormElement element in elements)
			{
				if (element.IsControl)
				{
					ControlDesignerAdapter control = element.Designer as ControlDesignerAdapter;
					if(control != null)
						VisitControlsAdaptersInContainerFromControl(control, acceptAction);
				}
			}
		}

		private static void VisitControlsAdaptersInContainerFromControl(ControlDesignerAdapter controlAdapter, Action<ControlDesignerAdapter> acceptAction)
		{
			// A parent is visited before any of its nested controls.
			acceptAction(controlAdapter);

			if (controlAdapter.HasRegionAdapters)
			{
				foreach (DesignerRegionAdapter regionAdapter in controlAdapter.RegionAdapters)
				{
					if(regionAdapter.Document != null && !controlAdapter.RegionIsNamingContainer(regionAdapter.Region))
						VisitControlAdaptersInContainerFromElements(regionAdapter.Document.Elements, acceptAction);
				}
			}
		}

		#region IDisposable Implementation

		/// <summary>
		/// Detaching handlers that were never attached, as for a read-only document, has no effect.
		/// </summary>
		void IDisposable.Dispose()
		{
			if (this.elementChangeService != null)
			{
				this.elementChangeService.ElementAdded -= this.OnElementAdded;

				this.elementChangeService.ElementMoving -= this.OnFormElementMoving;
				this.elementChangeService.ElementMoved -= this.OnFormElementMoved;

				this.elementChangeService.ElementRemoving -= this.OnFormElementRemoving;
				this.elementChangeService.ElementRemoved -= this.OnFormElementRemoved;
			}

			if (this.componentChangeService != null)
			{
				this.componentChangeService.ComponentChanging -= this.OnComponentChanging;
				this.componentChangeService.ComponentChanged -= this.OnComponentChanged;
			}
		}

		#endregion

		/// <summary>
		/// Handles a move within one container. The constructor snapshots every control adapter in
		/// the moved content, keyed by designer Id. Complete then moves each companion that was not
		/// itself part of that content next to its control: data sources before it, extenders after
		/// it. Example: moving a grid while its BoundControl stays behind brings the BoundControl
		/// to just after the grid.
		/// </summary>
		private class MoveFormElementOperationHelper : IFormElementOperationHelper
		{
			DataControlExtenderService service;
			IDesignerHost designerHost;
			FormDocumentDesigner rootDesigner;
			IContainer container;

			Dictionary<string, ControlDesignerAdapter> controlDesignerAdapters;

			public MoveFormElementOperationHelper(DataControlExtenderService service, IFormElement element, IContainer container)
			{
				this.service = service;
				this.designerHost = service.designerHost;
				this.rootDesigner = service.rootDesigner;
				this.container = container;

				this.controlDesignerAdapters = new Dictionary<string, ControlDesignerAdapter>();

				VisitControlAdaptersInContainerFromElements(element.Document.GetElementContent(element), this.AcceptControlDesignerAdapter);
			}

			internal void Complete()
			{
				if (this.controlDesignerAdapters.Count > 0)
				{
					foreach (KeyValuePair<string, ControlDesignerAdapter> pair in controlDesignerAdapters)
					{
						List<ControlDesignerAdapter> relatedControlDesignerAdapters = service.GetRelatedControlDesignerAdapters(pair.Value.Control.ID, pair.Value.Control, container);

						if (relatedControlDesignerAdapters != null && relatedControlDesignerAdapters.Count > 0)
						{
							foreach (ControlDesignerAdapter designerAdapter in relatedControlDesignerAdapters)
							{
								// Companions inside the moved content have already travelled with
								// it and keep their position.
								if (!controlDesignerAdapters.ContainsKey(designerAdapter.Id))
								{
									FormElementLocation formElementLocation = FormElementLocation.After;

									if (service.IsDataSourceControl(designerAdapter.Control))
									{
										formElementLocation = FormElementLocation.Before;
									}

									this.rootDesigner.MoveElement(designerAdapter.Id, null, -1, pair.Key, formElementLocation);
								}
							}
						}
					}
				}
			}

			/// <summary>
			/// Dictionary.Add throws if the walk yields the same designer Id twice.
			/// </summary>
			private void AcceptControlDesignerAdapter(ControlDesignerAdapter designerAdapter)
			{
				this.controlDesignerAdapters.Add(designerAdapter.Id, designerAdapter);
			}

			#region IFormElementOperationHelper implementation

			void IFormElementOperationHelper.Complete()
			{
				this.Complete();
			} 

			#endregion
		}

		/// <summary>
		/// Handles a move into another container. The constructor records the IDs of the moved
		/// controls; only when there are any does it listen for ComponentAdded and ElementRename.
		/// Those events collect the controls that arrive in the target and any new-to-old ID
		/// renames. Complete stops listening, then for each arrived control brings its companions
		/// over from the source container and repairs references among the arrived controls that
		/// renames broke.
		/// </summary>
		private class CrossContainerMoveFormElementOperationHelper : IFormElementOperationHelper
		{
			DataControlExtenderService service;
			IDesignerHost designerHost;
			FormDocumentDesigner rootDesigner;
			IContainer sourceContainer;
			IContainer targetContainer;
			/// <summary>
			/// Stays null when no moved control had an ID; Complete then only unsubscribes.
			/// </summary>
			List<System.Web.UI.Control> addedControls;
			/// <summary>
			/// Set by OnSingleComponentAdded during a single companion move, to capture the
			/// component that move produced in the target.
			/// </summary>
			System.Web.UI.Control addedControl;
			List<string> controls;
			/// <summary>
			/// Maps each new ID to the ID it replaced; null until the first rename is seen.
			/// </summary>
			Dictionary<string, string> renamedControlNewToOldIdMap;

			internal CrossContainerMoveFormElementOperationHelper(DataControlExtenderService service, IFormElement element, IContainer sourceContainer, IContainer targetContainer)
			{
				this.service = service;
				this.designerHost = service.designerHost;
				this.rootDesigner = service.rootDesigner;
				this.sourceContainer = sourceContainer;
				this.targetContainer = targetContainer;
				this.controls = new List<string>();

				VisitControlAdaptersInContainerFromElements(element.Document.GetElementContent(element), this.AcceptControlDesignerAdapter);

				if (controls.Count > 0)
				{
					this.addedControls = new List<System.Web.UI.Control>();
					this.renamedControlNewToOldIdMap = null;
					this.service.componentChangeService.ComponentAdded += this.OnComponentAdded;
                    this.service.elementChangeService.ElementRename += this.OnElementRename;
				}
			}

			internal void Complete()
			{
				// Unsubscribing first keeps the companion moves below from appending to
				// addedControls while it is being iterated.
				service.elementChangeService.ElementRename -= this.OnElementRename;
				service.componentChangeService.ComponentAdded -= this.OnComponentAdded;

				if (addedControls != null)
				{
					for (int i = 0; i < addedControls.Count; i++)
					{
						System.Web.UI.Control control = addedControls[i];
						this.MoveRelatedControlsFromSourceContainer(control);
						this.VerifyControlIDInTargetContainer(control);
					}
				}
			}

			/// <summary>
			/// Companions in the source container still refer to the pre-rename ID, so that ID is
			/// used to find them. Each is moved next to the control and the component that appears
			/// is captured. A captured extender is retargeted if the control was renamed, and a
			/// captured data source becomes the control's DataSourceID if its own ID differs.
			/// Example: a grid renamed from Grid1 to Grid2 brings its BoundControl, which then
			/// targets Grid2.
			/// </summary>
			private void MoveRelatedControlsFromSourceContainer(System.Web.UI.Control control)
			{
				string controlID = control.ID;

				if (!string.IsNullOrEmpty(controlID))
				{
					string oldControlID = controlID;

					if (renamedControlNewToOldIdMap != null && renamedControlNewToOldIdMap.ContainsKey(controlID))
					{
						oldControlID = renamedControlNewToOldIdMap[controlID];
					}

					ControlDesignerAdapter controlAdapter = ControlDesignerAdapter.GetControlDesignerAdapter(control);

					List<ControlDesignerAdapter> relatedControlDesignerAdapters = service.GetRelatedControlDesignerAdapters(oldControlID, control, sourceContainer);

					if (controlAdapter != null && relatedControlDesignerAdapters != null && relatedControlDesignerAdapters.Count > 0)
					{
						foreach (ControlDesignerAdapter designerAdapter in relatedControlDesignerAdapters)
						{
							FormElementLocation formElementLocation = FormElementLocation.After;
							if (service.IsDataSourceControl(designerAdapter.Control))
							{
								formElementLocation = FormElementLocation.Before;
							}

							addedControl = null;

							service.componentChangeService.ComponentAdded += this.OnSingleComponentAdded;
							try
							{
								this.rootDesigner.MoveElement(designerAdapter.Id, null, -1, controlAdapter.Id, formElementLocation);
							}
							finally
							{
								service.componentChangeService.ComponentAdded -= this.OnSingleComponentAdded;
							}

							if (addedControl != null)
							{
								if (service.IsDataControlExtender(addedControl))
								{
									if (oldControlID != controlID)
									{
										DataControlExtender extender = (DataControlExtender)addedControl;
										if (!controlID.Equals(extender.TargetControlID, StringComparison.CurrentCultureIgnoreCase))
											service.ChangeTargetControlID((DataControlExtender)addedControl, controlID);
									}
								}
								else if (service.IsDataSourceControl(addedControl))
								{
									// GetRelatedControlDesignerAdapters returns a data source only
									// for a DataBoundControl, which this cast relies on.
									DataBoundControl dataBoundControl = (DataBoundControl)control;
									if (!addedControl.ID.Equals(dataBoundControl.DataSourceID, StringComparison.CurrentCultureIgnoreCase))
									{
										service.ChangeDataSourceID((DataBoundControl)control, addedControl.ID);
									}
								}
							}
						}
					}
				}
			}

			/// <summary>
			/// For a control renamed on arrival, fixes references held by the other controls that
			/// arrived in the same move. Extenders targeting the old ID get the new one. If the
			/// renamed control is a data source, bound controls whose DataSourceID equals the old
			/// ID are repointed. Example: a data source renamed from Data1 to Data2 makes a
			/// co-moved grid's DataSourceID change from Data1 to Data2.
			/// </summary>
			private void VerifyControlIDInTargetContainer(System.Web.UI.Control control)
			{
				if (this.renamedControlNewToOldIdMap != null)
				{
					string newControlID = control.ID;

					if (!string.IsNullOrEmpty(newControlID) && renamedControlNewToOldIdMap.ContainsKey(newControlID))
					{
						string oldControlID = renamedControlNewToOldIdMap[newControlID];

						List<ControlDesignerAdapter> relatedControlDesignerAdapters = service.GetRelatedControlDesignerAdapters(newControlID, control, targetContainer);

						DataSourceControl dataSourceControl = control as DataSourceControl;

						for (int i = 0; i < addedControls.Count; i++)
						{
							System.Web.UI.Control addedControl = addedControls[i];
							if (addedControl != control)
							{
								if (service.IsDataControlExtender(addedControl))
								{
									DataControlExtender dataControlExtender = (DataControlExtender)addedControl;
									if (oldControlID.Equals(dataControlExtender.TargetControlID, StringComparison.CurrentCultureIgnoreCase))
									{
										service.ChangeTargetControlID(dataControlExtender, newControlID);
									}
								}
								else if (dataSourceControl != null)
								{
									DataBoundControl dataBoundControl = addedControl as DataBoundControl;
									if (dataBoundControl != null && !string.IsNullOrEmpty(dataBoundControl.DataSourceID) && oldControlID.Equals(dataBoundControl.DataSourceID, StringComparison.CurrentCultureIgnoreCase))
									{
										service.ChangeDataSourceID(dataBoundControl, newControlID);
									}
								}
							}
						}
					}
				}
			}

			/// <summary>
			/// Controls without an ID are not recorded; if none have one, the constructor attaches
			/// no listeners.
			/// </summary>
			private void AcceptControlDesignerAdapter(ControlDesignerAdapter designerAdapter)
			{
				System.Web.UI.Control control = designerAdapter.Control;
				if (!string.IsNullOrEmpty(control.ID))
					this.controls.Add(control.ID);
			}

			/// <summary>
			/// A later rename to the same new name overwrites the earlier entry; an empty new name
			/// is ignored.
			/// </summary>
			private void OnElementRename(object sender, FormElementRenameEventArgs e)
			{
				if (!string.IsNullOrEmpty(e.NewName))
				{
					if (this.renamedControlNewToOldIdMap == null)
					{
						this.renamedControlNewToOldIdMap = new Dictionary<string, string>();
					}

					this.renamedControlNewToOldIdMap[e.NewName] = e.OldName;
				}
			}

			private void OnComponentAdded(object sender, ComponentEventArgs e)
			{
				System.Web.UI.Control control = e.Component as System.Web.UI.Control;

				if (control != null)
				{
					addedControls.Add(control);
				}
			}

			/// <summary>
			/// Overwritten on every add, so after a move it holds the last control added.
			/// </summary>
			private void OnSingleComponentAdded(object sender, ComponentEventArgs e)
			{
				this.addedControl = e.Component as System.Web.UI.Control;
			}

			#region IFormElementOperationHelper implementation

			void IFormElementOperationHelper.Complete()
			{
				this.Complete();
			} 

			#endregion
		}

		/// <summary>
		/// Handles a removal. The constructor snapshots each removed control in a ControlInfo,
		/// since the IDs are needed after the removal. Complete deletes every companion found for
		/// those IDs that was not itself part of the removed content. Example: deleting a grid also
		/// deletes its BoundControl and, with AutoManageDataSource, its data source.
		/// </summary>
		private class RemoveFormElementOperationHelper : IFormElementOperationHelper
		{
			DataControlExtenderService service;
			IDesignerHost designerHost;
			FormDocumentDesigner rootDesigner;
			IContainer container;

			Dictionary<string, ControlInfo> controlDesignerAdapters;

			public RemoveFormElementOperationHelper(DataControlExtenderService service, IFormElement element, IContainer container)
			{
				this.service = service;
				this.designerHost = service.designerHost;
				this.rootDesigner = service.rootDesigner;
				this.container = container;

				this.controlDesignerAdapters = new Dictionary<string, ControlInfo>();

				VisitControlAdaptersInContainerFromElements(element.Document.GetElementContent(element), this.AcceptControlDesignerAdapter);
			}

			internal void Complete()
			{
				if (this.controlDesignerAdapters.Count > 0)
				{
					foreach (KeyValuePair<string, ControlInfo> pair in controlDesignerAdapters)
					{
						List<ControlDesignerAdapter> relatedControlDesignerAdapters = service.GetRelatedControlDesignerAdapters(pair.Value.ControlID, pair.Value.Control, container);

						if (relatedControlDesignerAdapters != null && relatedControlDesignerAdapters.Count > 0)
						{
							foreach (ControlDesignerAdapter designerAdapter in relatedControlDesignerAdapters)
							{
								if (!controlDesignerAdapters.ContainsKey(designerAdapter.Id))
								{
									this.rootDesigner.RemoveElementFromDocument(designerAdapter.Id);
								}
							}
						}
					}
				}
			}

			private void AcceptControlDesignerAdapter(ControlDesignerAdapter designerAdapter)
			{
				this.controlDesignerAdapters.Add(designerAdapter.Id, new ControlInfo(designerAdapter));
			}

			#region IFormElementOperationHelper Members

			void IFormElementOperationHelper.Complete()
			{
				this.Complete();
			}

			#endregion
		}

		/// <summary>
		/// Holds the control, its ID and the designer Id as they were when the snapshot was taken,
		/// so Complete matches on the pre-removal values.
		/// </summary>
		private class ControlInfo
		{
			private ControlDesignerAdapter designerAdapter;
			private Control control;
			private string controlID;
			private string designerId;

			internal ControlInfo(ControlDesignerAdapter designerAdapter)
			{
				this.designerAdapter = designerAdapter;
				this.control = designerAdapter.Control;
				this.controlID = designerAdapter.Control.ID;
				this.designerId = designerAdapter.Id;
			}

			internal ControlDesignerAdapter DesignerAdapter
			{
				get
				{
					return this.designerAdapter;
				}
			}

			internal Control Control
			{
				get
				{
					return this.control;
				}
			}

			internal string ControlID
			{
				get
				{
					return this.controlID;
				}
			}

			internal string DesignerId
			{
				get
				{
					return this.designerId;
				}
			}
		}

		/// <summary>
		/// Two-phase contract: created in the "-ing" handler, and Complete is called from the
		/// matching "-ed" handler.
		/// </summary>
		interface IFormElementOperationHelper
		{
			void Complete();
		}
	}
}
