/*
 * Exports a solution into a deployment package and imports one back, and stores, reads and deletes
 * saved deployment versions through the engine's data provider. Each export or import builds a
 * fresh set of three deployment managers that share one definition, runs them in a fixed order,
 * and routes their progress events to design-time trace messages. Definitions come from
 * CreateExportDefinitions or CreateImportDefinitions, which also open a trace log named after the
 * solution. Export and Import dispose the definition when they finish, so each definition serves
 * one run. An import runs every manager inside a single transaction. Validators listed in an
 * embedded XML resource are loaded at start-up, and Validate runs them in their declared order.
 */
using SelleZo.Sequence.Deployment.ComponentModel.Validation;
using SelleZo.Sequence.Deployment.Mappings;
using SelleZo.Sequence.Deployment.Solutions.ComponentModel.Validation;
using SelleZo.Sequence.Deployment.Solutions.DeploymentManagers;
using SelleZo.Sequence.Deployment.Solutions.Providers;
using SelleZo.Sequence.Deployment.Utility;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Net;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Transactions;
using System.Xml;
using System.Xml.Linq;

namespace SelleZo.Sequence.Deployment.Solutions
{
	using SelleZo.Sequence.Deployment.Solutions.DeploymentManagers;
	public class SolutionDeploymentService : WorkflowEngineService, ISolutionDeploymentService, ISolutionDeploymentServiceInternal
	{
		/// <summary>
		/// Upper bound on the sanitized solution name used in trace log file names;
		/// MakeValidFileName stops once the name reaches this many characters.
		/// </summary>
		internal const int MaxLogFileNameLength = 100;

		/// <summary>
		/// Static, so registrations from every service instance are serialized, even though the
		/// validator caches below belong to each instance.
		/// </summary>
		private static object lockObject = new object();
		/// <summary>
		/// Floor, in seconds, for the import transaction timeout; Import takes the larger of this
		/// and the database command timeout.
		/// </summary>
		internal static readonly double MinImportTimeOut = 600.0;

		/// <summary>
		/// Validator types keyed by their declared order, so enumerating Values runs them in
		/// ascending order. Order values must be unique, because SortedList.Add throws
		/// ArgumentException on a repeated key.
		/// </summary>
		private SortedList<int, Type> validatorsCache;

		/// <summary>
		/// Used as a set of validator types already registered, so registering the same assembly
		/// twice adds nothing.
		/// </summary>
		private Dictionary<Type, Type> distinctsValidators;

		public SolutionDeploymentService()
		{
			this.validatorsCache = new SortedList<int, Type>();
			this.distinctsValidators = new Dictionary<Type, Type>();
		}

		protected internal override void OnStarted()
		{
			// Validators from this assembly are loaded before base start-up completes, so Validate
			// has them as soon as the service runs.
			this.RegisterDeploymentValidators(null);
			base.OnStarted();
		}

		/// <summary>
		/// Builds new managers on every call, all sharing the definition; the array order (product
		/// version, mappings, workflow elements) is the order in which Export and Import run them.
		/// </summary>
		private DeploymentManager[] CreateDeploymentManagers(SolutionDeploymentDefinition definition)
		{
			DeploymentManager[] deploymentManager = null;
			deploymentManager = new DeploymentManager[]
			{
				new ProductVersionDeploymentManager(this)
				{
					Definition = definition
				},
				new ObsMappingsDeploymentManager(this)
				{
					Definition = definition
				},
				new WorkflowElementsDeploymentManager(this)
				{
					Definition = definition
				}
			};
			// Each manager's lifecycle and per-item events are hooked to the trace handlers below,
			// which is how progress reaches the trace log.
			for (int i = 0; i < deploymentManager.Length; i++)
			{
				deploymentManager[i].ExportStarted += new EventHandler<DeploymentProcessManagerEventArgs>(this.SolutionDeploymentService_ExportStarted);
				deploymentManager[i].ImportStarted += new EventHandler<DeploymentProcessManagerEventArgs>(this.SolutionDeploymentService_ImportStarted);
				deploymentManager[i].ImportCompleted += new EventHandler<DeploymentProcessManagerEventArgs>(this.SolutionDeploymentService_ImportCompleted);
				deploymentManager[i].ExportCompleted += new EventHandler<DeploymentProcessManagerEventArgs>(this.SolutionDeploymentService_ExportCompleted);
				deploymentManager[i].ItemExporting += new EventHandler<DeploymentProcessItemEventArgs>(this.SolutionDeploymentService_ItemExporting);
				deploymentManager[i].ItemExported += new EventHandler<DeploymentProcessItemEventArgs>(this.SolutionDeploymentService_ItemExported);
				deploymentManager[i].ItemImporting += new EventHandler<DeploymentProcessItemEventArgs>(this.SolutionDeploymentService_ItemImporting);
				deploymentManager[i].ItemImported += new EventHandler<DeploymentProcessItemEventArgs>(this.SolutionDeploymentService_ItemImported);
			}
			return deploymentManager;
		}

