using System.Collections.Generic;
using System.Reflection;
using SelleZo.Sequence.Data.Modeling;

namespace SelleZo.Sequence.Data;

/// <summary>
/// Defines a service that provides data-related operations.
/// </summary>
public interface IEntityDataModelService
{
	/// <summary>
	/// Gets all registered system model namespaces.
	/// </summary>
	IEnumerable<EntityNamespace> GetSystemNamespaces();
	/// <summary>
	/// Gets all registered user model namespaces.
	/// </summary>
	IEnumerable<EntityNamespace> GetUserNamespaces();
	/// <summary>
	/// Gets all registered external model namespaces.
	/// </summary>
	IEnumerable<EntityNamespace> GetExternalNamespaces();
	/// <summary>
	/// Registers new data model from the specified assembly.
	/// </summary>
	/// <param name="assembly">The assembly containing the data model.</param>
	void RegisterDataModel(Assembly assembly);
	/// <summary>
	/// Gets registered data model associated with specified namespace.
	/// </summary>
	/// <param name="ns">The namespace of data model to get.</param>
	/// <returns>Returns <see cref="EntityDataModel"/> associated with specified namespace.</returns>
	EntityDataModel GetDataModel(EntityNamespace ns);
	/// <summary>
	/// Creates a new user data model.
	/// </summary>
	/// <param name="ns">The namespace of data model to create.</param>
	EntityDataModel CreateUserDataModel(EntityNamespace ns);
	/// <summary>
	/// Adds a new user data model to <see cref="EntityModelWorkspace"/>.
	/// </summary>
	/// <param name="dataModel">The <see cref="EntityDataModel"/> object to add.</param>
	void AddUserDataModel(EntityDataModel dataModel);
	/// <summary>
	/// Updates an existing user data model in <see cref="EntityModelWorkspace"/>.
	/// </summary>
	/// <param name="dataModel">The <see cref="EntityDataModel"/> object to update.</param>
	void UpdateUserDataModel(EntityDataModel dataModel);
	/// <summary>
	/// Deletes an existing user data model from <see cref="EntityModelWorkspace"/>.
	/// </summary>
	/// <param name="dataModel">The <see cref="EntityDataModel"/> object to delete.</param>
	void DeleteUserDataModel(EntityDataModel dataModel);
	/// <summary>
	/// Creates a new external data model.
	/// </summary>
	/// <param name="ns">The namespace of data model to create.</param>
	EntityDataModel CreateExternalDataModel(EntityNamespace ns, string tableName);
	/// <summary>
	/// Adds a new external data model to <see cref="EntityModelWorkspace"/>.
	/// </summary>
	/// <param name="dataModel">The <see cref="EntityDataModel"/> object to add.</param>
	void AddExternalDataModel(EntityDataModel dataModel);
	/// <summary>
	/// Updates an existing external data model in <see cref="EntityModelWorkspace"/>.
	/// </summary>
	/// <param name="dataModel">The <see cref="EntityDataModel"/> object to update.</param>
	void UpdateExternalDataModel(EntityDataModel dataModel);
	/// <summary>
	/// Deletes an existing external data model from <see cref="EntityModelWorkspace"/>.
	/// </summary>
	/// <param name="dataModel">The <see cref="EntityDataModel"/> object to delete.</param>
	void DeleteExternalDataModel(EntityDataModel dataModel);
	/// <summary>
	/// Modifies existing user and/or external data models in <see cref="EntityModelWorkspace"/>.
	/// </summary>
	/// <param name="dataModels">The data models to modify.</param>
	void ModifyDataModels(IEnumerable<EntityDataModel> dataModels);
}
