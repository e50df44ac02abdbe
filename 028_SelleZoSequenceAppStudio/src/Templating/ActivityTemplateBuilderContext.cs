/*
 * Carries the per-build state shared by ActivityTemplateBuilder.Build and
 * ActivityTemplateContentProcessor: the builder, the target workflow and the service provider,
 * plus two lazily created values. The parameter table and the generated activity name are each
 * computed on first read and then cached, so every token substitution and default within one build
 * sees the same values.
 */
using System;
using System.Collections;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.AppStudio.Templating
{
	internal class ActivityTemplateBuilderContext
	{
		private ActivityTemplateBuilder builder;
		private Workflow workflow;
		private IServiceProvider serviceProvider;
		private IDictionary parameters;
		private string activityName;

		internal ActivityTemplateBuilderContext(ActivityTemplateBuilder builder, Workflow workflow, IServiceProvider serviceProvider)
		{
			this.builder = builder;
			this.workflow = workflow;
			this.serviceProvider = serviceProvider;
		}

		internal ActivityTemplateBuilder Builder
		{
			get
			{
				return this.builder;
			}
		}

		internal Workflow Workflow
		{
			get
			{
				return this.workflow;
			}
		}

		internal IServiceProvider ServiceProvider
		{
			get
			{
				return this.serviceProvider;
			}
		}

		internal IDictionary Parameters
		{
			get
			{
				// Copies the builder's table into a new case-insensitive Hashtable, so $MyParam$
				// and $myparam$ find the same entry and writes here never reach the builder's
				// info.
				if (this.parameters == null)
				{
					if (this.builder.Parameters == null)
					{
						this.parameters = new Hashtable(StringComparer.OrdinalIgnoreCase);
					}
					else
					{
						this.parameters = new Hashtable(this.builder.Parameters, StringComparer.OrdinalIgnoreCase);
					}
				}

				return this.parameters;
			}
		}

		public string ActivityName
		{
			get
			{
				// Generated once per context through WfUtil.GetNewActivityName, from the builder
				// Name when it is set, otherwise from the activity type.
				if (string.IsNullOrEmpty(this.activityName))
				{
					if (!string.IsNullOrEmpty(this.builder.Name))
					{
						this.activityName = WfUtil.GetNewActivityName(this.workflow, this.builder.Name);
					}
					else
					{
						this.activityName = WfUtil.GetNewActivityName(this.workflow, this.builder.ActivityType);
					}
				}

				return this.activityName;
			}
		}
	}
}