		public void AddDeploymentVersion(SolutionDeploymentVersion version, byte[] package, string fileName)
		{
			try
			{
				// The stored content type is derived from fileName through MimeTypes, not from the
				// package bytes.
				string contentType = MimeTypes.GetContentType(fileName);
				base.Engine.GetDataProviderWithCheck<ISolutionDeploymentDataProvider>().AddDeploymentVersion(version, package, contentType);
			}
			catch (Exception ex)
			{
				DeploymentException deploymentException = null;
				// A provider error whose message mentions "unique index", in any case, is reported
				// as a duplicate version name; any other error is wrapped, with the original kept
				// as the inner exception.
				if (ex.Message.IndexOf("unique index", StringComparison.InvariantCultureIgnoreCase) != -1)
				{
					deploymentException = new DeploymentException(Rs.VersionNameAlreadyExists);
				}
				else
				{
					deploymentException = new DeploymentException(ex.Message, ex);
				}
				throw deploymentException;
			}
		}

		/// <summary>
		/// Reads the solution only for its name. The trace log goes to ExportLogs under the shared
		/// resources path and is named from the sanitized name and the local time to the minute;
		/// for example, a solution "Q1/Q2" logs to a file whose name starts with "Q1_Q2_".
		/// </summary>
		SolutionDeploymentDefinition ISolutionDeploymentService.CreateExportDefinitions(string packagePath, string sharedResourcesPath, Guid solutionId)
		{
			SolutionExportDefinition solutionExportDefinition = new SolutionExportDefinition(packagePath, sharedResourcesPath, solutionId);
			Solution solution = base.Engine.GetServiceWithCheck<IWorkflowDefinitionService>().GetSolution(solutionId);
			string traceLogPath = Path.Combine(sharedResourcesPath, string.Format("ExportLogs\\{0}_{1:yyyy_MM_dd_HH_mm}.svclog", this.MakeValidFileName(solution.Name), DateTime.Now));
			solutionExportDefinition.CreateTraceLog(traceLogPath);
			return solutionExportDefinition;
		}

		SolutionDeploymentDefinition ISolutionDeploymentService.CreateImportDefinitions(string packagePath, string sharedResourcesPath, SolutionImportType importType)
		{
			// Opens the package twice, once for the id and once for the name; each read throws a
			// DeploymentException when the workflow elements file is missing.
			Guid solutionId = this.GetSolutionIdFromPackage(packagePath);
			string solutionName = (this as ISolutionDeploymentServiceInternal).GetSolutionNameFromPackage(packagePath);
			string traceLogPath = Path.Combine(sharedResourcesPath, string.Format("ImportLogs\\{0}_{1:yyyy_MM_dd_HH_mm}.svclog", this.MakeValidFileName(solutionName), DateTime.Now));
			// The import type is stored on the definition, and Import checks it later through
			// VerifyImportMode.
			SolutionImportDefinition solutionImportDefinition = new SolutionImportDefinition(packagePath, sharedResourcesPath, solutionId, importType);
			solutionImportDefinition.CreateTraceLog(traceLogPath);
			return solutionImportDefinition;
		}

