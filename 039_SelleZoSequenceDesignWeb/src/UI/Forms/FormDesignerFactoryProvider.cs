/*
 * Picks the designer for a page by asking a fixed list of factories in order and returning the
 * first designer any of them builds. It returns null when none accepts.
 */
using System.Collections.Generic;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Utility;

using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Design.Web.UI.Forms
{
	/// <summary>
	/// Represents the FormDesigner factory.
	/// </summary>
	public sealed class FormDesignerFactoryProvider
	{
		static List<FormDesignerFactory> designerFactories;

		static FormDesignerFactoryProvider()
		{
			FormDesignerFactoryProvider.designerFactories = new List<FormDesignerFactory>();
			// List order decides precedence: the workflow factory is asked before the dashboard
			// filter factory.
			FormDesignerFactoryProvider.designerFactories.Add(new WorkflowFormDesignerFactory());
			FormDesignerFactoryProvider.designerFactories.Add(new DashboardFilterFormDesignerFactory());
		}

		public static FormDesigner Create(FormPage page)
		{
			foreach (FormDesignerFactory factory in designerFactories)
			{
				FormDesigner editor;

				// The first factory that returns true wins; later factories are not asked.
				if (factory.TryCreate(page, out editor))
				{
					return editor;
				}
			}

			// Callers get null when no factory recognises the page's query string and must handle
			// that case.
			return null;
		}

		public static FormDesigner Create(FormFieldPage page)
		{
			foreach (FormDesignerFactory factory in designerFactories)
			{
				FormDesigner editor;

				if (factory.TryCreate(page, out editor))
				{
					return editor;
				}
			}

			return null;
		}
	}
}
