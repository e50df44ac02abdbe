using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Messaging
{
    /// <summary>
    /// A registered message behavior: the <see cref="IMessageBehavior"/> or
    /// <see cref="ITaskBehavior"/> type a recipient set's behavior id stands for. The types are
    /// rows of the system table tblMessageBehaviorTypes; the empty id is the default behavior.
    /// </summary>
    public sealed class MessageBehaviorType
    {
        /// <summary>
        /// The system data source of tblMessageBehaviorTypes (fldGuid, fldName, fldType).
        /// </summary>
        public static readonly Guid TableDataSourceGuid = new Guid("6F1C2B7E-93D4-4A58-8E0B-2D5C7A41B9E3");

        private MessageBehaviorType(Guid id, string name, string type)
        {
            Id = id;
            Name = name;
            Type = type;
        }

        public Guid Id { get; private set; }

        public string Name { get; private set; }

        /// <summary>
        /// The assembly qualified name of the behavior class.
        /// </summary>
        public string Type { get; private set; }

        public static MessageBehaviorTypeCollection GetMessageBehaviorTypes(IServiceProvider provider)
        {
            var service = (IWorkflowDefinitionService)provider.GetService(typeof(IWorkflowDefinitionService));
            DataTable table;
            service.DataManager.GetDataTable(TableDataSourceGuid, out table);

            var types = new List<MessageBehaviorType>();
            if (table != null)
            {
                foreach (DataRow row in table.AsEnumerable().OrderBy(r => r.Field<string>("fldName")))
                {
                    types.Add(new MessageBehaviorType(row.Field<Guid>("fldGuid"), row.Field<string>("fldName"), row.Field<string>("fldType")));
                }
            }
            return new MessageBehaviorTypeCollection(types);
        }

        /// <summary>
        /// The behavior type with the id; the empty id not registered otherwise stands for
        /// <see cref="DefaultMessageBehavior"/>.
        /// </summary>
        public static MessageBehaviorType GetMessageBehaviorType(IServiceProvider provider, Guid id)
        {
            MessageBehaviorType type = GetMessageBehaviorTypes(provider).FirstOrDefault(t => t.Id == id);
            if (type == null && id == Guid.Empty)
            {
                type = new MessageBehaviorType(Guid.Empty, "Default", typeof(DefaultMessageBehavior).AssemblyQualifiedName);
            }
            if (type == null)
            {
                throw Utility.ThrowUtil.ItemDoesNotExist(id);
            }
            return type;
        }
    }
}
