/*
 * Checks that the activity types named in the package's workflow elements file can be loaded and
 * are known to the workflow definition service's factory. It reads the type attribute of each
 * child of the Activities element and resolves each distinct name with Type.GetType. It then
 * compares the loaded types with the factory's activity types. Each failure adds an error to the
 * context and makes Validate return false. A missing elements file or any exception escaping the
 * inner loop is reported the same way.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using System.Collections.Generic;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Serialization;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Deployment.ComponentModel.Validation
{
	internal sealed class ActivityTypesValidator : DeploymentValidator 
	{
		#region ActivityTypesValidator

		internal ActivityTypesValidator(DeploymentPackage package) : base(package)
		{
		}

		internal override bool Validate(ValidationContext context)
		{
			bool isValid = true;
			XDocument xml = null;
			if (package.FileExists(Rs.FileNameWorkflowElements))
			{
			    try
			    {
			        // Resolved inside the try, so a missing engine or service ends in the outer
			        // catch as one error without a code.
			        IWorkflowDefinitionService wfDefinitionService = ((IServiceProviderEx)(IWorkflowEngine)context.Provider.GetService(typeof(IWorkflowEngine))).GetService<IWorkflowDefinitionService>();
					using (var reader = XmlReaderUtil.CreateSafeXmlReader(package.GetFileStream(Rs.FileNameWorkflowElements)))
						xml = XDocument.Load(reader);
					XNamespace metadata = "http://galvirix.com/sequence/2008/03/metadata";
					IEnumerable<string> activityTypes = from element in xml.Root.Element(metadata + "Workflow").Element(metadata + "Activities").Elements()
														 let type = element.Attribute("type").Value
														 where type != null
														 select type;
					List<Type> types = new List<Type>();
					Type tempType = null;
					// Distinct makes each type name load once and yield at most one error, however
					// many activities share it.
					foreach (string activityType in activityTypes.Distinct())
					{
						try
						{
							// Type.GetType returns null for a name it cannot find, handled below,
							// but can throw for a malformed name; the inner catch records that and
							// moves on to the next name.
							tempType = Type.GetType(activityType);
							if (tempType == null)
							{
								isValid = false;
								ValidationError nullError = new ValidationError(String.Format("Could not load activity type {0}.", activityType), 
									ValidationErrorLevel.Error, 
									"activity types validator",
                                    "KB000004",
                                    "Deployment Errors/KB000004.aspx");
								
								context.Errors.Add(nullError);
							}
							else
							{
								types.Add(tempType);
							}
						}
						catch (Exception activityTypeException)
						{
							isValid = false;
							ValidationError typeError = new ValidationError(activityTypeException.Message, ValidationErrorLevel.Error, "activity types validator", "KB000004", 
                                    "Deployment Errors/KB000004.aspx");
							context.Errors.Add(typeError);
						}
					}
					IEnumerable<Type> activities = wfDefinitionService.Factory.GetActivityTypes();
					// Except keeps the loaded types the factory does not list. For example,
					// package types A and B with a factory listing only A yield one error, for B.
					foreach (Type except in types.Except(activities))
					{
						isValid = false;
						context.Errors.Add(new ValidationError(string.Format("Activity type {0} is not defined in tblActivityTypes", except.AssemblyQualifiedName), 
							ValidationErrorLevel.Error, "activity types validator", "KB000002", 
                                    "Deployment Errors/KB000002.aspx"));
					}
			    }
			    catch (Exception ex)
			    {
			        isValid = false;
                    ValidationError validationError = new ValidationError(ex.Message, ValidationErrorLevel.Error, "activity types validator");
                    context.Errors.Add(validationError);
			    }
			}
			else
			{
                isValid = false;
				ValidationError validationError = new ValidationError( string.Format("The file {0} does not exists in the package.", Rs.FileNameWorkflowElements), ValidationErrorLevel.Error, "activity types validator", "KB000006", 
                                    "Deployment Errors/KB000006.aspx");
				context.Errors.Add(validationError);
			}
			return isValid;
		}

		#endregion
	}
}
