/*
 * Turns a template description into a new Activity for a given workflow, and loads the toolbox
 * icon for it. The builder wraps an ActivityTemplateBuilderInfo and exposes its values read-only.
 * Build creates one ActivityTemplateBuilderContext per call and hands it to
 * ActivityTemplateContentProcessor, which substitutes $name$ tokens in the template file. It then
 * deserializes the resulting XML and fills in type id, display name, name, alias and description
 * only where the activity left them empty.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Xml;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Serialization;

namespace SelleZo.Sequence.AppStudio.Templating
{
	internal class ActivityTemplateBuilder
	{
		/// <summary>
		/// Holds all configuration; every property below reads straight through to it, so later
		/// changes to the info object show up here.
		/// </summary>
		private ActivityTemplateBuilderInfo rawBuilder;

		internal ActivityTemplateBuilder(ActivityTemplateBuilderInfo rawBuilder)
		{
			this.rawBuilder = rawBuilder;
		}

		internal Guid Id
		{
			get
			{
				return this.rawBuilder.Id;
			}
		}

		internal string Name
		{
			get
			{
				return this.rawBuilder.Name;
			}
		}

		internal string DisplayName
		{
			get
			{
				return this.rawBuilder.DisplayName;
			}
		}

		internal string Description
		{
			get
			{
				return this.rawBuilder.Description;
			}
		}

		internal Type ActivityType
		{
			get
			{
				return this.rawBuilder.ActivityType;
			}
		}

		internal Guid ActivityTypeId
		{
			get
			{
				return this.rawBuilder.ActivityTypeId;
			}
		}

		internal string ContentTemplatePath
		{
			get
			{
				return this.rawBuilder.ContentTemplatePath;
			}
		}

		internal string Category
		{
			get
			{
				return this.rawBuilder.Category;
			}
		}

		internal bool ForceDataSourceGeneration
		{
			get
			{
				return this.rawBuilder.ForceDataSourceGeneration;
			}
		}

		internal Guid DiagramElementTemplateId
		{
			get
			{
				return this.rawBuilder.DiagramElementTemplateId;
			}
		}

		internal string ToolboxImagePath
		{
			get
			{
				return this.rawBuilder.ToolboxImagePath;
			}
		}

		internal string ToolboxDescription
		{
			get
			{
				return this.rawBuilder.ToolboxDescription;
			}
		}

		internal IDictionary Parameters
		{
			get
			{
				return this.rawBuilder.Parameters;
			}
		}

		/// <summary>
		/// The context created here is shared by token substitution and by the name defaults below,
		/// so the generated activity name is computed once and reused.
		/// </summary>
		internal Activity Build(Workflow workflow, IServiceProvider serviceProvider)
		{
			Activity activity = null;

			// prepare the context

			ActivityTemplateBuilderContext context = new ActivityTemplateBuilderContext(this, workflow, serviceProvider);

			// get xml

			string filePath = this.ContentTemplatePath;
			if (string.IsNullOrEmpty(filePath))
			{
				// create the activity instance using its type
				// use default constructor without any initializations
				// to use developer-made initializations, developer should
				// pass in custom workflow xml

				activity = (Activity)Activator.CreateInstance(this.ActivityType);
			}
			else
			{
				// preprocess xml

				ActivityTemplateContentProcessor processor = new ActivityTemplateContentProcessor(context);

				string content = processor.ProcessFileContent(filePath);

				// the rest part the same as serialization code
				XmlReaderSettings settings = new XmlReaderSettings();
				// Prohibiting DTDs and clearing the resolver make a DOCTYPE in the template throw
				// an XmlException and keep external resources from being fetched while reading.
				settings.IgnoreWhitespace = true;
				settings.IgnoreComments = true;
				settings.DtdProcessing = DtdProcessing.Prohibit;
				settings.XmlResolver = null;

				using (XmlReader xmlReader = XmlReader.Create(new StringReader(content), settings))
				{
					// Skips the XML declaration and leading non-content nodes so the serializer
					// starts on the root element.
					xmlReader.MoveToContent();

					activity = (Activity)new XmlWorkflowElementSerializer().Deserialize(xmlReader);
				}
			}

			Guid typeId;
			// Values already written by the template win; the builder's values are only defaults.
			if (!activity.PropertyBag.TryGet("TypeId", out typeId))
			{
				activity.PropertyBag.Set("TypeId", this.ActivityTypeId);
			}

			string description;
			if (!activity.PropertyBag.TryGet("TypeDisplayName", out description))
			{
				if (!string.IsNullOrEmpty(this.DisplayName))
				{
					activity.PropertyBag.Set("TypeDisplayName", this.DisplayName);
				}
			}

			// we already did some customization in the content template (in case there were
			// some direct activity builder parameters), therefore only make sure that the activity
			// properties were not initilized yet

			if (!string.IsNullOrEmpty(this.Name))
			{
				// Name and Alias both read the same cached context.ActivityName, so a template
				// that set only Name, e.g. 'Approve', keeps it and still gets the generated name
				// as Alias.
				if (string.IsNullOrEmpty(activity.Name))
				{
					activity.Name = context.ActivityName;
				}

				if (string.IsNullOrEmpty(activity.Alias))
				{
					activity.Alias = context.ActivityName;
				}
			}

			if (string.IsNullOrEmpty(activity.Description))
			{
				if (!string.IsNullOrEmpty(this.Description))
				{
					activity.Description = this.Description;
				}
			}

			return activity;
		}

		internal Bitmap GetToolboxImage()
		{
			if (!string.IsNullOrEmpty(this.ToolboxImagePath))
			{
				// The existence check and load run inside the SecurityManager.RevertToSelf scope,
				// which ends when the using block disposes it.
				using (SecurityManager.RevertToSelf())
				{
					if (File.Exists(this.ToolboxImagePath))
					{
						// A file that loads as a non-bitmap image yields null; the caller owns the
						// returned bitmap, and Image.FromFile keeps the file open until the image
						// is disposed.
						var image = System.Drawing.Image.FromFile(this.ToolboxImagePath) as Bitmap;
						if (image != null)
						{
							MakeBackgroundAlphaZero(image);
						}

						return image;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Reads the bottom-left pixel as the background color before MakeTransparent, then writes
		/// that pixel back with alpha 0 and its original RGB so the corner is transparent as well.
		/// </summary>
		private static void MakeBackgroundAlphaZero(Bitmap bitmap)
		{
			// make imgae containing a transparent background 
			Color backColor = bitmap.GetPixel(0, bitmap.Height - 1);
			bitmap.MakeTransparent();
			Color newColor = Color.FromArgb(0, backColor);
			bitmap.SetPixel(0, bitmap.Height - 1, newColor);
		}
	}
}