		public void DeleteDeploymentVersion(int versionId)
		{
			base.Engine.GetDataProviderWithCheck<ISolutionDeploymentDataProvider>().DeleteDeploymentVersion(versionId);
		}

		byte[] ISolutionDeploymentService.Export(SolutionDeploymentDefinition definition)
		{
			// A definition of another type is not rejected: no manager runs, and the bytes of a
			// package that no manager wrote to are returned.
			SolutionExportDefinition solutionExportDefinition = definition as SolutionExportDefinition;
			DeploymentManager[] managers = this.CreateDeploymentManagers(definition);
			using (DeploymentPackage deploymentPackage = new DeploymentPackage(definition.PackagePath, false))
			{
				if (solutionExportDefinition != null)
				{
					using (new DeploymentScope(solutionExportDefinition.LogFile))
					{
						try
						{
							// Any existing file at the package path is deleted before the managers
							// write.
							if (File.Exists(definition.PackagePath))
							{
								File.Delete(definition.PackagePath);
							}
							// Managers run in the order fixed by CreateDeploymentManagers; an
							// exception from one stops the rest and reaches the caller after the
							// definition is disposed.
							for (int i = 0; i < managers.Length; i++)
							{
								managers[i].Export(deploymentPackage, solutionExportDefinition);
							}
						}
						finally
						{
							// Disposing here, even on failure, means the definition cannot be
							// reused for another run.
							solutionExportDefinition.Dispose();
						}
					}
				}
				
				return deploymentPackage.ToByteArray();
			}
		}

		public SolutionDeploymentVersion GetDeploymentVersion(int versionId, Guid solutionId)
		{
			return base.Engine.GetDataProviderWithCheck<ISolutionDeploymentDataProvider>().GetDeploymentVersion(versionId, solutionId);
		}

		public SolutionDeploymentVersion GetDeploymentVersion(string name, Guid solutionId)
		{
			return base.Engine.GetDataProviderWithCheck<ISolutionDeploymentDataProvider>().GetDeploymentVersion(name, solutionId);
		}

		/// <summary>
		/// contentType comes back as the provider stored it, which AddDeploymentVersion derived
		/// from the file name.
		/// </summary>
		public byte[] GetDeploymentVersionPackage(int versionId, out string contentType)
		{
			return base.Engine.GetDataProviderWithCheck<ISolutionDeploymentDataProvider>().GetDeploymentVersionPackage(versionId, out contentType);
		}

		public IEnumerable<SolutionDeploymentVersion> GetDeploymentVersions(Guid solutionId)
		{
			return base.Engine.GetDataProviderWithCheck<ISolutionDeploymentDataProvider>().GetDeploymentVersions(solutionId);
		}

