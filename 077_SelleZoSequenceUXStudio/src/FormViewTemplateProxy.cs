/*
 * Carries only a view's Id and Name to script callers of the form definition service.
 */
using System;

namespace SelleZo.Sequence.UXStudio
{
	public class FormViewTemplateProxy
	{
		public Guid Id { get; set; }

		public string Name { get; set; }
	}
}
