/*
 * Compares the database command timeout, the machine-wide maximum transaction timeout and, when
 * running under ASP.NET hosting, the script timeout against a timeout recommended for the
 * package's size. It adds one Warning or Info message per comparison to the validation context.
 * Hosting is detected through reflection over loaded System.Web assemblies.
 */
namespace SelleZo.Sequence.Deployment.ComponentModel.Validation
{
	using System;
	using System.Linq;
	using System.Reflection;
	using System.Transactions;
	using SelleZo.Sequence.Utility;
	using ValidationErrorLevel = SelleZo.Sequence.ComponentModel.ValidationErrorLevel;

	internal sealed class TimeoutValidator : DeploymentValidator
	{
		internal TimeoutValidator(DeploymentPackage package)
			: base(package)
		{
		}

		/// <summary>
		/// Always returns true, because every message it raises is a Warning or Info and never
		/// stops the import.
		/// </summary>
		internal override bool Validate(ValidationContext context)
		{
			// returns true if the import can continue, false if the import must abort
			bool result = true;

			// Get the database timeout.
			TimeSpan databaseTimeout = TimeSpan.FromSeconds(Math.Max(DeploymentService.MinImportTimeOut, ConfigUtil.GetDatabase().CommandTimeout));
			TimeSpan maximumTransactionTimeout = TransactionManager.MaximumTimeout;
			long packageBytes = package.Length;
			TimeSpan recommendedTimeout = RecomendedTimeout(packageBytes);
			// The script timeout is given two extra minutes on top of the recommended timeout. For
			// example, a 10-minute recommendation gives a 12-minute script threshold.
			TimeSpan recommendedScriptTimeout = recommendedTimeout.Add(TimeSpan.FromMinutes(2));

			// Only a timeout strictly below the recommendation is a Warning; equal or greater
			// timeouts get an Info message.
			if (databaseTimeout < recommendedTimeout) 
			{
				context.Errors.Add(new ValidationError(String.Format("The recommended timeout setting for a package of {0} bytes is {1}. Your current timeout is set to {2}. This may cause the import operation to abort prior to its completion. Consider changing the value of commandTimeout attribute in the database element of your application's configuration file.", packageBytes, recommendedTimeout, databaseTimeout), 
											   ValidationErrorLevel.Warning, 
											   "timeout validator",
											   "KB000015",
											   @"Deployment Errors/KB000015.aspx"));
			}
			else if (databaseTimeout == recommendedTimeout) 
			{
				context.Errors.Add(new ValidationError(String.Format("The recommended timeout setting for a package of {0} bytes is {1}. Your current timeout is equal to the recommended timeout.", packageBytes, recommendedTimeout, databaseTimeout), 
											   ValidationErrorLevel.Info, 
											   "timeout validator"));
			}
			else
			{
				context.Errors.Add(new ValidationError(String.Format("The recommended timeout setting for a package of {0} bytes is {1}. Your current timeout of {2} is greater than the recommended timeout.", packageBytes, recommendedTimeout, databaseTimeout), 
											   ValidationErrorLevel.Info, 
											   "timeout validator"));
			}

			// The transaction limit comes from TransactionManager.MaximumTimeout and is checked on
			// its own, so both warnings can be raised together.
			if (maximumTransactionTimeout < recommendedTimeout) 
			{
				context.Errors.Add(new ValidationError(String.Format("The recommended timeout setting for a package of a size of {0} bytes is {1}. The maximum transaction timeout defined for your server is set to {2}. This may cause the import operation to abort prior to its completion. Consider changing the settings for maximum transaction timeout in the machine.config file.", packageBytes, recommendedTimeout, maximumTransactionTimeout),
												ValidationErrorLevel.Warning, 
												"timeout validator",
												"KB000014",
												@"Deployment Errors/KB000014.aspx"));
			}
			else if (maximumTransactionTimeout == recommendedTimeout) 
			{
				context.Errors.Add(new ValidationError(String.Format("The recommended timeout setting for a package of {0} bytes is {1}. The maximum transaction timeout defined for your server is equal to the recommended timeout.", packageBytes, recommendedTimeout, maximumTransactionTimeout),
												ValidationErrorLevel.Info, 
												"timeout validator"));
			} 
			else 
			{
				context.Errors.Add(new ValidationError(String.Format("The recommended timeout setting for a package of {0} bytes is {1}. The maximum transaction timeout defined for your server of {2} is greater than the recommended timeout.", packageBytes, recommendedTimeout, maximumTransactionTimeout),
												ValidationErrorLevel.Info, 
												"timeout validator"));
			}

			// Stays at zero when the process is not hosted, and the script check is then skipped
			// entirely.
			TimeSpan hostedScriptTimeout = TimeSpan.Zero;
			if (IsHosted(ref hostedScriptTimeout)) 
			{
				if (hostedScriptTimeout < recommendedScriptTimeout) 
				{
					context.Errors.Add(new ValidationError(String.Format("The recommended script timeout setting for a package of {0} bytes is {1}. Your current script timeout is set to {2}. This may cause the import operation to abort prior to its completion. Consider changing the value of executionTimeout attribute in the httpRuntime element of your application's configuration file.", packageBytes, recommendedScriptTimeout, hostedScriptTimeout),
												   ValidationErrorLevel.Warning, 
												   "timeout validator",
												   "KB000013",
												   @"Deployment Errors/KB000013.aspx"));
					// These early returns only skip the remaining script messages; the result is
					// still true.
					return result;
				}

				if (hostedScriptTimeout == recommendedScriptTimeout) 
				{
					context.Errors.Add(new ValidationError(String.Format("The recommended script timeout setting for a package of {0} bytes is {1}. Your current script timeout is equal to the recommended script timeout.", packageBytes, recommendedScriptTimeout, hostedScriptTimeout),
													  ValidationErrorLevel.Info, 
													  "timeout validator"));
					return result;
				}

				context.Errors.Add(new ValidationError(String.Format("The recommended script timeout setting for a package of {0} bytes is {1}. Your current script timeout of {2} is greater than the recommended script timeout.", packageBytes, recommendedScriptTimeout, hostedScriptTimeout),
													  ValidationErrorLevel.Info, 
													  "timeout validator"));
			}
			return result;
		}

