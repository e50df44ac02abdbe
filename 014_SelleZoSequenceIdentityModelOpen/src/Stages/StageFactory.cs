/*
 * Maps URL stage names to stage types and creates stages from them. The name table is built once
 * in the static constructor and compared case-insensitively. CreateStage makes a new instance on
 * each call, and GetUrlPartThatIdentifiesStage does the reverse lookup from type to name.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelleZo.Sequence.IdentityModel.OpenIdConnect.Stages
{
    class StageFactory : IStageFactory
    {
        static Dictionary<string, Type> stageTypes;

        static StageFactory()
        {
            // InvariantCultureIgnoreCase lets "SignInResponse" and "signinresponse" reach the same
            // stage.
            stageTypes = new Dictionary<string, Type>
                (StringComparer.InvariantCultureIgnoreCase)
                {
                    { "signininitiation", typeof(SignInInitiationStage) },
                    { "signinresponse", typeof(SignInResponseStage)},
                    { "signoutinitiation", typeof(SignOutInitiationStage) },
                    { "signout", typeof(SignOutStage) }
                };
        }

        /// <summary>
        /// Guards the cast in CreateStage by checking that every registered type implements IStage.
        /// </summary>
        internal static void TypeCheckTheStagesDictionary()
        {
            foreach (Type type in stageTypes.Values)
            {
                if (!typeof(IStage).IsAssignableFrom(type))
                {
                    throw new Exception("type " + type.FullName + " does not implement IStage");
                }
            }
        }

        public string GetUrlPartThatIdentifiesStage(Type stage)
        {
            if (stage == null)
            {
                throw new ArgumentException("parameter stage is null, empty or whitespace");
            }

            if (!stageTypes.ContainsValue(stage))
            {
                throw new ArgumentException("unrecognized value for paramter stage");
            }

            // Returns the key as stored, in lower case, whatever casing the request used.
            return stageTypes.First(kvp => kvp.Value.Equals(stage)).Key;
        }

        public IStage CreateStage(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                throw new ArgumentException(
                    string.Format("parameter {0} is null, empty or whitespace", nameof(name)));
            }

            if (!stageTypes.ContainsKey(name))
            {
                throw new ArgumentException(
                    string.Format("unrecognized value for name paramter {0}", name));
            }

            // Activator needs a public parameterless constructor on each stage type, and no stage
            // instance is shared between calls.
            return (IStage)Activator.CreateInstance(stageTypes[name]);
        }
    }
}
