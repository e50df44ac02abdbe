/*
 * Defines the Entity Framework entity classes for solutions, solution types, workflows, workflow
 * diagrams and their elements, workflow extension types and workflow spaces. Each class derives
 * from EntityBase and keeps one private field per scalar property; setters call
 * ReportPropertyChanging before the write and ReportPropertyChanged after it, so change tracking
 * sees both the old and the new value. Navigation properties keep no state of their own: they ask
 * the RelationshipManager for a related reference or collection by relationship name and role, so
 * a space's workflows and a workflow's activities, links, forms and diagrams are held by the
 * object context. Properties strings are delegated to EntityBase's extended-property methods.
 */
using System;
using System.Data.Common;
using System.Data.Objects.DataClasses;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using System.Xml.Serialization;

using SelleZo.Sequence.Entities;

namespace SelleZo.Sequence.Data.Entities
{
  /// <summary>
  /// Class for representing Conceptual Entity Type SolutionData
  /// </summary>
  [Serializable]
  [DataContract]
  [EdmEntityType(NamespaceName = "SelleZo.Sequence.Data.Entities", Name = "SolutionData")]
  internal sealed class SolutionData : EntityBase
  {
    /// <summary>
    /// Property for representing Structural Property Id on conceptual level
    /// </summary>
    private global::System.Guid id;
   
    /// <summary>
    /// This Property is part of the Entity Key. In order to change the value, you have to remove the referencing object from its parent object's corresponding Collection first.
    /// </summary>
    [DataMember]
    [EdmScalarProperty(EntityKeyProperty = true, IsNullable = false)]
    internal global::System.Guid Id
    {
      get
      {
        return this.id;
      }
      // Unlike the other scalar setters, key setters do not compare old and new values, so
      // assigning the same Guid still raises both change notifications.
      set
      {
        this.ReportPropertyChanging("Id");
        this.id = value;
        this.ReportPropertyChanged("Id");
      }
    }

    /// <summary>
    /// Scalar property Name
    /// </summary>
    private string name;
   
