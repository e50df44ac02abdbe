/*
 * Resolves a command name and options into the ICommand to run. CommandFactory implements it
 * explicitly.
 */
namespace SelleZo.Sequence.IdentityModel.Commands
{
    internal interface ICommandFactory
    {
        ICommand GetCommand(string commandName, ISamlOptions options);
    }
}