		void ISolutionDeploymentService.Import(SolutionDeploymentDefinition definition)
		{
			SolutionImportDefinition solutionImportDefinition = definition as SolutionImportDefinition;
			DeploymentManager[] managers = this.CreateDeploymentManagers(definition);
			// The managers are built before this check, but a wrong definition type stops the
			// import before any of them runs.
			if (solutionImportDefinition == null)
			{
				throw DeploymentThrowUtil.DeploymentException(string.Format("The definitions are not of the correct type. The definition should be of type {0}.", typeof(ImportDefinitions).Name));
			}
			using (new DeploymentScope(solutionImportDefinition.LogFile))
			{
				try
				{
					DeploymentPackage deploymentPackage = null;
					try
					{
						deploymentPackage = this.GetDeploymentPackage(solutionImportDefinition);
						// Example: a command timeout of 30 seconds gives 600 seconds, and one of
						// 1200 gives 1200.
						double timeoutSeconds = Math.Max(SolutionDeploymentService.MinImportTimeOut, ConfigUtil.GetDatabase().CommandTimeout);
						// The mode is checked against the solutions already in the engine before
						// any transaction opens, so a wrong mode changes nothing.
						if (!this.VerifyImportMode(solutionImportDefinition.SolutionId, solutionImportDefinition.ImportType))
						{
							throw DeploymentThrowUtil.DeploymentException("Incorrect import mode.");
						}
						TimeSpan timeSpan = TimeSpan.FromSeconds(timeoutSeconds);
						// Trace failures are swallowed so that logging cannot stop the import. The
						// maximum timeout is logged because System.Transactions caps a scope's
						// timeout at TransactionManager.MaximumTimeout.
						try
						{
							DiagnosticUtility.Designtime.TraceInformation(string.Format("Transaction Timeout: {0}, Max Transaction Timeout: {1}", timeSpan, TransactionManager.MaximumTimeout));
						}
						catch
						{
						}
						// Required joins an ambient transaction when one exists and otherwise
						// starts one, so the changes from all managers commit together or not at
						// all.
						using (TransactionScope transactionScope = new TransactionScope(TransactionScopeOption.Required, timeSpan))
						{
							try
							{
								for (int i = 0; i < managers.Length; i++)
								{
									managers[i].Import(deploymentPackage, solutionImportDefinition);
								}
								// Complete is called only after every manager succeeds; leaving
								// the scope without it rolls everything back.
								transactionScope.Complete();
							}
							catch (Exception ex)
							{
								// A CheckoutException carried as the inner exception is thrown on
								// its own, so callers see it without the wrapper.
								if (ex.InnerException != null && ex.InnerException is System.ComponentModel.Design.CheckoutException)
								{
									throw ex.InnerException;
								}
								throw ex;
							}
						}
					}
					catch
					{
						throw;
					}
					finally
					{
						// The package is still null when GetDeploymentPackage threw, hence the
						// check.
						if (deploymentPackage != null)
						{
							deploymentPackage.Dispose();
						}
					}
				}
				finally
				{
					// The definition is disposed whether the import succeeded or not.
					solutionImportDefinition.Dispose();
				}
			}
		}

		/// <summary>
		/// Adds the validators listed in the assembly's embedded SolutionDeploymentValidators.xml;
		/// null means this service's own assembly, which OnStarted registers.
		/// </summary>
		public void RegisterDeploymentValidators(Assembly assembly)
		{
			if (assembly == null)
			{
				assembly = typeof(SolutionDeploymentService).Assembly;
			}
			lock (SolutionDeploymentService.lockObject)
			{
				this.LoadDeploymentValidators(assembly);
			}
		}

		public void UpdateDeploymentVersion(int versionId, string comments, string remarks)
		{
			base.Engine.GetDataProviderWithCheck<ISolutionDeploymentDataProvider>().UpdateDeploymentVersion(versionId, comments, remarks);
		}

		/// <summary>
		/// Reads the mappings from the package with a standalone mappings manager, without running
		/// an import and without the trace handlers attached.
		/// </summary>
		public MemberMappingCollection[] GetMappings(SolutionImportDefinition definition)
		{
			ObsMappingsDeploymentManager obsMappingsDeploymentManager = new ObsMappingsDeploymentManager(this);
			obsMappingsDeploymentManager.Definition = definition;
			DeploymentPackage deploymentPackage = this.GetDeploymentPackage(definition);
			return obsMappingsDeploymentManager.GetMappings(deploymentPackage);
		}

		public bool Validate(SelleZo.Sequence.Deployment.ComponentModel.ValidationContext context, string packagePath, SolutionImportType importType, Guid solutionId)
		{
			// The cached validators run only when this package-level check passes.
			bool isValid = new SolutionPackageValidator(packagePath, importType, solutionId).Validate(context);
			if (isValid)
			{
				// The package stays open for the whole loop and is disposed after the last
				// validator.
				using (DeploymentPackage deploymentPackage = this.GetDeploymentPackage(packagePath))
				foreach (Type validatorType in this.validatorsCache.Values)
				{
					// Each registered type must declare a constructor, public or not, that takes
					// exactly the package's runtime type; every call builds a new validator
					// instance.
					DeploymentValidator deploymentValidator = (DeploymentValidator)validatorType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.CreateInstance, null, new Type[]
					{
						deploymentPackage.GetType()
					}, null).Invoke(new object[]
					{
						deploymentPackage
					});
					try
					{
						// &= still evaluates every validator after a failure, so the context
						// collects results from all of them. A validator that throws
						// FileNotFoundException leaves isValid unchanged.
						isValid &= deploymentValidator.Validate(context);
					}
					catch (FileNotFoundException)
					{
					}
				}
			}
			return isValid;
		}