		/// <summary>
		/// Divides by 2^20 and rounds to two decimals, with midpoint values rounded away from zero.
		/// For example, 1,572,864 bytes gives 1.5.
		/// </summary>
		private double ConvertBytesToMegaBytes(long bytes)
		{
			return (Math.Round(bytes / Math.Pow(2, 20), 2, MidpointRounding.AwayFromZero));
		}

		/// <summary>
		/// Allows 69,000 bytes per minute. A 690,000-byte package gives 10 × 60 = 600 seconds. The
		/// result is raised to MinImportTimeOut if that value is larger.
		/// </summary>
		private TimeSpan RecomendedTimeout(long bytes)
		{
			return TimeSpan.FromSeconds(Math.Max(DeploymentService.MinImportTimeOut, (bytes / 69000d) * 60)); 
		}

		/// <summary>
		/// Reaches System.Web types only through reflection over assemblies already loaded in the
		/// current AppDomain. It returns true and fills scriptTimeout only when
		/// HostingEnvironment.IsHosted is true.
		/// </summary>
		public bool IsHosted(ref TimeSpan scriptTimeout)
		{
			try
			{
				// Several assemblies can match the prefix, so the loop keeps looking until one of
				// them contains HostingEnvironment.
				foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies().Where(a => a.FullName.StartsWith("System.Web")))
				{
					var hostEnvType = assembly.GetType("System.Web.Hosting.HostingEnvironment");
					if (hostEnvType != null)
					{
						var prop = hostEnvType.GetProperty("IsHosted", BindingFlags.Public | BindingFlags.Static | BindingFlags.GetProperty);
						if (prop != null)
						{
							object val = prop.GetValue(null, null);
							if (val is bool)
							{
								var result = (bool)val;
								if (result) 
								{
									var httpCtxType = assembly.GetType("System.Web.HttpContext");
									// If there is no current HttpContext, the later instance call
									// on a null target throws, and the catch below turns that into
									// false.
									var httpCtx = httpCtxType.InvokeMember("Current", BindingFlags.Public | BindingFlags.Static | BindingFlags.GetProperty, null, null, null);
									var server = httpCtxType.InvokeMember("Server", BindingFlags.Public | BindingFlags.Instance | BindingFlags.GetProperty, null, httpCtx, null);
									var serverType = server.GetType();
									// ScriptTimeout is read as whole seconds and cast to int.
									scriptTimeout = TimeSpan.FromSeconds((int)serverType.InvokeMember("ScriptTimeout", BindingFlags.Public | BindingFlags.Instance | BindingFlags.GetProperty, null, server, null));
								}
								// Returns on the first assembly whose IsHosted property yields a
								// bool, whether that value is true or false.
								return result;
							}
						}
					}
				}
			}
			catch { }
			// Any reflection failure is swallowed and treated as not hosted.
			return false;
		}
	}
}
