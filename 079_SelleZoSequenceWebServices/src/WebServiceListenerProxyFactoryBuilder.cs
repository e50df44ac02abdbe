/*
 * Turns the server-style code that ServiceDescriptionImporter generated from a listener's
 * discovery documents into a listener class. After the base hook, PostGenerateCode finds the first
 * type deriving from System.Web.Services.WebService and makes it a public, non-partial
 * WebServiceListener. It rewrites every method body to forward to Invoke, then adds a generated
 * adapter type and an explicit IWebServiceListenerActivityService.ActivityMetadata property. The
 * adapter overrides only those WebServiceListenerActivityMetadataHeaderAdapter properties whose
 * names also appear on a generated ActivityMetadataHeader type.
 */
namespace SelleZo.Sequence.Web.Services
{
	using SelleZo.Sequence.Web.Services.Utility;
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.CodeDom;
	using System.Reflection;
	using System.Web.Services.Description;
	using System.Xml.Serialization;
	using Dynamic;

	internal sealed class WebServiceListenerProxyFactoryBuilder
		: WebServiceProxyFactoryBuilder
	{
		internal WebServiceListenerProxyFactoryBuilder(WebServiceListenerDefinition definition, IServiceProvider provider)
			: base(definition, provider)
		{
		}

		/// <summary>
		/// The base GenerateCode casts this value to ServiceDescriptionImportStyle, so Server
		/// selects server-style import and the server code generation options.
		/// </summary>
		internal override WebServiceType WebServiceType
		{
			get 
			{ 
				return Services.WebServiceType.Server; 
			}
		}

		protected override void PostGenerateCode(WebReferenceCollection webReferences, WebReferenceOptions webReferenceOptions, CodeCompileUnit codeCompileUnit, IList<CodeCompileUnit> codeCompileUnits)
		{
			base.PostGenerateCode(webReferences, webReferenceOptions, codeCompileUnit, codeCompileUnits);

			// Inspect all code namespaces.
			for (Int32 ns = 0; ns < codeCompileUnit.Namespaces.Count; ns++)
			{
				CodeNamespace codeNamespace = codeCompileUnit.Namespaces[ns];

				// Inspect all code type members.
				for (Int32 tp = 0; tp < codeNamespace.Types.Count; tp++)
				{
					CodeTypeDeclaration codeTypeDeclaration = codeNamespace.Types[tp];

					// Find WebService code type member.
					foreach (CodeTypeReference baseType in codeTypeDeclaration.BaseTypes)
					{
						// Matching compares the reference text with the full name of WebService,
						// so a base type written in any other form is not found.
						if (baseType.BaseType == typeof(System.Web.Services.WebService).FullName)
						{
							// Change WebService type attributes to public.
							codeTypeDeclaration.TypeAttributes = System.Reflection.TypeAttributes.Public; // No extra attributes.
							codeTypeDeclaration.IsPartial = false; // No partial classes.

							// Change WebService base type from System.Web.Services.WebService to WebServiceListener.
							baseType.BaseType = typeof(WebServiceListener).FullName;

							// Generate method bodies for all proxy methods.
							GenerateMethodsBody(codeTypeDeclaration);

							// Generate the adapter type for the ActivityMetadataHeader.
							CodeTypeDeclaration activityMetadataHeaderAdapterType = GenerateWebServiceListenerActivityMetadataHeaderAdapter(codeCompileUnit);
							// The adapter joins the listener's namespace, which lets the generated
							// getter refer to it by its short name.
							codeNamespace.Types.Add(activityMetadataHeaderAdapterType);

							// Implement WebService Interface.
							ImplementWebServiceListenerActivityServiceInterface(codeTypeDeclaration, activityMetadataHeaderAdapterType);

							// ImplementWebServiceListenerActivityServiceInterface adds to the
							// BaseTypes collection this foreach enumerates, so returning here
							// keeps the enumerator from moving on after the change; it also means
							// only the first WebService-derived type found is rewritten.
							return;
						}
					}
				}
			}
		}

		/// <summary>
		/// Each non-constructor method becomes public and gets a body that calls this.Invoke with
		/// its name and an object array of its in and ref arguments, then unpacks the returned
		/// array. For int M(int a, ref string b, out bool c) the body is: object[] results =
		/// this.Invoke("M", new object[] { a, b }); b = (string)results[1]; c = (bool)results[2];
		/// return (int)results[0];
		/// </summary>
		private void GenerateMethodsBody(CodeTypeDeclaration webService)
		{
			// Inspect all code type members.
			foreach (CodeTypeMember codeTypeMember in webService.Members)
			{
				if (codeTypeMember is CodeMemberMethod)
				{
					CodeMemberMethod codeMethod = codeTypeMember as CodeMemberMethod;

					// Constructors and type constructors are skipped; for the rest, the public
					// assignment below replaces the whole attribute set, dropping any other scope
					// or modifier flags the importer set.
					if (!(codeMethod is CodeConstructor || codeMethod is CodeTypeConstructor))
					{
						// Change WebService method attributes to public.
						codeMethod.Attributes = MemberAttributes.Public;

						// The case-insensitive name table holds the method name and every
						// parameter name, so MakeUnique("results") yields a local that clashes
						// with neither; a parameter named Results, for example, pushes the local
						// to results1.
						CodeIdentifiers codeIdentifiers = new CodeIdentifiers(false);
						codeIdentifiers.AddReserved(codeMethod.Name);

						// Store the method parameters.
						CodeParameterDeclarationExpressionCollection parameters = codeMethod.Parameters;

						// Generate the parameters array to pass to the Invoke method.
						IList<CodeParameterDeclarationExpression> inParameters = GetInParameters(parameters);

						// Generate assignments to the output reference parameters.
						IList<CodeParameterDeclarationExpression> outParameters = GetOutParameters(parameters);

						bool isReturnTypedVoid = codeMethod.ReturnType.BaseType == typeof(void).FullName;

						foreach (CodeParameterDeclarationExpression parameter in parameters)
						{
							codeIdentifiers.AddUnique(parameter.Name, null);
						}

						// Generate method body.
						CodeExpression[] parameterCodeExpressionArray = new CodeExpression[2];
						// In and Ref parameters are passed; Ref parameters are also written back
						// with the Out parameters.
						CodeExpression[] codeExpressionArray = new CodeExpression[inParameters.Count];

						for (Int32 index = 0; index < inParameters.Count; index++)
						{
							CodeParameterDeclarationExpression parameter = inParameters[index];
							codeExpressionArray[index] = new CodeArgumentReferenceExpression(parameter.Name);
						}

						// Arguments keep the parameters' declaration order, with out parameters
						// left out of the array.
						parameterCodeExpressionArray[0] = new CodePrimitiveExpression(codeMethod.Name);
						parameterCodeExpressionArray[1] = new CodeArrayCreateExpression(typeof(object).FullName, codeExpressionArray);

						// IMPORTANT:
						// Generate call to the dynamic API to execute the proxy.
						CodeMethodInvokeExpression invokeExpression = new CodeMethodInvokeExpression(new CodeThisReferenceExpression(), "Invoke", parameterCodeExpressionArray);

						string resultsFieldVariable = codeIdentifiers.MakeUnique("results");

						// A void method with no out or ref parameters discards Invoke's result;
						// every other case keeps it in the results array.
						if (isReturnTypedVoid && outParameters.Count == 0)
						{
							codeMethod.Statements.Add(new CodeExpressionStatement(invokeExpression));
						}
						else
						{
							// Invoke generates an array with results.
							codeMethod.Statements.Add(new CodeVariableDeclarationStatement(typeof(Object[]), resultsFieldVariable, invokeExpression));

							// Index 0 holds the return value when there is one, so written-back
							// values start at 1; for a void method they start at 0.
							Int32 stepSkip = isReturnTypedVoid ? 0 : 1;
							for (Int32 index = 0; index < outParameters.Count; index++)
							{
								CodeParameterDeclarationExpression parameter = outParameters[index];

								CodeExpression left = new CodeArgumentReferenceExpression(parameter.Name);
								CodeExpression right = new CodeArrayIndexerExpression();
								((CodeArrayIndexerExpression)right).TargetObject = new CodeVariableReferenceExpression(resultsFieldVariable);
								((CodeArrayIndexerExpression)right).Indices.Add(new CodePrimitiveExpression(stepSkip++));
								// Each written-back value is cast to its parameter's declared type
								// before assignment.
								right = new CodeCastExpression(parameter.Type, right);

								codeMethod.Statements.Add(new CodeAssignStatement(left, right));
							}

							if (!isReturnTypedVoid)
							{
								CodeExpression codeExpression = new CodeArrayIndexerExpression();
								((CodeArrayIndexerExpression)codeExpression).TargetObject = new CodeVariableReferenceExpression(resultsFieldVariable);
								((CodeArrayIndexerExpression)codeExpression).Indices.Add(new CodePrimitiveExpression(0));
								// The return value is read from index 0 and cast to the declared
								// return type.
								codeExpression = new CodeCastExpression(codeMethod.ReturnType, codeExpression);

								// Only add the return statement if is typed.
								codeMethod.Statements.Add(new CodeMethodReturnStatement(codeExpression));
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Ref parameters land in both lists: their value goes to Invoke and is then written back
		/// from the results array.
		/// </summary>
		private static IList<CodeParameterDeclarationExpression> GetInParameters(CodeParameterDeclarationExpressionCollection parameters)
		{
			return parameters.Cast<CodeParameterDeclarationExpression>()
				.Where(p => p.Direction == FieldDirection.In || p.Direction == FieldDirection.Ref).ToList();
		}

		private static IList<CodeParameterDeclarationExpression> GetOutParameters(CodeParameterDeclarationExpressionCollection parameters)
		{
			return parameters.Cast<CodeParameterDeclarationExpression>()
				.Where(p => p.Direction == FieldDirection.Out || p.Direction == FieldDirection.Ref).ToList();
		}

		/// <summary>
		/// Adds IWebServiceListenerActivityService as a base type and implements its
		/// ActivityMetadata property explicitly. The getter wraps this.ActivityMetadata, a member
		/// looked up by that name on the generated class, in a new instance of the generated
		/// adapter type.
		/// </summary>
		void ImplementWebServiceListenerActivityServiceInterface(CodeTypeDeclaration type, CodeTypeDeclaration activityMetadataHeaderAdapterType)
		{
			CodeTypeReference serviceInterfaceType = new CodeTypeReference(typeof(IWebServiceListenerActivityService));
			type.BaseTypes.Add(serviceInterfaceType);

			CodeMemberProperty activityMetadata = new CodeMemberProperty();
			activityMetadata.Name = "ActivityMetadata";
			activityMetadata.PrivateImplementationType = serviceInterfaceType;
			activityMetadata.HasGet = true;
			// The property is declared with the base adapter type, while the getter returns the
			// generated subclass.
			activityMetadata.Type = new CodeTypeReference(typeof(WebServiceListenerActivityMetadataHeaderAdapter));
			activityMetadata.GetStatements.Add(
				new CodeMethodReturnStatement(
					new CodeObjectCreateExpression(
						new CodeTypeReference(activityMetadataHeaderAdapterType.Name),
						new CodePropertyReferenceExpression(
							new CodeThisReferenceExpression(),
							activityMetadata.Name
						)
					)
				)
			);

			type.Members.Add(activityMetadata);
		}

		private CodeTypeDeclaration GenerateWebServiceListenerActivityMetadataHeaderAdapter(CodeCompileUnit codeCompileUnit)
		{
			// A new GUID in "N" format, 32 hex digits without hyphens, makes the adapter name
			// different on every build, and Assembly access keeps the type internal to the
			// compiled assembly.
			CodeTypeDeclaration result = new CodeTypeDeclaration("ActivityMetadataHeaderAdapter" + Guid.NewGuid().ToString("N"));
			result.Attributes = MemberAttributes.Assembly;
			result.BaseTypes.Add(typeof(WebServiceListenerActivityMetadataHeaderAdapter));

			CodeTypeDeclaration activityMetadataHeader = GetActivityMetadataHeader(codeCompileUnit);
			// When no ActivityMetadataHeader type was generated, the adapter gets no field,
			// constructor or overrides.
			if (activityMetadataHeader != null)
			{
				CodeTypeReference activityMetadataHeaderType = new CodeTypeReference(activityMetadataHeader.Name);

				CodeMemberField activityMetadataHeaderField = new CodeMemberField(activityMetadataHeaderType, "activityMetadataHeaderField");
				result.Members.Add(activityMetadataHeaderField);

				CodeConstructor constructor = new CodeConstructor();
				constructor.Attributes = MemberAttributes.Assembly;
				constructor.Parameters.Add(new CodeParameterDeclarationExpression(activityMetadataHeaderType, "activityMetadataHeader"));

				CodeFieldReferenceExpression activityMetadataHeaderFieldReference =
					new CodeFieldReferenceExpression(
						new CodeThisReferenceExpression(),
						activityMetadataHeaderField.Name
					);

				constructor.Statements.Add(
					new CodeAssignStatement(
						activityMetadataHeaderFieldReference,
						new CodeArgumentReferenceExpression("activityMetadataHeader")
					)
				);
				result.Members.Add(constructor);

				// Only base-adapter properties whose names also appear as properties on the header
				// type get an override; each override returns the same-named property read through
				// the stored header field.
				foreach (PropertyInfo property in activityMetadataHeaderAdapterProperties)
				{
					if (GetActivityMetadataHeaderProperty(activityMetadataHeader, property.Name) != null)
					{
						CodeMemberProperty headerProperty = new CodeMemberProperty();
						headerProperty.Attributes = MemberAttributes.Public | MemberAttributes.Override;
						headerProperty.Name = property.Name;
						headerProperty.HasGet = true;
						headerProperty.Type = new CodeTypeReference(property.PropertyType);
						headerProperty.GetStatements.Add(
							new CodeMethodReturnStatement(
								new CodePropertyReferenceExpression(
									new CodeFieldReferenceExpression(
										new CodeThisReferenceExpression(),
										activityMetadataHeaderField.Name
									),
									property.Name
								)
							)
						);

						result.Members.Add(headerProperty);
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Searches every namespace of the unit for a type named exactly ActivityMetadataHeader and
		/// returns the first one, or null when there is none.
		/// </summary>
		private CodeTypeDeclaration GetActivityMetadataHeader(CodeCompileUnit codeCompileUnit)
		{
			foreach (CodeNamespace ns in codeCompileUnit.Namespaces)
			{
				foreach (CodeTypeDeclaration type in ns.Types)
				{
					if (type.Name == "ActivityMetadataHeader") return type;
				}
			}

			return null;
		}

		private CodeMemberProperty GetActivityMetadataHeaderProperty(CodeTypeDeclaration type, string memberName)
		{
			// Only property members count; a field or method with the same name is not matched.
			return type.Members.OfType<CodeMemberProperty>().FirstOrDefault(m => m.Name == memberName);
		}

		/// <summary>
		/// Filled once when the type is initialised with the public properties, instance and
		/// static, of WebServiceListenerActivityMetadataHeaderAdapter.
		/// </summary>
		private static readonly PropertyInfo[] activityMetadataHeaderAdapterProperties = typeof(WebServiceListenerActivityMetadataHeaderAdapter).GetProperties();
	}
}
