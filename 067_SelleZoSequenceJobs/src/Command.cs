/*
 * Abstract serializable base for job commands. KnownType lets UnknownCommand appear wherever a
 * Command is declared. The designer is named by string through Cm.
 */
using System.Runtime.Serialization;
using Designer = System.ComponentModel.DesignerAttribute;

namespace SelleZo.Sequence.Jobs
{
    using SelleZo.Sequence.Jobs.ComponentModel;

    [DataContract]
    [KnownType(typeof(UnknownCommand))]
    [Designer(Cm.CommandWebDesigner, Cm.WebDesigner)]
    public abstract class Command
    {
        protected Command()
        {
        }

        [DataMember]
        public virtual JobHandlerContextMode HandlerContextMode { get; set; }
    }
}
