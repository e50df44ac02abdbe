/*
 * Builds the related-members grid item: a hidden value, a label whose tooltip shows the value
 * text, and a button that opens the association keys wizard in a modal dialog. Pre-render sets up
 * the dialog only for a set-typed association that has a related entity query and whose declaring
 * type has a query in its container. Otherwise no options are assigned, and the button is enabled
 * only if Options is already set. SetValue ignores the incoming value and stores the current value
 * again.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Data.Modeling.Emit;
using SelleZo.Sequence.Design.ComponentModel;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.UI.Extensions.DataModel;


namespace SelleZo.Sequence.Design.Web.UI.Editors
{
	/// <summary>
	/// Represents the web based user interface type editor used to collect related members.
	/// </summary>
	public class RelatedMembersWebUITypeEditor : SelleZo.Sequence.Design.Web.WebUITypeEditor
	{
		public override object CreateValueControl(ITypeDescriptorContext context)
		{
			return new RelatedMembersPropertyGridItem(context);
		}


		private class RelatedMembersPropertyGridItem : PropertyGridShowModalDialogItem
		{
			public RelatedMembersPropertyGridItem(ITypeDescriptorContext context) : base(context)
			{
			}


			protected override void OnPreRender(EventArgs e)
			{
				EntityAssociationBuilderDescriptor descriptor = this.Instance as EntityAssociationBuilderDescriptor;
				if (descriptor != null)
				{
					// Only Set associations that name a related entity query get the wizard.
					if (descriptor.Association != null && descriptor.Association.TypeKind == Sequence.Data.Modeling.EntityTypeKind.Set && !string.IsNullOrEmpty(descriptor.Association.RelatedEntityQuery))
					{
						Control parent = this.Parent;
						// This default name is kept when neither an ancestor control nor the page
						// implements IEntityModelClient.
						string valueControlName = "__EntityModelBuilder";
						// Walks up to the nearest IEntityModelClient ancestor. If there is none,
						// parent ends up null and the page is checked next.
						while (parent != null)
						{
							if (parent is IEntityModelClient)
								break;
							parent = parent.Parent;
						}
						if (parent is IEntityModelClient)
						{
							valueControlName = ((IEntityModelClient)parent).EntityModelClientName;
						}
						else if (this.Page is IEntityModelClient)
						{
							valueControlName = ((IEntityModelClient)this.Page).EntityModelClientName;
						}
						// Null means no ancestor supplies a data model query, and then the host's
						// ComponentQuery is used instead.
						string componentControlName = null;
						parent = this.Parent;
						while (parent != null)
						{
							if (parent is IEntityModelComponentControl)
							{
								componentControlName = ((IEntityModelComponentControl)parent).DataModelQuery;
								break;
							}
							parent = parent.Parent;
						}
						// Without an IComponentPage no options are assigned here.
						IComponentPage componentPage = this.Page as IComponentPage;
						if (componentPage != null)
						{
							DataSourcesOptions options = new DataSourcesOptions(this, componentControlName ?? componentPage.Host.ComponentQuery);
							Sequence.Data.Modeling.Emit.EntityTypeBuilder entityType = descriptor.Association.DeclaringType;
							// Takes the first query whose element type equals the declaring type's
							// name. If none matches, no options are set.
							EntityQueryBuilder entityQuery = entityType.Container.Queries.FirstOrDefault(q => q.ElementType == entityType.Name);
							if(entityQuery != null)
							{ 
								string queryName = entityQuery.Name;
								options.IsNew = false;
								options.ClientValueControl = valueControlName;
								options.CancelPostBack = false;
								options.QueryName = queryName;
								options.PropertyName = descriptor.Association.Name;
								options.Url = "~/Web/UI/Extensions/DataModel/DefiningAssociationKeysWizard.aspx";
								options.CancelPostBack = false;
								this.Options = options;
							}
						}
					}
				}
				((WebControl)this.Button).Enabled = this.Options != null;
				base.OnPreRender(e);
			}

			protected override void SetValue(object value)
			{
				base.SetValue(GetValue());
			}

			protected override Control CreateValueControl()
			{
				return new HiddenField();
			}

			protected override Control CreateLabelControl()
			{
				return new Label();
			}

			protected override void BindProperty()
			{
				base.BindProperty();
				// The tooltip is set only when Value is a Label, so a HiddenField value gets none.
				Label label = this.Value as Label;
				if (label != null)
				{
					label.ToolTip = GetValueText();
				}
			}
		}
	}
}
