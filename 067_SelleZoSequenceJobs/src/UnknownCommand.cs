/*
 * Command that keeps a command's raw XML and declared type name as strings. Its private
 * constructor leaves creation to the internal factory and the serializer.
 */
namespace SelleZo.Sequence.Jobs
{
    [System.Runtime.Serialization.DataContract]
    public sealed class UnknownCommand : Command
    {
        private UnknownCommand() { }

        [System.Runtime.Serialization.DataMember]
        public string DeclaredCommandType { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string CommandXml { get; set; }

        internal static UnknownCommand CreateUnknownCommand(string commandXml)
        {
            // Only CommandXml is set; DeclaredCommandType stays null.
            return new UnknownCommand { CommandXml = commandXml };
        }
    }
}
