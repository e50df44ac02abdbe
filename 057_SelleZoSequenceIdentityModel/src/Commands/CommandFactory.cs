/*
 * Maps a command name from the request path to a new ICommand built from the given options. Lookup
 * ignores case and strips one leading slash, and an unknown name yields a NotFoundCommand instead
 * of an error.
 */
using System;
using System.Collections.Generic;

namespace SelleZo.Sequence.IdentityModel.Commands
{
    public class CommandFactory: ICommandFactory
    {
        private static readonly ICommand notFoundCommand = new NotFoundCommand();

        /// <summary>
        /// Keys are case-insensitive, and each call builds a fresh command. MetadataCommand.Name is
        /// empty, so an empty name or a bare "/" selects metadata.
        /// </summary>
        private Dictionary<string, Func<ISamlOptions, ICommand>> commands = new Dictionary<string, Func<ISamlOptions, ICommand>>(StringComparer.InvariantCultureIgnoreCase)
        {
            { "Acs", options => new AcsCommand(options) },
            { SignInCommand.Name, options => new SignInCommand(options) },
            { LogoutCommand.Name, options => new LogoutCommand(options) },
            { MetadataCommand.Name, options => new MetadataCommand(options) },
        };

        private ICommand GetCommand(string commandName, ISamlOptions options)
        {
            if (commandName == null)
            {
                throw new ArgumentNullException(nameof(commandName));
            }

            // Only one slash is removed. "/signin" becomes "signin" and matches SignIn, while
            // "//Acs" becomes "/Acs" and matches nothing.
            if (commandName.StartsWith("/", StringComparison.OrdinalIgnoreCase))
            {
                commandName = commandName.Substring(1);
            }

            if (commands.TryGetValue(commandName, out var command))
                return command(options);
            else
                return new NotFoundCommand();
        }

        ICommand ICommandFactory.GetCommand(string commandName, ISamlOptions options)
            => GetCommand(commandName, options);
    }
}