    /// <summary>
    /// The attribute marks Name as not nullable in the model, but the setter itself does not reject
    /// null.
    /// </summary>
    [DataMember]
    [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
    internal string Name
    {
      get
      {
        return this.name;
      }
      set
      {
        // String != compares contents, so assigning an equal string, or null over null, reports
        // nothing; assigning "B" over "A" reports Name as changing and then changed.
        if (this.name != value)
        {
          this.ReportPropertyChanging("Name");
          this.name = value;
          this.ReportPropertyChanged("Name");
        }
      }
    }

    /// <summary>
    /// Scalar property CreatedAt
    /// </summary>
    private global::System.DateTime createdAt;
   
    [DataMember]
    [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
    internal global::System.DateTime CreatedAt
    {
      get
      {
        return this.createdAt;
      }
      set
      {
        // DateTime equality compares ticks and ignores Kind, so a UTC value and a local value with
        // the same ticks count as equal, and the stored value and its Kind stay as they were.
        if (this.createdAt != value)
        {
          this.ReportPropertyChanging("CreatedAt");
          this.createdAt = value;
          this.ReportPropertyChanged("CreatedAt");
        }
      }
    }

    /// <summary>
    /// Scalar property CreatedById
    /// </summary>
    private int createdById;
   
    [DataMember]
    [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
    internal int CreatedById
    {
      get
      {
        return this.createdById;
      }
      set
      {
        if (this.createdById != value)
        {
          this.ReportPropertyChanging("CreatedById");
          this.createdById = value;
          this.ReportPropertyChanged("CreatedById");
        }
      }
    }

    /// <summary>
    /// Scalar property UpdatedAt
    /// </summary>
    private global::System.Nullable<global::System.DateTime> updatedAt;
   
    [DataMember]
    [EdmScalarProperty(EntityKeyProperty = false, IsNullable = true)]
    internal global::System.Nullable<global::System.DateTime> UpdatedAt
    {
      get
      {
        return this.updatedAt;
      }
      set
      {
        // Lifted comparison on Nullable: null over null is equal and reports nothing, while null
        // over a date, or a date over null, is unequal and reports a change.
        if (this.updatedAt != value)
        {
          this.ReportPropertyChanging("UpdatedAt");
          this.updatedAt = value;
          this.ReportPropertyChanged("UpdatedAt");
        }
      }
    }

    /// <summary>
    /// Scalar property UpdatedById
    /// </summary>
    private global::System.Nullable<int> updatedById;
   
    [DataMember]
    [EdmScalarProperty(EntityKeyProperty = false, IsNullable = true)]
    internal global::System.Nullable<int> UpdatedById
    {
      get
      {
        return this.updatedById;
      }
      set
      {
        if (this.updatedById != value)
        {
          this.ReportPropertyChanging("UpdatedById");
          this.updatedById = value;
          this.ReportPropertyChanged("UpdatedById");
        }
      }
    }

    /// <summary>
    /// Properties has no field of its own; its value is kept by EntityBase and read and written
    /// through GetExtendedProperties and SetExtendedProperties, while EdmScalarProperty still maps
    /// it as a model property.
    /// </summary>
    [DataMember]
    [EdmScalarProperty]
    internal string Properties
    {
      get { return this.GetExtendedProperties(); }
      set { this.SetExtendedProperties(value); }
    }

    /// <summary>
    /// Returns the name of the Properties property above; each class here that declares Properties
    /// overrides it with the same text.
    /// </summary>
    protected override string ExtendedPropertyName { get { return "Properties"; } }
  }

  /// <summary>
  /// None of SolutionType's own properties carries DataMember, so DataContract serialization writes
  /// neither TypeId nor TypeName, although both are mapped for the Entity Framework.
  /// </summary>
  [Serializable]
  [DataContract]
  [EdmEntityType(NamespaceName = "SelleZo.Sequence.Data.Entities", Name = "SolutionType")]
  internal sealed class SolutionType : EntityBase
  {
    private global::System.Guid typeId;
   
    [EdmScalarProperty(EntityKeyProperty = true, IsNullable = false)]
    internal global::System.Guid TypeId
    {
      get
      {
        return this.typeId;
      }
      set
      {
        this.ReportPropertyChanging("TypeId");
        this.typeId = value;
        this.ReportPropertyChanged("TypeId");
      }
    }

    private string typeName;
   
    [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
    internal string TypeName
    {
      get
      {
        return this.typeName;
      }
      set
      {
        if (this.typeName != value)
        {
          this.ReportPropertyChanging("TypeName");
          this.typeName = value;
          this.ReportPropertyChanged("TypeName");
        }
      }
    }
  }

  /// <summary>
  /// Class for representing Conceptual Entity Type WorkflowData
  /// </summary>
  [Serializable]
  [DataContract(Name = "Workflow", Namespace = "http://schemas.sellezo.com/products/sequence/2008/55")]
  [EdmEntityType(NamespaceName = "SelleZo.Sequence.Data.Entities", Name = "WorkflowData")]
  internal sealed class WorkflowData : EntityBase
  {
    /// <summary>
    /// Property for representing Structural Property Id on conceptual level
    /// </summary>
    private global::System.Guid id;
   
    /// <summary>
    /// This Property is part of the Entity Key. In order to change the value, you have to remove the referencing object from its parent object's corresponding Collection first.
    /// </summary>
    [DataMember]
    [EdmScalarProperty(EntityKeyProperty = true, IsNullable = false)]
    internal global::System.Guid Id
    {
      get
      {
        return this.id;
      }
      set
      {
        this.ReportPropertyChanging("Id");
        this.id = value;
        this.ReportPropertyChanged("Id");
      }
    }

    /// <summary>
    /// Scalar property OldId
    /// </summary>
    private int oldId;
   
    /// <summary>
    /// OldId leaves EntityKeyProperty and IsNullable at the attribute's defaults, and its setter
    /// raises notifications without comparing, as the key setters do.
    /// </summary>
    [DataMember]
    [EdmScalarProperty]
    internal int OldId
    {
      get
      {
        return this.oldId;
      }
      set
      {
        this.ReportPropertyChanging("OldId");
        this.oldId = value;
        this.ReportPropertyChanged("OldId");
      }
    }

    /// <summary>
    /// Scalar property Name
    /// </summary>
    private string name;
   
    [DataMember]
    [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
    internal string Name
    {
      get
      {
        return this.name;
      }
      set
      {
        if (this.name != value)
        {
          this.ReportPropertyChanging("Name");
          this.name = value;
          this.ReportPropertyChanged("Name");
        }
      }
    }

    /// <summary>
    /// Scalar property Alias
    /// </summary>
    private string alias;
   
    [DataMember]
    [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
    internal string Alias
    {
      // The getter falls back to Name while no alias is stored: with name "Approval" and alias
      // null it returns "Approval". Serialization and other readers of the property therefore see
      // a value even when the field is null.
      get
      {
        return this.alias ?? this.name;
      }
      set
      {
        // The comparison is against the stored field, not the fallback, so setting Alias to the
        // current Name while the field is null counts as a change and stores that text.
        if (this.alias != value)
        {
          this.ReportPropertyChanging("Alias");
          this.alias = value;
          this.ReportPropertyChanged("Alias");
        }
      }
    }

    /// <summary>
    /// Scalar property Description
    /// </summary>
    private string description;
   
    [DataMember]
    [EdmScalarProperty(EntityKeyProperty = false, IsNullable = true)]
    internal string Description
    {
      get
      {
        return this.description;
      }
      set
      {
        if (this.description != value)
        {
          this.ReportPropertyChanging("Description");
          this.description = value;
          this.ReportPropertyChanged("Description");
        }
      }
    }

    /// <summary>
    /// Scalar property Visibility
    /// </summary>
    private byte visibility;
   
    [DataMember]
    [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
    internal byte Visibility
    {
      get
      {
        return this.visibility;
      }
      set
      {
        // Visibility is a raw byte and the setter checks no range, so any value from 0 to 255 is
        // stored.
        if (this.visibility != value)
        {
          this.ReportPropertyChanging("Visibility");
          this.visibility = value;
          this.ReportPropertyChanged("Visibility");
        }
      }
    }

    /// <summary>
    /// Scalar property IsActive
    /// </summary>
    private bool isActive;
   
    [DataMember]
    [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
    internal bool IsActive
    {
      get
      {
        return this.isActive;
      }
      set
      {
        if (this.isActive != value)
        {
          this.ReportPropertyChanging("IsActive");
          this.isActive = value;
          this.ReportPropertyChanged("IsActive");
        }
      }
    }

    /// <summary>
    /// Same delegation to EntityBase as SolutionData.Properties.
    /// </summary>
    [DataMember]
    [EdmScalarProperty]
    internal string Properties
    {
      get { return this.GetExtendedProperties(); }
      set { this.SetExtendedProperties(value); }
    }

    protected override string ExtendedPropertyName { get { return "Properties"; } }

    /// <summary>
    /// Scalar property CreatedAt
    /// </summary>
    private global::System.DateTime createdAt;
   
    [DataMember]
    [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
    internal global::System.DateTime CreatedAt
    {
      get
      {
        return this.createdAt;
      }
      set
      {
        if (this.createdAt != value)
        {
          this.ReportPropertyChanging("CreatedAt");
          this.createdAt = value;
          this.ReportPropertyChanged("CreatedAt");
        }
      }
    }

    /// <summary>
    /// Scalar property CreatedById
    /// </summary>
    private int createdById;
   
    [DataMember]
    [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
    internal int CreatedById
    {
      get
      {
        return this.createdById;
      }
      set
      {
        if (this.createdById != value)
        {
          this.ReportPropertyChanging("CreatedById");
          this.createdById = value;
          this.ReportPropertyChanged("CreatedById");
        }
      }
    }

    /// <summary>
    /// Scalar property UpdatedAt
    /// </summary>
    private global::System.Nullable<global::System.DateTime> updatedAt;
   
    [DataMember]
    [EdmScalarProperty(EntityKeyProperty = false, IsNullable = true)]
    internal global::System.Nullable<global::System.DateTime> UpdatedAt
    {
      get
      {
        return this.updatedAt;
      }
      set
      {
        if (this.updatedAt != value)
        {
          this.ReportPropertyChanging("UpdatedAt");
          this.updatedAt = value;
          this.ReportPropertyChanged("UpdatedAt");
        }
      }
    }

    /// <summary>
    /// Scalar property UpdatedById
    /// </summary>
    private global::System.Nullable<int> updatedById;
   
    [DataMember]
    [EdmScalarProperty(EntityKeyProperty = false, IsNullable = true)]
    internal global::System.Nullable<int> UpdatedById
    {
      get
      {
        return this.updatedById;
      }
      set
      {
        if (this.updatedById != value)
        {
          this.ReportPropertyChanging("UpdatedById");
          this.updatedById = value;
          this.ReportPropertyChanged("UpdatedById");
        }
      }
    }

    /// <summary>
    /// Navigation properties carry SoapIgnore and XmlIgnore and no DataMember, so XML, SOAP and
    /// DataContract serialization all leave the related entities out.
    /// </summary>
    [SoapIgnore]
    [XmlIgnore]
    [EdmRelationshipNavigationProperty("SelleZo.Sequence.Data.Entities", "WorkflowSpaceWorkflows", "WorkflowSpaces")]
    internal WorkflowSpaceData WorkflowSpace
    {
      get
      {
        // The EntityReference's Value is null when no workflow space is related or the reference
        // has not been loaded into the context.
        return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<WorkflowSpaceData>("SelleZo.Sequence.Data.Entities.WorkflowSpaceWorkflows", "WorkflowSpaces").Value;
      }
      // Assigning a space relates this workflow to it and drops any earlier space; assigning null
      // removes the relationship.
      set
      {
        ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<WorkflowSpaceData>("SelleZo.Sequence.Data.Entities.WorkflowSpaceWorkflows", "WorkflowSpaces").Value = value;
      }
    }

    [SoapIgnore]
    [XmlIgnore]
    [EdmRelationshipNavigationProperty("SelleZo.Sequence.Data.Entities", "WorkflowActivities", "Activities")]
    internal EntityCollection<ActivityData> Activities
    {
      // Returns the EntityCollection the relationship manager keeps for this end; adding an
      // ActivityData to it relates that activity to this workflow, and it holds only activities
      // already loaded or attached.
      get
      {
        return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<ActivityData>("SelleZo.Sequence.Data.Entities.WorkflowActivities", "Activities");
      }
    }

    [SoapIgnore]
    [XmlIgnore]
    [EdmRelationshipNavigationProperty("SelleZo.Sequence.Data.Entities", "WorkflowLinks", "Links")]
    internal EntityCollection<LinkData> Links
    {
      get
      {
        return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<LinkData>("SelleZo.Sequence.Data.Entities.WorkflowLinks", "Links");
      }
    }

    [SoapIgnore]
    [XmlIgnore]
    [EdmRelationshipNavigationProperty("SelleZo.Sequence.Data.Entities", "WorkflowForms", "Forms")]
    internal EntityCollection<FormData> Forms
    {
      get
      {
        return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<FormData>("SelleZo.Sequence.Data.Entities.WorkflowForms", "Forms");
      }
      // Forms is the only collection here with a setter. A null value is ignored and leaves the
      // current collection in place; any other value is handed to InitializeRelatedCollection to
      // serve as this end of WorkflowForms.
      set
      {
        if ((value != null))
        {
          ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<FormData>("SelleZo.Sequence.Data.Entities.WorkflowForms", "Forms", value);
        }
      }
    }

    /// <summary>
    /// Named Diagrams, but it navigates the WorkflowWorkflowDiagrams relationship to its
    /// "WorkflowDiagrams" role.
    /// </summary>
    [SoapIgnore]
    [XmlIgnore]
    [EdmRelationshipNavigationProperty("SelleZo.Sequence.Data.Entities", "WorkflowWorkflowDiagrams", "WorkflowDiagrams")]
    internal EntityCollection<WorkflowDiagramData> Diagrams
    {
      get
      {
        return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<WorkflowDiagramData>("SelleZo.Sequence.Data.Entities.WorkflowWorkflowDiagrams", "WorkflowDiagrams");
      }
    }

    /// <summary>
    /// Answers "Id" straight from the field; any other name, including another casing such as "id",
    /// goes to EntityBase.GetGuid, because switch compares strings exactly.
    /// </summary>
    public override Guid GetGuid(string propertyName)
    {
      switch (propertyName)
      {
        case "Id":
          return this.id;
      }

      return base.GetGuid(propertyName);
    }

    /// <summary>
    /// Only "Name" is answered here, from the name field. "Alias" is not matched, so Alias's
    /// fallback to Name does not apply through this method; that name and all others go to
    /// EntityBase.GetString.
    /// </summary>
    public override string GetString(string propertyName)
    {
      switch (propertyName)
      {
        case "Name":
          return this.name;
      }

      return base.GetString(propertyName);
    }
  }
  /// <summary>
  /// Class for representing Conceptual Entity Type WorkflowDiagramData
  /// </summary>
  [Serializable]
  [DataContract]
  [EdmEntityType(NamespaceName = "SelleZo.Sequence.Data.Entities", Name = "WorkflowDiagramData")]
  internal sealed class WorkflowDiagramData : EntityBase
  {
    /// <summary>
    /// Property for representing Structural Property Id on conceptual level
    /// </summary>
    private global::System.Guid id;
   
    /// <summary>
    /// This Property is part of the Entity Key. In order to change the value, you have to remove the referencing object from its parent object's corresponding Collection first.
    /// </summary>
    [DataMember]
    [EdmScalarProperty(EntityKeyProperty = true, IsNullable = false)]
    internal global::System.Guid Id
    {
      get
      {
        return this.id;
      }
      set
      {
        this.ReportPropertyChanging("Id");
        this.id = value;
        this.ReportPropertyChanged("Id");
      }
    }

    /// <summary>
    /// Scalar property Type
    /// </summary>
    private byte type;
   
    [DataMember]
    [EdmScalarProperty]
    internal byte Type
    {
      get
      {
        return this.type;
      }
      // This Type setter does not compare, so every assignment raises notifications, while
      // WorkflowDiagramElementData.Type reports only real changes.
      set
      {
        this.ReportPropertyChanging("Type");
        this.type = value;
        this.ReportPropertyChanged("Type");
      }
    }

    [DataMember]
    [EdmScalarProperty]
    internal string Properties
    {
      get { return this.GetExtendedProperties(); }
      set { this.SetExtendedProperties(value); }
    }

    protected override string ExtendedPropertyName { get { return "Properties"; } }

    [SoapIgnore]
    [XmlIgnore]
    [EdmRelationshipNavigationProperty("SelleZo.Sequence.Data.Entities", "WorkflowWorkflowDiagrams", "Workflows")]
    internal WorkflowData Workflow
    {
      get
      {
        // Same reference pattern as WorkflowData.WorkflowSpace: null when no workflow is related
        // or the reference is not loaded.
        return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<WorkflowData>("SelleZo.Sequence.Data.Entities.WorkflowWorkflowDiagrams", "Workflows").Value;
      }
      // Setting the diagram's workflow also places the diagram in that workflow's Diagrams
      // collection, since both properties read the same WorkflowWorkflowDiagrams relationship.
      set
      {
        ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<WorkflowData>("SelleZo.Sequence.Data.Entities.WorkflowWorkflowDiagrams", "Workflows").Value = value;
      }
    }

    [SoapIgnore]
    [XmlIgnore]
    [EdmRelationshipNavigationProperty("SelleZo.Sequence.Data.Entities", "WorkflowDiagramWorkflowDiagramElements", "WorkflowDiagramElements")]
    internal EntityCollection<WorkflowDiagramElementData> WorkflowDiagramElements
    {
      get
      {
        // The relationship is named here without the namespace prefix. The other navigation
        // properties in this file pass the full name, for example
        // "SelleZo.Sequence.Data.Entities.WorkflowWorkflowDiagrams".
        return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<WorkflowDiagramElementData>("WorkflowDiagramWorkflowDiagramElements", "WorkflowDiagramElements");
      }
    }
  }

  /// <summary>
  /// Class for representing Conceptual Entity Type WorkflowDiagramElementData
  /// </summary>
  [Serializable]
  [DataContract]
  [EdmEntityType(NamespaceName = "SelleZo.Sequence.Data.Entities", Name = "WorkflowDiagramElementData")]
  internal sealed class WorkflowDiagramElementData : EntityBase
  {
    /// <summary>
    /// Property for representing Structural Property Id on conceptual level
    /// </summary>
    private global::System.Guid id;
   
    /// <summary>
    /// This Property is part of the Entity Key. In order to change the value, you have to remove the referencing object from its parent object's corresponding Collection first.
    /// </summary>
    [DataMember]
    [EdmScalarProperty(EntityKeyProperty = true, IsNullable = false)]
    internal global::System.Guid Id
    {
      get
      {
        return this.id;
      }
      set
      {
        this.ReportPropertyChanging("Id");
        this.id = value;
        this.ReportPropertyChanged("Id");
      }
    }

    /// <summary>
    /// Scalar property Type
    /// </summary>
    private byte type;
   
    [DataMember]
    [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
    internal byte Type
    {
      get
      {
        return this.type;
      }
      set
      {
        // Reports a change only when the byte differs; assigning 3 over 3 does nothing.
        if (this.type != value)
        {
          this.ReportPropertyChanging("Type");
          this.type = value;
          this.ReportPropertyChanged("Type");
        }
      }
    }

    [DataMember]
    [EdmScalarProperty]
    internal string Properties
    {
      get { return this.GetExtendedProperties(); }
      set { this.SetExtendedProperties(value); }
    }

    protected override string ExtendedPropertyName { get { return "Properties"; } }

    [SoapIgnore]
    [XmlIgnore]
    [EdmRelationshipNavigationProperty("SelleZo.Sequence.Data.Entities", "WorkflowDiagramWorkflowDiagramElements", "WorkflowDiagrams")]
    internal WorkflowDiagramData WorkflowDiagram
    {
      get
      {
        // Null when the element has no related diagram or the reference has not been loaded.
        return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<WorkflowDiagramData>("SelleZo.Sequence.Data.Entities.WorkflowDiagramWorkflowDiagramElements", "WorkflowDiagrams").Value;
      }
      // Assigning a diagram moves this element to it; null detaches the element from its diagram.
      set
      {
        ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<WorkflowDiagramData>("SelleZo.Sequence.Data.Entities.WorkflowDiagramWorkflowDiagramElements", "WorkflowDiagrams").Value = value;
      }
    }
  }
  /// <summary>
  /// Class for representing Conceptual Entity Type WorkflowExtensionType
  /// </summary>
  [Serializable]
  [DataContract]
  [EdmEntityType(NamespaceName = "SelleZo.Sequence.Data.Entities", Name = "WorkflowExtensionType")]
  internal sealed class WorkflowExtensionType : EntityBase
  {
    /// <summary>
    /// Scalar property Id
    /// </summary>
    private global::System.Guid id;
   
    /// <summary>
    /// This Property is part of the Entity Key. In order to change the value, you have to remove the referencing object from its parent object's corresponding Collection first.
    /// </summary>
    [EdmScalarProperty(EntityKeyProperty = true, IsNullable = false)]
    internal global::System.Guid Id
    {
      // Id has no DataMember, while every other property of this class has one, so DataContract
      // serialization leaves out the key of an extension type.
      get
      {
        return this.id;
      }
      // The change is reported under the name "Id", matching the property.
      set
      {
        this.ReportPropertyChanging("Id");
        this.id = value;
        this.ReportPropertyChanged("Id");
      }
    }

    /// <summary>
    /// Scalar property Name
    /// </summary>
    private string name;
   
    [DataMember]
    [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
    internal string Name
    {
      get
      {
        return this.name;
      }
      set
      {
        if (this.name != value)
        {
          this.ReportPropertyChanging("Name");
          this.name = value;
          this.ReportPropertyChanged("Name");
        }
      }
    }

    /// <summary>
    /// Scalar property TypeName
    /// </summary>
    private string typeName;
   
    [DataMember]
    [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
    internal string TypeName
    {
      get
      {
        return this.typeName;
      }
      set
      {
        if (this.typeName != value)
        {
          this.ReportPropertyChanging("TypeName");
          this.typeName = value;
          this.ReportPropertyChanged("TypeName");
        }
      }
    }

    /// <summary>
    /// Scalar property Enabled
    /// </summary>
    private bool enabled;
   
    [DataMember]
    [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
    internal bool Enabled
    {
      get
      {
        return this.enabled;
      }
      set
      {
        if (this.enabled != value)
        {
          this.ReportPropertyChanging("Enabled");
          this.enabled = value;
          this.ReportPropertyChanged("Enabled");
        }
      }
    }

    /// <summary>
    /// Scalar property BuiltIn
    /// </summary>
    private bool builtIn;
   
    [DataMember]
    [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
    internal bool BuiltIn
    {
      get
      {
        return this.builtIn;
      }
      set
      {
        if (this.builtIn != value)
        {
          this.ReportPropertyChanging("BuiltIn");
          this.builtIn = value;
          this.ReportPropertyChanged("BuiltIn");
        }
      }
    }

    /// <summary>
    /// Scalar property Order
    /// </summary>
    private int order;
   
    [DataMember]
    [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
    internal int Order
    {
      get
      {
        return this.order;
      }
      set
      {
        // Order is a plain int with no range check; negative values, and the same value on several
        // extension types, are stored as given.
        if (this.order != value)
        {
          this.ReportPropertyChanging("Order");
          this.order = value;
          this.ReportPropertyChanged("Order");
        }
      }
    }
  }

  /// <summary>
  /// Class for representing Conceptual Entity Type WorkflowSpaceData
  /// </summary>
  [Serializable]
  [DataContract]
  [EdmEntityType(NamespaceName = "SelleZo.Sequence.Data.Entities", Name = "WorkflowSpaceData")]
  internal sealed class WorkflowSpaceData : EntityBase
  {
    /// <summary>
    /// Property for representing Structural Property Id on conceptual level
    /// </summary>
    private global::System.Guid id;
   
    /// <summary>
    /// This Property is part of the Entity Key. In order to change the value, you have to remove the referencing object from its parent object's corresponding Collection first.
    /// </summary>
    [DataMember]
    [EdmScalarProperty(EntityKeyProperty = true, IsNullable = false)]
    internal global::System.Guid Id
    {
      get
      {
        return this.id;
      }
      set
      {
        this.ReportPropertyChanging("Id");
        this.id = value;
        this.ReportPropertyChanged("Id");
      }
    }

    /// <summary>
    /// Scalar property Name
    /// </summary>
    private string name;
   
    [DataMember]
    [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
    internal string Name
    {
      get
      {
        return this.name;
      }
      set
      {
        if (this.name != value)
        {
          this.ReportPropertyChanging("Name");
          this.name = value;
          this.ReportPropertyChanged("Name");
        }
      }
    }

    /// <summary>
    /// Scalar property CreatedAt
    /// </summary>
    private global::System.DateTime createdAt;
   
    /// <summary>
    /// WorkflowSpaceData has the same audit fields as SolutionData and WorkflowData: CreatedAt and
    /// CreatedById are required in the model, UpdatedAt and UpdatedById nullable.
    /// </summary>
    [DataMember]
    [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
    internal global::System.DateTime CreatedAt
    {
      get
      {
        return this.createdAt;
      }
      set
      {
        if (this.createdAt != value)
        {
          this.ReportPropertyChanging("CreatedAt");
          this.createdAt = value;
          this.ReportPropertyChanged("CreatedAt");
        }
      }
    }

    /// <summary>
    /// Scalar property CreatedById
    /// </summary>
    private int createdById;
   
    [DataMember]
    [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
    internal int CreatedById
    {
      get
      {
        return this.createdById;
      }
      set
      {
        if (this.createdById != value)
        {
          this.ReportPropertyChanging("CreatedById");
          this.createdById = value;
          this.ReportPropertyChanged("CreatedById");
        }
      }
    }

    /// <summary>
    /// Scalar property UpdatedAt
    /// </summary>
    private global::System.Nullable<global::System.DateTime> updatedAt;
   
    [DataMember]
    [EdmScalarProperty(EntityKeyProperty = false, IsNullable = true)]
    internal global::System.Nullable<global::System.DateTime> UpdatedAt
    {
      get
      {
        return this.updatedAt;
      }
      set
      {
        if (this.updatedAt != value)
        {
          this.ReportPropertyChanging("UpdatedAt");
          this.updatedAt = value;
          this.ReportPropertyChanged("UpdatedAt");
        }
      }
    }

    /// <summary>
    /// Scalar property UpdatedById
    /// </summary>
    private global::System.Nullable<int> updatedById;
   
    [DataMember]
    [EdmScalarProperty(EntityKeyProperty = false, IsNullable = true)]
    internal global::System.Nullable<int> UpdatedById
    {
      get
      {
        return this.updatedById;
      }
      set
      {
        if (this.updatedById != value)
        {
          this.ReportPropertyChanging("UpdatedById");
          this.updatedById = value;
          this.ReportPropertyChanged("UpdatedById");
        }
      }
    }

    /// <summary>
    /// Delegates to EntityBase, like the other Properties members.
    /// </summary>
    [DataMember]
    [EdmScalarProperty]
    internal string Properties
    {
      get { return this.GetExtendedProperties(); }
      set { this.SetExtendedProperties(value); }
    }

    protected override string ExtendedPropertyName { get { return "Properties"; } }

    [SoapIgnore]
    [XmlIgnore]
    [EdmRelationshipNavigationProperty("SelleZo.Sequence.Data.Entities", "WorkflowSpaceWorkflows", "Workflows")]
    internal EntityCollection<WorkflowData> Workflows
    {
      get
      {
        // The collection end of WorkflowSpaceWorkflows; adding a WorkflowData here sets that
        // workflow's WorkflowSpace to this space, and removing it clears that reference.
        return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<WorkflowData>("SelleZo.Sequence.Data.Entities.WorkflowSpaceWorkflows", "Workflows");
      }
    }
  }
}
