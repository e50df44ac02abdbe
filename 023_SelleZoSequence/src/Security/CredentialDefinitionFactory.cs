/*
 * Maps credential type names to factories that build ICredential objects, either from a stored
 * CredentialDefinition or as new empty credentials. The static map is built once, on first use of
 * the class. It always holds a username/password factory. It also holds an OAuth2 client
 * credential factory when that assembly-qualified type can be loaded; that factory is found
 * through the ComponentController attribute on the type. Derived factories implement the protected
 * abstract members, and the explicit ICredentialDefinitionFactory members forward to them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelleZo.Sequence.Security
{
    public abstract class CredentialDefinitionFactory : ICredentialDefinitionFactory
    {
        /// <summary>
        /// Keys are assembly-qualified type names. The static lookups below index this map
        /// directly, so an unknown key throws KeyNotFoundException.
        /// </summary>
        private static readonly IDictionary<string, ICredentialDefinitionFactory> factories = InitializeFactories();

        protected CredentialDefinitionFactory()
        {
        }

        abstract protected Type DefinitionType { get; }

        internal static IEnumerable<ICredentialDefinitionFactory> Factories
        {
            // Returns a read-only copy of the values, so callers cannot change the registered
            // factories.
            get { return factories.Values.ToList().AsReadOnly(); }
        }

        public static ICredential CreateCredentialDefinition(CredentialDefinition credentialDefinition)
        {
            // Dispatch uses the definition's CredentialType string as the key, so it must equal
            // one of the keys added in InitializeFactories.
            return factories[credentialDefinition.CredentialType].Create(credentialDefinition);
        }

        public static ICredential CreateNew(string credentialType)
        {
            return factories[credentialType].CreateNew();
        }

        abstract protected ICredential Create(CredentialDefinition credentialDefinition);

        abstract protected ICredential CreateNew();

        private static IDictionary<string, ICredentialDefinitionFactory> InitializeFactories()
        {
            var factories = new Dictionary<string, ICredentialDefinitionFactory>();

            factories.Add(typeof(UsernamePasswordCredentialDefinition).AssemblyQualifiedName, new UserNamePasswordCredentialDefinitionFactory());

            // The helper calls Type.GetType with throwOnError false, which gives null when the
            // OAuth assembly cannot be loaded. In that case the OAuth factory is left out.
            var oauthFactory = CredentialDefinitionFactoryHelper.CreateFactory(
                 "SelleZo.Sequence.IdentityModel.OAuth.OAuth2ClientCredentialDefinition, SelleZo.Sequence.IdentityModel.OAuth, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1"
                 );

            if (oauthFactory != null)
                factories.Add(
                    "SelleZo.Sequence.IdentityModel.OAuth.OAuth2ClientCredentialDefinition, SelleZo.Sequence.IdentityModel.OAuth, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", oauthFactory);

            return factories;
        }

        Type ICredentialDefinitionFactory.DefinitionType
        {
            get { return DefinitionType; }
        }

        ICredential ICredentialDefinitionFactory.Create(CredentialDefinition credentialDefinition)
        {
            return Create(credentialDefinition);
        }

        ICredential ICredentialDefinitionFactory.CreateNew()
        {
            return CreateNew();
        }

        private static class CredentialDefinitionFactoryHelper
        {
            internal static ICredentialDefinitionFactory CreateFactory(string typeName)
            {
                ICredentialDefinitionFactory factory = null;

                Type type = Type.GetType(typeName, false);
                // First throws InvalidOperationException if the type loads but yields no matching
                // ComponentController component.
                if (type != null)
                    factory = GetComponent<ICredentialDefinitionFactory>(type).First();
                return factory;
            }

            internal static IEnumerable<T> GetComponent<T>(Type type)
            {
                // Inherited attributes are included. Each attribute whose BaseTypeName equals T's
                // full name or assembly-qualified name yields one new instance of the type the
                // attribute names.
                var customAttributes = type.GetCustomAttributes(typeof(SelleZo.Sequence.ComponentModel.ComponentControllerAttribute), true);

                foreach (SelleZo.Sequence.ComponentModel.ComponentControllerAttribute attribute in customAttributes)
                {
                    string baseTypeName = attribute.BaseTypeName;
                    if (baseTypeName == typeof(T).FullName || baseTypeName == typeof(T).AssemblyQualifiedName)
                    {
                        Type componentType = Type.GetType(attribute.TypeName);
                        // The constructor check runs before the yield, so a missing parameterless
                        // constructor throws while the sequence is being enumerated.
                        if (GetEmptyParameterlessConstructor(componentType) == null)
                        {
                            throw new InvalidOperationException("There is no parameterless constructor");
                        }
                        yield return CreateComponent<T>(componentType);
                    }
                }
            }

            private static T CreateComponent<T>(Type type)
            {
                System.Reflection.ConstructorInfo constructorInfo = GetEmptyParameterlessConstructor(type);

                if (constructorInfo == null)
                {
                    throw new InvalidOperationException("There is no parameterless constructor");
                }
                return (T)constructorInfo.Invoke(null);
            }

            private static System.Reflection.ConstructorInfo GetEmptyParameterlessConstructor(Type type)
            {
                // Non-public constructors are searched too, so a private parameterless constructor
                // is accepted and invoked.
                foreach (System.Reflection.ConstructorInfo constructor in type.GetConstructors(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
                {
                    if (constructor.GetParameters().Length == 0)
                        return constructor;
                }
                return null;
            }
        }

    }
}
