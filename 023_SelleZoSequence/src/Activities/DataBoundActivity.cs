/*
 * Base for activities that keep per-instance data in a database. On creation, an activity without
 * a system data source gets a generated table definition, or a data model when a subclass supplies
 * no data source. Deleting an instance first lets a helper react to the deleting event, then
 * removes the instance's data, and only then runs the base deletion. Expressions reach the data
 * through DataBoundActivityView. Subclasses can change the table, supply a data model or add
 * persistence managers by overriding the protected virtual members.
 */
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Utility;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace SelleZo.Sequence.Activities
{
  [Serializable]
  [DeploymentActions(CanBeSelectedForImport = true, DeploymentName = "Activity", DatabaseObjectField = "DataSource")]
  public abstract class DataBoundActivity : Activity, IPersistenceManagerProvider
  {
    /// <summary>
    /// Prefix of generated table names; CreateDataSource appends the activity Id to it.
    /// </summary>
    public const string TableDefaultPrefix = "UACT";
    protected const string TableDefaultSchemaName = "dbo";

    public DataBoundActivity()
    {
    }

    /// <summary>
    /// Set only from OnCreated, through the private setter.
    /// </summary>
    [Browsable(false)]
    public virtual DataModel DataModel
    {
      get
      {
        return this.Get<DataModel>("DataModel");
      }
      private set
      {
        this.Set<DataModel>("DataModel", value);
      }
    }

    [Browsable(false)]
    [RsDisplayName("CmDataBoundActivityDataSource")]
    [RsCategory("CmActivityDataCategory")]
    [BasicUIBrowsable(true)]
    public virtual DbDataSourceDefinition DataSource
    {
      get
      {
        return this.Get<DbDataSourceDefinition>("DataSource");
      }
      private set
      {
        this.Set<DbDataSourceDefinition>("DataSource", value);
      }
    }

    /// <summary>
    /// When true, OnCreated leaves both DataSource and DataModel as they are.
    /// </summary>
    protected virtual bool HasSystemDataSource
    {
      get
      {
        return this.DataSource is DbSystemTableDataSourceDefinition;
      }
    }

    public override ActivityView GetView()
    {
      return new DataBoundActivityView(this);
    }

    protected override void OnCreated()
    {
      base.OnCreated();
      if (this.HasSystemDataSource)
        return;
      // The default CreateDataSource never returns null, so the DataModel branch runs only for
      // subclasses that override it to return null.
      DbDataSourceDefinition dataSource = this.CreateDataSource();
      if (dataSource != null)
      {
        this.DataSource = dataSource;
      }
      else
      {
        DataModel dataModel = this.CreateDataModel();
        if (dataModel == null)
          return;
        this.DataModel = dataModel;
      }
    }

    protected virtual DbDataSourceDefinition CreateDataSource()
    {
      DbTableDataSourceDefinition dataSourceDefinition = new DbTableDataSourceDefinition();
      dataSourceDefinition.UseDefaultConnection = true;
      // Each generated table is keyed on the single column fldIActId.
      dataSourceDefinition.KeyFields = new string[1]
      {
        "fldIActId"
      };
      // The "N" format writes the Guid as 32 hex digits with no hyphens, so the name is 36
      // characters long: UACT followed by the activity Id's digits.
      dataSourceDefinition.TableName = TableDefaultPrefix + this.Id.ToString("N");
      dataSourceDefinition.SchemaName = TableDefaultSchemaName;
      return dataSourceDefinition;
    }

    protected virtual DataModel CreateDataModel()
    {
      return null;
    }

    protected DbTableDataSourceDefinition GetSystemTableDataSourceDefinition(string dataSourceId)
    {
      // new Guid(string) throws on a null or malformed id string.
      return this.GetSystemTableDataSourceDefinition(new Guid(dataSourceId));
    }

    protected DbTableDataSourceDefinition GetSystemTableDataSourceDefinition(
      Guid dataSourceId)
    {
      // An attached Context is required because the definition is looked up through its
      // SystemDataManager.
      if (this.Context == null)
        throw ThrowUtil.ContextIsNotAttached(Rs.ExOperationalActivityGetSystemDataSource);
      return this.Context.SystemDataManager.GetDataSourceDefinition(dataSourceId);
    }

    protected override void OnInstanceDeleting(ActivityInstanceDeletingEventArgs e)
    {
      base.OnInstanceDeleting(e);
      DataBoundActivityInstanceDeleteHelper.OnDeleting(this, e);
    }

    protected override void DeleteInstance(ActivityInstance activityInstance)
    {
      // Instance data is removed first and the base deletion runs after it; subclasses change only
      // the data step by overriding DeleteInstanceData.
      this.DeleteInstanceData(activityInstance);
      base.DeleteInstance(activityInstance);
    }

    protected virtual void DeleteInstanceData(ActivityInstance activityInstance)
    {
      DataBoundActivityInstanceDeleteHelper.DeleteData(activityInstance);
    }

    protected internal virtual IEnumerable<DbDataSourceDefinition> EnumerateDataSources()
    {
      return new DataBoundActivityHelper(this);
    }

    /// <summary>
    /// Returns an empty set by default; the explicit interface member below forwards here so that
    /// subclasses can override it.
    /// </summary>
    protected virtual IEnumerable<IPersistenceManager> GetPersistanceManagers()
    {
      return new IPersistenceManager[0];
    }

    IEnumerable<IPersistenceManager> IPersistenceManagerProvider.GetPersistanceManagers()
    {
      return this.GetPersistanceManagers();
    }
  }
}