		public bool ValidateImportedPackage(string packagePath, Guid solutionId, SolutionImportType importType)
		{
			// Starts as true for Import and false for any other type; the switch below overwrites
			// it only for Import and RestoreFrom, so every other type returns false.
			bool result = importType == SolutionImportType.Import;
			IWorkflowDefinitionService serviceWithCheck = base.Engine.GetServiceWithCheck<IWorkflowDefinitionService>();
			try
			{
				Guid solutionIdFromPackage = this.GetSolutionIdFromPackage(packagePath);
				Solution solution = null;
				// An empty id skips the lookup, so solution stays null.
				if (solutionIdFromPackage != Guid.Empty)
				{
					serviceWithCheck.TryGetSolution(solutionIdFromPackage, out solution);
				}
				switch (importType)
				{
					case SolutionImportType.Import:
						// Import is allowed only when no solution with the package's id exists
						// yet.
						result = (solution == null);
						break;
					case SolutionImportType.RestoreFrom:
						// Restoring is allowed only into the solution whose id the package
						// carries.
						result = (solutionIdFromPackage == solutionId);
						break;
				}
			}
			catch (NullReferenceException)
			{
				// A package without a Solution element or Id makes GetSolutionIdFromPackage throw
				// NullReferenceException, which is reported here as a package that contains no
				// solution.
				throw new DeploymentException(Rs.ExPackageDoesNotContainSolution);
			}
			return result;
		}

		public bool ValidateImportedPackageTimeZone(string packagePath, out string errorMessage)
		{
			bool result = true;
			errorMessage = null;
			using (DeploymentPackage deploymentPackage = new DeploymentPackage(packagePath, true))
			{
				// A package with no recorded time zone also fails, with a message saying the zones
				// may differ.
				if (deploymentPackage.EngineTimeZone == null)
				{
					result = false;
					errorMessage = "The time zone of the package may be different than the time zone of the system.";
				}
				else if (deploymentPackage.EngineTimeZone != base.Engine.GetEngineTimeZone())
				{
					result = false;
					errorMessage = "The time zone of the package is different than the time zone of the system.";
				}
			}
			return result;
		}

		private void SolutionDeploymentService_ImportStarted(object sender, DeploymentProcessManagerEventArgs e)
		{
			string importedExportedObjectType = this.GetImportedExportedObjectType((DeploymentManager)sender);
			DiagnosticUtility.Designtime.TraceInformation("Import of {0} has started.", new object[]
			{
				importedExportedObjectType
			});
		}

		/// <summary>
		/// Item handlers prefer the manager's CustomMessage and fall back to a message built from
		/// the item name and type.
		/// </summary>
		private void SolutionDeploymentService_ItemImporting(object sender, DeploymentProcessItemEventArgs e)
		{
			if (string.IsNullOrEmpty(e.CustomMessage))
			{
				DiagnosticUtility.Designtime.TraceInformation("Import of {0} {1} has started.", new object[]
				{
					e.ItemName,
					e.ItemType
				});
				return;
			}
			DiagnosticUtility.Designtime.TraceInformation(e.CustomMessage);
		}

