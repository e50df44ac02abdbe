/*
 * Edits the key and display settings of an association on an entity type, using the properties of
 * the related entity as choices. OnPreRender binds those properties to a check box list and to a
 * sorted drop-down with a blank first entry. It then preselects either the association's stored
 * key and display members or, for a new association, the related type's primary keys and display
 * member. SaveTo compares the previous key selection with the new one and keeps one nullable
 * property on the entity type per chosen key field and per display field, each depending on the
 * association, adding or removing such properties as needed. Query names resolve to the local
 * container or, through a query reference, to another data model's container.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling.Design;
using SelleZo.Sequence.Data.Modeling.Emit;
using System.Globalization;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Forms;
using EntityName = SelleZo.Sequence.Data.Modeling.EntityName;

namespace SelleZo.Sequence.Design.Web.UI.Extensions.DataModel
{
    /// <summary>
    /// Summary description for DefiningAssociationKeys.
    /// </summary>
    public class DefiningAssociationKeys : ComponentDesignerView<EntityTypeBuilder>
    {
        /// <summary>
        /// Each item's value is a related property name; the order of the checked items becomes the
        /// order of RelatedKeyMembers.
        /// </summary>
        protected CheckBoxList KeyFieldsCheckBoxList;
        /// <summary>
        /// The blank first item added in OnPreRender means that no display field is chosen.
        /// </summary>
        protected DropDownList displayFieldsDropDown;

        /// <summary>
        /// Gets or sets the current EntityDataModel.
        /// </summary>
        /// <value>The data model.</value>
        public EntityDataModel DataModel
        {
            get;
            set;
        }

        /// <summary>
        /// Query whose entity type supplies the fields offered in both lists.
        /// </summary>
        public string AssociationQueryName
        {
            get { return ViewState.Get<string>("AssociationQueryName"); }
            set { ViewState.Set("AssociationQueryName",value); }
        }

        /// <summary>
        /// Query of the entity that owns the association. It is used to load the stored association
        /// when IsNew is false.
        /// </summary>
        public string QueryName
        {
            get { return ViewState.Get<string>("QueryName"); }
            set { ViewState.Set("QueryName", value); }
        }
        
        /// <summary>
        /// Not kept in view state, so it must be set on every request before OnPreRender or SaveTo
        /// reads its Builder.
        /// </summary>
        public DesigntimeEntityModelFactory EntityModelFactory { get; set; }
      
        /// <summary>
        /// Gets or sets a value indicating whether this instance represents a new property.
        /// </summary>
        public bool IsNew
        {
            // When true, OnPreRender preselects from the related type rather than from the stored
            // association, and SaveTo first clears the association's key and display settings.
            get { return ViewState.Get<bool>("IsNew"); }
            set { ViewState.Set<bool>("IsNew", value); }
        }
        /// <summary>
        /// Name of the association on the owning entity; it is also written as DependsOn on every
        /// property this control generates.
        /// </summary>
        public string PropertyName
        {
            get { return ViewState.Get<string>("PropertyName"); }
            set { ViewState.Set<string>("PropertyName", value); }
        }
        
        private IEntityDataModelService DataModelService
        {
            get
            {
                return GetService<IEntityDataModelService>();
            }
        }
        
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            
            // GetEntityType reads members of the resolved query, so AssociationQueryName has to
            // match a local query or a query reference.
            EntityTypeBuilder etb = this.GetEntityType(AssociationQueryName);
            var entityMembers = GetMembers(etb);

            // Both lists are rebound on every request, and their selections are then set again
            // from the stored or default values below.
            KeyFieldsCheckBoxList.DataSource = entityMembers;
            KeyFieldsCheckBoxList.DataValueField = "Name";
            KeyFieldsCheckBoxList.DataTextField = "Name";
            KeyFieldsCheckBoxList.DataBind();

            displayFieldsDropDown.DataSource = entityMembers.OrderBy(m => m.Name);
            displayFieldsDropDown.DataValueField = "Name";
            displayFieldsDropDown.DataTextField = "Name";
            displayFieldsDropDown.DataBind();
            displayFieldsDropDown.Items.Insert(0, new ListItem("",""));
            
            List<string> keyFields = new List<string>();

            if (!IsNew)
            {
                // Stored keys are split on commas without trimming, so "Id,Code" gives ["Id",
                // "Code"].
                var association = GetEntityType(QueryName).GetAssociation(PropertyName);

                if (association != null)
                {
                    displayFieldsDropDown.TrySetSelectedValue(association.RelatedDisplayMember);
                    if (!string.IsNullOrEmpty(association.RelatedKeyMembers))
                    {
                        keyFields = association.RelatedKeyMembers.Split(',').ToList();
                    }
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(etb.DisplayMember))
                {
                    displayFieldsDropDown.TrySetSelectedValue(etb.DisplayMember);
                }
                // A new association defaults to every primary-key property of the related type.
                keyFields = etb.Properties.Where(p => p.IsPrimaryKey).Select(p => p.Name).ToList();
            }

            var keyItems = KeyFieldsCheckBoxList.Items.OfType<ListItem>();
            foreach (var key in keyFields)
            {
                // Key names that are not among the listed properties are skipped.
                var listItem = keyItems.FirstOrDefault(t => t.Value == key);
                if (listItem != null)
                {
                    listItem.Selected = true;
                }
            }
        }
     
        /// <summary>
        /// Gets the entity container corresponding to the passed in source query name.
        /// </summary>
        /// <param name="queryName">Query name</param>
        /// <param name="sourceQueryName">Outputs the query being retrieved</param>
        /// <returns>Container holding the source query</returns>
        private EntityContainerBuilder GetContainer(string queryName, out string sourceQueryName)
        {
            var dataModel = EntityModelFactory.Builder;

            //first, ensure local
            if (dataModel.Container.GetQuery(queryName) != null)
            {
                sourceQueryName = queryName;
                return dataModel.Container;
            }

            var reference = dataModel.Container.GetQueryReference(queryName);
            if (reference != null)
            {
                // The reference path is converted to an EntityName. Its namespace selects the
                // other data model and its local name is the query's name there.
                var ename = (EntityName)reference.ReferencePath;
                sourceQueryName = ename.LocalName;
                return new DesigntimeEntityModelFactory(DataModelService.GetDataModel(ename.Namespace),
                    this.Host).Builder.Container;
            }

            // When neither lookup succeeds, the result is null and the out name is empty.
            sourceQueryName = string.Empty;
            return null;
        }

        /// <summary>
        /// Gets the assciation source query for the specified association.
        /// </summary>
        /// <param name="queryName">Name of the query</param>
        /// <returns>Query that defines the source of the association</returns>
        private EntityQueryBuilder GetQuery(string queryName)
        {
            string sourceQueryName;
            
            //find the container holding the appropriate query definition
            var container = this.GetContainer(queryName, out sourceQueryName);

            if (container != null)
            {
                // Looks the query up by its name within the container that was found, which is the
                // referenced name for external queries.
                return container.GetQuery(sourceQueryName);
            }

            return null;
        }

        /// <summary>
        /// Gets the entity type of the specified query.
        /// </summary>
        /// <param name="queryName">Name of the query.</param>
        /// <returns>The type defining the association</returns>
        private EntityTypeBuilder GetEntityType(string queryName)
        {
            // The overload below reads the query's Container and ElementType to find the entity
            // type.
            return this.GetEntityType(this.GetQuery(queryName));
        }

        /// <summary>
        /// Gets the entity type corresponding to the given query builder.
        /// </summary>
        /// <param name="queryBuilder">Query builder to retrieve the entity type from.</param>
        /// <returns>Entity type with the schema be defined in the query builder.</returns>
        private EntityTypeBuilder GetEntityType(EntityQueryBuilder queryBuilder)
        {
            return queryBuilder.Container.GetEntity(queryBuilder.ElementType);
        }

        /// <summary>
        /// Gets the members to display.
        /// </summary>
        /// <param name="entityType"></param>
        /// <returns></returns>
        private IEnumerable<EntityPropertyBuilder> GetMembers(EntityTypeBuilder entityType)
        {
            return entityType.Properties;
        }
        
        /// <summary>
        /// Appends a counter until the name collides with no property or association. Suffixes
        /// accumulate: if CustId and CustId1 both exist, the next try is CustId12, not CustId2.
        /// </summary>
        private string GetValidName(EntityTypeBuilder entityType, string name)
        {
            int index = 1;

            while(entityType.GetProperty(name) != null || entityType.GetAssociation(name) != null)
            {
                name = name + index.ToString(CultureInfo.InvariantCulture);
                index++;
            }

            return name;
        }

        /// <summary>
        /// Writes the association's key and display settings into entityType and keeps its
        /// generated dependent properties in step with them. It does nothing when the entity type
        /// is null or has no association named PropertyName.
        /// </summary>
        public override void SaveTo(EntityTypeBuilder entityType)
        {
            if (entityType != null)
            {
                var association = entityType.GetAssociation(PropertyName);

                if (association != null)
                {
                    // For a new association, every dependent property is removed and the four
                    // member strings are cleared, so the steps below treat each checked key as
                    // newly added.
                    if (IsNew)
                    {
                        var propertiesToDelete = Utils.GetDependsProperties(association).ToList();
                        foreach (var prop in propertiesToDelete)
                        {
                            entityType.RemoveProperty(prop.Name);
                        }

                        association.RelatedDisplayMember = string.Empty;
                        association.RelatedKeyMembers = string.Empty;
                        association.KeyMembers = string.Empty;
                        association.DisplayMember = string.Empty;
                    }

                    #region Manage key fields
                    var members = this.GetMembers(this.GetEntityType(AssociationQueryName));
                    
                    // The two old lists are parallel: RelatedKeyMembers[i] is a related field and
                    // KeyMembers[i] is its local property. For example, "Id,Code" pairs with
                    // "CustomerId,CustomerCode".
                    List<string> oldKeyMembers = new List<string>();

                    if (association.RelatedKeyMembers!=null)
                    {
                        oldKeyMembers = association.RelatedKeyMembers.Split(',').ToList();
                    }

                    List<string> oldDisplayKeys = new List<string>();
                    if(association.KeyMembers!=null)
                    {
                        oldDisplayKeys = association.KeyMembers.Split(',').ToList();
                    }
                    
                    // Checked items in the order the list shows them.
                    List<string> newKeyMembers = KeyFieldsCheckBoxList.Items.OfType<ListItem>().Where(item => item.Selected).Select(i => i.Value).ToList();

                    //Delete rows
                    var rowsToDelete = oldKeyMembers.Except(newKeyMembers);
                    // Both sets come from Except, which drops duplicates and compares names with
                    // ordinal case-sensitive equality.
                    var rowsToAdd = newKeyMembers.Except(oldKeyMembers);

                    var props = Utils.GetDependsProperties(association);

                    // For each unchecked key, the local property at the same index in KeyMembers
                    // is removed.
                    foreach (string keyMember in rowsToDelete)
                    {
                        int indexOfOldKey = oldKeyMembers.IndexOf(keyMember);
                        entityType.RemoveProperty(oldDisplayKeys[indexOfOldKey]);
                    }

                    List<string> dependsProperties = new List<string>();

                    // Builds the new KeyMembers in the same order as newKeyMembers, so the two
                    // comma lists stay parallel.
                    foreach (string newKeyMember in newKeyMembers)
                    {
                       
                        if (rowsToAdd.Any(k => k == newKeyMember) ) 
                        {
                            //find the name
                            var keyProp = members.FirstOrDefault(m => m.Name == newKeyMember);

                            if (keyProp != null)
                            {
                                //create the depends on property for the property
                                var propName = GetValidName(entityType, association.Name + newKeyMember);
                                
                                var propType = entityType.DefineProperty(propName);
                                propType.DisplayName = propName;
                                propType.TypeKind = keyProp.TypeKind;
                                propType.DependsOn = PropertyName; 
                                propType.Nullable = true;
                                 
                                dependsProperties.Add(propName);    
                            }
                        }
                        else
                        {
                            // A key that is kept reuses its existing local property, found through
                            // its index in the old lists.
                            int index = oldKeyMembers.IndexOf(newKeyMember);
                            var prop = props.FirstOrDefault(f => f.Name == oldDisplayKeys[index]);
                            dependsProperties.Add(prop.Name);
                        }
                    }

                    // Both lists are stored comma-joined; an empty selection stores empty strings.
                    association.RelatedKeyMembers = string.Join(",", newKeyMembers.ToArray());
                    association.KeyMembers = string.Join(",", dependsProperties.ToArray());

                    #endregion

                    // An empty value means the blank first item was selected.
                    var displayMemberName = displayFieldsDropDown.SelectedValue;

                    if (!string.IsNullOrEmpty(displayMemberName))
                    {
                        // The display field is matched case-insensitively against the related
                        // properties.
                        var keyProp = members.FirstOrDefault(m => m.Name.Equals(displayMemberName,StringComparison.OrdinalIgnoreCase));

                        if (keyProp != null)
                        {
                            association.RelatedDisplayMember = displayMemberName;
                            
                            // A new property is created when none is recorded or the recorded one
                            // no longer exists on the type. Otherwise only its type kind is
                            // updated to match the related field.
                            if (string.IsNullOrEmpty(association.DisplayMember) || entityType.GetProperty(association.DisplayMember) == null
                                )
                            {
                                 
                                var propName = GetValidName(entityType, association.Name + displayMemberName); 
                                //create the depends on property for the property
                                
                                association.DisplayMember = propName;
                                
                                var propType = entityType.DefineProperty(propName);
                                propType.DisplayName = propName;
                                propType.TypeKind = keyProp.TypeKind;
                                propType.DependsOn = PropertyName;
                                propType.Nullable = true;
                            }
                            else
                            {
                                entityType.GetProperty(association.DisplayMember).TypeKind = keyProp.TypeKind;
                            }
                        }
                    }
                    else
                    {
                        //remove disply member property dependency
                        if (!string.IsNullOrEmpty(association.DisplayMember))
                        {
                            entityType.RemoveProperty(association.DisplayMember);
                            association.DisplayMember = string.Empty;
                            association.RelatedDisplayMember = string.Empty;
                        }

                    }
                }
            }
        }
    }
}
