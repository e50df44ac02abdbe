/*
 * An engine service that, once started, registers this assembly's entity data models and its data
 * source definitions with the engine.
 */
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Runtime;
using System.Reflection;

namespace SelleZo.Sequence.AzureServiceBus
{
    public class AzureServiceBusConsumerDefinitionService : WorkflowEngineService
    {
        protected override void OnStarted()
        {
            base.OnStarted();
            // Base startup runs first, then the data models are registered, then the table
            // definitions. Both registrations pass the executing assembly, which is this library's
            // assembly.
            RegisterDataModels();
            RegisterTableDefinitions();
        }

        private void RegisterDataModels()
        {
            var service = this.Engine.GetServiceWithCheck<IEntityDataModelService>();
            service.RegisterDataModel(Assembly.GetExecutingAssembly());
        }

        private void RegisterTableDefinitions()
        {
            var workflowDefinitionService = Engine.GetServiceWithCheck<IWorkflowDefinitionService>();
            workflowDefinitionService.DataManager.RegisterDataSourceDefinition(Assembly.GetExecutingAssembly());
        }
    }
}