		private void SolutionDeploymentService_ItemImported(object sender, DeploymentProcessItemEventArgs e)
		{
			// Import items can also end in Warning, which is traced with the item's error; any
			// other status is ignored.
			switch (e.Status)
			{
				case DeploymentProcessItemStatus.Success:
					if (string.IsNullOrEmpty(e.CustomMessage))
					{
						DiagnosticUtility.Designtime.TraceInformation("Import of {0} {1} was successfully completed.", new object[]
						{
							e.ItemName,
							e.ItemType
						});
						return;
					}
					DiagnosticUtility.Designtime.TraceInformation(e.CustomMessage);
					return;
				case DeploymentProcessItemStatus.Failure:
					if (string.IsNullOrEmpty(e.CustomMessage))
					{
						DiagnosticUtility.Designtime.TraceException(string.Format("Import of {0} {1} has failed.", e.ItemName, e.ItemType), e.Error);
						return;
					}
					DiagnosticUtility.Designtime.TraceException(e.CustomMessage, e.Error);
					return;
				case DeploymentProcessItemStatus.Warning:
					if (string.IsNullOrEmpty(e.CustomMessage))
					{
						DiagnosticUtility.Designtime.TraceWarning(string.Format("Error occurred during the import of {0} {1}.", e.ItemName, e.ItemType), e.Error);
						return;
					}
					DiagnosticUtility.Designtime.TraceWarning(e.CustomMessage, e.Error);
					return;
				default:
					return;
			}
		}

		private void SolutionDeploymentService_ExportStarted(object sender, DeploymentProcessManagerEventArgs e)
		{
			string importedExportedObjectType = this.GetImportedExportedObjectType((DeploymentManager)sender);
			DiagnosticUtility.Designtime.TraceInformation("Export of {0} has started.", new object[]
			{
				importedExportedObjectType
			});
		}

		private void SolutionDeploymentService_ItemExporting(object sender, DeploymentProcessItemEventArgs e)
		{
			if (string.IsNullOrEmpty(e.CustomMessage))
			{
				DiagnosticUtility.Designtime.TraceInformation("Export of {0} {1} has started.", new object[]
				{
					e.ItemName,
					e.ItemType
				});
				return;
			}
			DiagnosticUtility.Designtime.TraceInformation(e.CustomMessage);
		}

		private void SolutionDeploymentService_ItemExported(object sender, DeploymentProcessItemEventArgs e)
		{
			// Only Success and Failure are traced for exported items; any other status, including
			// Warning, is dropped.
			switch (e.Status)
			{
				case DeploymentProcessItemStatus.Success:
					if (string.IsNullOrEmpty(e.CustomMessage))
					{
						DiagnosticUtility.Designtime.TraceInformation("Export of {0} {1} was successfully completed.", new object[]
						{
							e.ItemName,
							e.ItemType
						});
						return;
					}
					DiagnosticUtility.Designtime.TraceInformation(e.CustomMessage);
					return;
				case DeploymentProcessItemStatus.Failure:
					if (string.IsNullOrEmpty(e.CustomMessage))
					{
						DiagnosticUtility.Designtime.TraceException(string.Format("Export of {0} {1} has failed.", e.ItemName, e.ItemType), e.Error);
						return;
					}
					DiagnosticUtility.Designtime.TraceException(e.CustomMessage, e.Error);
					return;
				default:
					return;
			}
		}

		private void SolutionDeploymentService_ExportCompleted(object sender, DeploymentProcessManagerEventArgs e)
		{
			string importedExportedObjectType = this.GetImportedExportedObjectType((DeploymentManager)sender);
			// Only Success and Failure produce a trace; other statuses are ignored.
			switch (e.Status)
			{
				case DeploymentProcessItemStatus.Success:
					DiagnosticUtility.Designtime.TraceInformation("Export of {0} was successfully completed.", new object[]
					{
						importedExportedObjectType
					});
					return;
				case DeploymentProcessItemStatus.Failure:
					DiagnosticUtility.Designtime.TraceException(string.Format("Export of {0} has failed.", importedExportedObjectType), e.Error);
					return;
				default:
					return;
			}
		}

