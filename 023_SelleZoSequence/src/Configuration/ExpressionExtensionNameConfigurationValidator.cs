/*
 * Checks an expression extension name before configuration accepts it. The value is trimmed, must
 * not be null or empty, and must be a language-independent identifier according to CodeGenerator.
 * Each failure throws an exception carrying a resource message. One shared instance is exposed
 * through Instance for use in property definitions.
 */
using System;
using System.CodeDom.Compiler;
using System.Configuration;

namespace SelleZo.Sequence.Configuration
{
    internal sealed class ExpressionExtensionNameConfigurationValidator : ConfigurationValidatorBase
    {
        private static ExpressionExtensionNameConfigurationValidator instance = new ExpressionExtensionNameConfigurationValidator();

        public ExpressionExtensionNameConfigurationValidator()
            : base()
        {
        }

        internal static ExpressionExtensionNameConfigurationValidator Instance => instance;

        public override bool CanValidate(Type type)
        {
            return type == typeof(string);
        }

        public override void Validate(object value)
        {
            if (value == null)
                throw new ArgumentNullException(nameof(value));

            var strValue = value as string;
            // The trimmed copy is used only for the checks: " myExt " passes as "myExt", while
            // "my-ext" fails the identifier test.
            if (strValue != null)
                strValue = strValue.Trim();

            if (string.IsNullOrEmpty(strValue))
                throw new ArgumentException(Rs.ExConfigExpressionExtensionNameMustNotBeEmpty);

            if (!CodeGenerator.IsValidLanguageIndependentIdentifier(strValue))
                throw new ArgumentException(string.Format(Rs.ExConfigExpressionExtensionInvalidName, strValue));
        }
    }
}
