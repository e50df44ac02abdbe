/*
 * Once the engine starts this service, it registers this assembly's data models and its data
 * source definitions with the engine's services.
 */
namespace SelleZo.Sequence.Net.Email
{
    using Runtime;
    using Data;
    using System.Reflection;

    public class EmailDefinitionService : WorkflowEngineService
    {
        protected override void OnStarted()
        {
            base.OnStarted();

            // Both registrations run only after the base start has completed, with data models
            // first and table definitions second.
            RegisterDataModels();

            RegisterTableDefinitions();
        }

        private void RegisterDataModels()
        {
            var entityDataModelService = this.Engine.GetServiceWithCheck<IEntityDataModelService>();
            entityDataModelService.RegisterDataModel(Assembly.GetExecutingAssembly());
        }

        private void RegisterTableDefinitions()
        {
            var definitionService = Engine.GetServiceWithCheck<IWorkflowDefinitionService>();

            definitionService.DataManager.RegisterDataSourceDefinition(Assembly.GetExecutingAssembly());
        }
    }
}