		private void SolutionDeploymentService_ImportCompleted(object sender, DeploymentProcessManagerEventArgs e)
		{
			string importedExportedObjectType = this.GetImportedExportedObjectType((DeploymentManager)sender);
			// As with exports, only Success and Failure are traced.
			switch (e.Status)
			{
				case DeploymentProcessItemStatus.Success:
					DiagnosticUtility.Designtime.TraceInformation("Import of {0} was successfully completed.", new object[]
					{
						importedExportedObjectType
					});
					return;
				case DeploymentProcessItemStatus.Failure:
					DiagnosticUtility.Designtime.TraceException(string.Format("Import of {0} has failed.", importedExportedObjectType), e.Error);
					return;
				default:
					return;
			}
		}

		/// <summary>
		/// Replaces each character that the platform forbids in file names with an underscore and
		/// keeps at most MaxLogFileNameLength characters, so "Q1/Q2" becomes "Q1_Q2". A null name
		/// throws.
		/// </summary>
		private string MakeValidFileName(string fileName)
		{
			StringBuilder stringBuilder = new StringBuilder();
			char[] invalidFileNameChars = Path.GetInvalidFileNameChars();
			for (int i = 0; i < fileName.Length; i++)
			{
				char c = fileName[i];
				if (invalidFileNameChars.Contains(c))
				{
					stringBuilder.Append("_");
				}
				else
				{
					stringBuilder.Append(c);
				}
				// Each pass appends exactly one character, so the length reaches the limit exactly
				// and the loop stops there.
				if (stringBuilder.Length == SolutionDeploymentService.MaxLogFileNameLength)
				{
					break;
				}
			}
			return stringBuilder.ToString();
		}

		private Guid GetSolutionIdFromPackage(string packagePath)
		{
			Guid empty = Guid.Empty;
			using (DeploymentPackage deploymentPackage = new DeploymentPackage(packagePath, true))
			{
				// The solution element is read from the workflow elements file inside the package.
				if (!deploymentPackage.FileExists(Rs.FileNameWorkflowElements))
				{
					throw DeploymentThrowUtil.DeploymentException("Deployment definitions file not found.");
				}
				XDocument xDocument = null;
				using (XmlReader xmlReader = XmlReaderUtil.CreateSafeXmlReader(deploymentPackage.GetFileStream(Rs.FileNameWorkflowElements)))
				{
					xDocument = XDocument.Load(xmlReader);
				}
				XNamespace xNamespace = "http://pmnsoft.com/sequence/2008/03/metadata";
				// Takes the first root child whose local name ends with "Solution" and parses its
				// Id element in the metadata namespace. A missing element throws
				// NullReferenceException, and a malformed Id throws FormatException.
				empty = new Guid(xDocument.Root.Elements().FirstOrDefault((XElement e) => e.Name.LocalName.EndsWith("Solution")).Element(xNamespace + "Id").Value);
			}
			return empty;
		}

		string ISolutionDeploymentServiceInternal.GetSolutionNameFromPackage(string packagePath)
		{
			string result = string.Empty;
			using (DeploymentPackage deploymentPackage = new DeploymentPackage(packagePath, true))
			{
				if (!deploymentPackage.FileExists(Rs.FileNameWorkflowElements))
				{
					throw DeploymentThrowUtil.DeploymentException("Deployment definitions file not found.");
				}
				XDocument xDocument = null;
				using (XmlReader xmlReader = XmlReaderUtil.CreateSafeXmlReader(deploymentPackage.GetFileStream(Rs.FileNameWorkflowElements)))
				{
					xDocument = XDocument.Load(xmlReader);
				}
				XNamespace xNamespace = "http://pmnsoft.com/sequence/2008/03/metadata";
				// Same lookup as GetSolutionIdFromPackage, but returns the text of the Name
				// element.
				result = xDocument.Root.Elements().FirstOrDefault((XElement e) => e.Name.LocalName.EndsWith("Solution")).Element(xNamespace + "Name").Value;
			}
			return result;
		}

