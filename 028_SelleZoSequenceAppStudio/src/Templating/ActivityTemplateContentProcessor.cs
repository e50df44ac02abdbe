/*
 * Expands $token$ placeholders in an activity template's text before it is parsed as XML. Each
 * token's name, with its dollar signs stripped, is looked up first among the built-in callbacks in
 * a static table, then in the context's parameter table. Tokens found in neither are left
 * unchanged. One processor instance per build keeps ten GUID slots, so repeated $guidN$ tokens in
 * the same content get the same value, while the context supplies the cached activity name.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.AppStudio.Templating
{
	internal class ActivityTemplateContentProcessor
	{
		/// <summary>
		/// Matches a dollar, a run of ASCII letters or digits, and a dollar; characters such as '_'
		/// or '-' stop a match, and '$$' matches as an empty token.
		/// </summary>
		private static readonly Regex templateRegex;
		private static Dictionary<string, MatchEvaluatorDelegate> buildInMatchEvaluatorCallbacks;
		/// <summary>
		/// Slots for $guid1$ to $guid10$; Guid.Empty marks a slot not yet used.
		/// </summary>
		private Guid[] guids = new Guid[10];

		private ActivityTemplateBuilderContext context;
		private ActivityTemplateBuilder templateBuilder;

		static ActivityTemplateContentProcessor()
		{
			templateRegex = new Regex(@"\$[A-Z0-9]*\$", RegexOptions.Singleline | RegexOptions.IgnoreCase | RegexOptions.Compiled);
			// Keys are compared ignoring case and are stored without dollar signs, as
			// NormalizeParameterName produces them.
			buildInMatchEvaluatorCallbacks = new Dictionary<string, MatchEvaluatorDelegate>(StringComparer.OrdinalIgnoreCase);
			buildInMatchEvaluatorCallbacks["activitytype"] = ActivityTypeCallback;
			buildInMatchEvaluatorCallbacks["activityname"] = ActivityNameCallback;
			buildInMatchEvaluatorCallbacks["activitydescription"] = ActivityDescriptionCallback;
			buildInMatchEvaluatorCallbacks["guid1"] = GuidXCallback;
			buildInMatchEvaluatorCallbacks["guid2"] = GuidXCallback;
			buildInMatchEvaluatorCallbacks["guid3"] = GuidXCallback;
			buildInMatchEvaluatorCallbacks["guid4"] = GuidXCallback;
			buildInMatchEvaluatorCallbacks["guid5"] = GuidXCallback;
			buildInMatchEvaluatorCallbacks["guid6"] = GuidXCallback;
			buildInMatchEvaluatorCallbacks["guid7"] = GuidXCallback;
			buildInMatchEvaluatorCallbacks["guid8"] = GuidXCallback;
			buildInMatchEvaluatorCallbacks["guid9"] = GuidXCallback;
			buildInMatchEvaluatorCallbacks["guid10"] = GuidXCallback;
			buildInMatchEvaluatorCallbacks["newguid"] = NewGuidCallback;
		}

		internal ActivityTemplateContentProcessor(ActivityTemplateBuilderContext templateBuilderContext)
		{
			this.context = templateBuilderContext;
			this.templateBuilder = templateBuilderContext.Builder;
		}

		internal string ProcessFileContent(string file)
		{
			string content;

			// Returns null when the path is empty or the file does not exist.
			if (TryReadFileContent(file, out content))
			{
				return this.ProcessContent(content);
			}
			else
			{
				return null;
			}
		}

		internal string ProcessContent(string content)
		{
			if (string.IsNullOrEmpty(content))
			{
				return content;
			}

			// Each regex match is replaced by MatchEvaluatorCallback's result; text between
			// matches is copied unchanged.
			return templateRegex.Replace(content, this.MatchEvaluatorCallback);
		}

		private string MatchEvaluatorCallback(Match match)
		{
			string value = match.Value;
			string name = NormalizeParameterName(match.Value);

			MatchEvaluatorDelegate evaluatorDelegate;
			// Built-in names take precedence, so a parameter called ActivityName or Guid1 is never
			// used.
			if (buildInMatchEvaluatorCallbacks.TryGetValue(name, out evaluatorDelegate))
			{
				value = evaluatorDelegate(this, match);
			}
			else if (this.context.Parameters.Contains(name))
			{
				value = null;

				object parameterValue = this.context.Parameters[name];
				if (parameterValue != null)
				{
					// Parameter values are inserted as they are, without the XML encoding applied
					// to the name and description. Non-strings are converted with the invariant
					// culture through TypeUtil, falling back to ToString.
					if (parameterValue is string)
					{
						value = (string)parameterValue;
					}
					else
					{
						object convertedValue;
						if (TypeUtil.TryConvertValue(parameterValue, typeof(string), CultureInfo.InvariantCulture, out convertedValue))
						{
							value = (string)convertedValue;
						}
						else
						{
							value = parameterValue.ToString();
						}
					}
				}
			}

			// A parameter present with a null value, or a callback returning null, becomes an
			// empty string; an unknown token keeps its text, e.g. $Other$ stays $Other$.
			return value ?? string.Empty;
		}

		private static string ActivityTypeCallback(ActivityTemplateContentProcessor processor, Match match)
		{
			return processor.templateBuilder.ActivityType.AssemblyQualifiedName;
		}

		private static string ActivityNameCallback(ActivityTemplateContentProcessor processor, Match match)
		{
			return XmlEncode(processor.context.ActivityName);
		}

		private static string ActivityDescriptionCallback(ActivityTemplateContentProcessor processor, Match match)
		{
			return XmlEncode(processor.templateBuilder.Description);
		}

		private static string GuidXCallback(ActivityTemplateContentProcessor processor, Match match)
		{
			Guid currentGuid = Guid.Empty;

			string parameter = match.Value;
			int index;
			// Takes the digits between the five-character '$guid' prefix and the closing dollar.
			// '$guid3$' has length 7, so Substring(5, 1) gives '3', which is index 2 after the
			// decrement; '$guid10$' gives '10', which is index 9.
			if (int.TryParse(parameter.Substring(5, parameter.Length - 6), NumberStyles.Integer, CultureInfo.InvariantCulture, out index))
			{
				index--;
				if (index >= 0 && index < processor.guids.Length)
				{
					currentGuid = processor.guids[index];

					// The first use of a slot creates its GUID; later matches of the same token
					// reuse it.
					if (currentGuid == Guid.Empty)
					{
						currentGuid = Guid.NewGuid();
						processor.guids[index] = currentGuid;
					}
				}
				else
				{
					currentGuid = Guid.NewGuid();
				}
			}

			// Format N gives 32 hex digits without hyphens, unlike $newguid$, which uses the
			// default hyphenated form and is new on each match.
			return currentGuid.ToString("N");
		}

		private static string NewGuidCallback(ActivityTemplateContentProcessor processor, Match match)
		{
			Guid guid = Guid.NewGuid();
			return guid.ToString();
		}

		private static bool TryReadFileContent(string path, out string content)
		{
			content = null;

			if (!string.IsNullOrEmpty(path))
			{
				// The existence check and read run inside the SecurityManager.RevertToSelf scope;
				// File.ReadAllText honours a byte order mark and otherwise reads UTF-8.
				using (SecurityManager.RevertToSelf())
				{
					if (File.Exists(path))
					{
						content = File.ReadAllText(path);
						return true;
					}
				}
			}

			return false;
		}

		private static string NormalizeParameterName(string name)
		{
			// Only names longer than two characters lose their dollar signs, so '$$' stays '$$'
			// and matches no callback key.
			if (name.Length > 2)
			{
				if (name[0] == '$')
				{
					name = name.Substring(1);
				}

				if (name[name.Length - 1] == '$')
				{
					name = name.Substring(0, name.Length - 1);
				}
			}

			return name;
		}

		private static string XmlEncode(string s)
		{
			if (s == null)
			{
				return string.Empty;
			}

			if (s.Length == 0)
			{
				return s;
			}

			// Setting InnerText and reading InnerXml escapes markup characters, e.g. 'A & B'
			// becomes 'A &amp; B'.
			XmlDocument doc = new XmlDocument();
			XmlElement node = doc.CreateElement("root");
			node.InnerText = s;

			return node.InnerXml;
		}

		private delegate string MatchEvaluatorDelegate(ActivityTemplateContentProcessor processor, Match match);
	}
}
