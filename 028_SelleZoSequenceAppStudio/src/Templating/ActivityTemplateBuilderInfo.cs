using System;
using System.Collections;

namespace SelleZo.Sequence.AppStudio.Templating
{
	/// <summary>
	/// Settings for one activity template. ActivityTemplateBuilder exposes them read-only and uses
	/// them in Build.
	/// </summary>
	internal class ActivityTemplateBuilderInfo
	{
		internal Guid Id
		{
			get;
			set;
		}

		internal string Name
		{
			get;
			set;
		}

		internal string DisplayName
		{
			get;
			set;
		}

		internal string Description
		{
			get;
			set;
		}

		internal Type ActivityType
		{
			get;
			set;
		}

		internal Guid ActivityTypeId
		{
			get;
			set;
		}

		/// <summary>
		/// When this is null or empty, Build creates ActivityType with its default constructor
		/// instead of reading a template.
		/// </summary>
		internal string ContentTemplatePath
		{
			get;
			set;
		}

		internal string Category
		{
			get;
			set;
		}

		internal bool ForceDataSourceGeneration
		{
			get;
			set;
		}

		internal Guid DiagramElementTemplateId
		{
			get;
			set;
		}

		internal string ToolboxImagePath
		{
			get;
			set;
		}

		internal string ToolboxDescription
		{
			get;
			set;
		}

		/// <summary>
		/// Custom parameters to be used such as content template substitution.
		/// </summary>
		/// <remarks>
		/// Example: $MyCustomParameter$ string will be replaced with "parameters["MyCustomParameter"]" value.
		/// </remarks>
		internal Hashtable Parameters
		{
			get;
			set;
		}
	}
}