		private bool VerifyImportMode(Guid solutionId, SolutionImportType importType)
		{
			IWorkflowDefinitionService serviceWithCheck = base.Engine.GetServiceWithCheck<IWorkflowDefinitionService>();
			Solution solution = null;
			serviceWithCheck.TryGetSolution(solutionId, out solution);
			// Reduces to two cases: no existing solution with a type other than RestoreFrom, or an
			// existing solution with a type other than Import. So Import needs a new solution,
			// RestoreFrom needs an existing one, and any other type passes either way.
			return (solution == null && importType != SolutionImportType.RestoreFrom) || (solution != null && importType == SolutionImportType.RestoreFrom) || (solution == null && importType != SolutionImportType.RestoreFrom) || (solution != null && importType != SolutionImportType.Import);
		}

		private string GetImportedExportedObjectType(DeploymentManager manager)
		{
			string result = string.Empty;
			// The mappings manager matches neither check and yields an empty string, so its trace
			// messages show a blank object name.
			if (manager is ProductVersionDeploymentManager)
			{
				result = "the product version";
			}
			if (manager is WorkflowElementsDeploymentManager)
			{
				result = "a solution";
			}
			return result;
		}

		/// <summary>
		/// The caller owns the returned package and must dispose it.
		/// </summary>
		internal DeploymentPackage GetDeploymentPackage(SolutionImportDefinition definition)
		{
			DeploymentPackage result = null;
			// A null definition, such as one from a failed as-cast, raises a DeploymentException.
			if (definition == null)
			{
				throw DeploymentThrowUtil.DeploymentException(string.Format("The definitions are not of the correct type. The definitions should be of type {0}.", typeof(ImportDefinitions).Name));
			}
			result = this.GetDeploymentPackage(definition.PackagePath);
			return result;
		}

		internal DeploymentPackage GetDeploymentPackage(string packagePath)
		{
			DeploymentPackage result = null;
			// A missing file is reported with its path before the package is opened.
			if (!File.Exists(packagePath))
			{
				throw DeploymentThrowUtil.DeploymentException(string.Format("The deployment package is not found at {0}", packagePath));
			}
			try
			{
				result = new DeploymentPackage(packagePath, true);
			}
			catch
			{
				throw;
			}
			return result;
		}

		private void LoadDeploymentValidators(Assembly assembly)
		{
			XDocument xDocument = null;
			// The stream comes from GetDeploymentValidatorsResourceStream, which throws when the
			// assembly has no such resource.
			using (XmlReader xmlReader = XmlReaderUtil.CreateSafeXmlReader(this.GetDeploymentValidatorsResourceStream(assembly)))
			{
				xDocument = XDocument.Load(xmlReader);
			}
			if (xDocument != null)
			{
				IEnumerable<XElement> validatorElements = xDocument.Root.Elements("validator");
				int order = 0;
				Type type = null;
				foreach (XElement validatorElement in validatorElements)
				{
					// An unparsable order leaves 0; a missing order or type attribute throws
					// NullReferenceException on Value.
					int.TryParse(validatorElement.Attribute("order").Value, out order);
					// Type.GetType returns null for a name it cannot resolve.
					type = Type.GetType(validatorElement.Attribute("type").Value);
					// Entries with order 0 or an unresolved type are skipped, as are types already
					// registered from any assembly; a new type that reuses an existing order makes
					// SortedList.Add throw.
					if (order != 0 && type != null && !this.distinctsValidators.ContainsKey(type))
					{
						this.validatorsCache.Add(order, type);
						this.distinctsValidators.Add(type, type);
					}
				}
			}
		}

		private Stream GetDeploymentValidatorsResourceStream(Assembly assembly)
		{
			string resourceName = "SolutionDeploymentValidators.xml";
			string[] manifestResourceNames = assembly.GetManifestResourceNames();
			for (int i = 0; i < manifestResourceNames.Length; i++)
			{
				string manifestResourceName = manifestResourceNames[i];
				// Matching the suffix, ignoring case, finds the resource whatever namespace prefix
				// the assembly gives it; the first match wins.
				if (manifestResourceName.EndsWith(resourceName, StringComparison.InvariantCultureIgnoreCase))
				{
					return assembly.GetManifestResourceStream(manifestResourceName);
				}
			}
			throw DeploymentThrowUtil.ResourceFileDoesNotExist(resourceName, assembly);
		}
	}
}
