/*
 * Base for describing one kind of UI generator: subclasses supply its id, display name and control
 * type, and each CreateGenerator call builds a fresh T through its parameterless constructor.
 */
using System;

namespace SelleZo.Sequence.Forms.Design.UIGeneration
{
	using SelleZo.Sequence.Extensions;

	public abstract class UIGeneratorInfo<T> : IUIGeneratorInfo
		where T : IUIGenerator, new()
	{
		#region Constructor

		protected UIGeneratorInfo() { }

		#endregion

		#region Implementation of IUIGeneratorInfo

		public abstract Guid Id { get; }
		public abstract string DisplayName { get; }
		public abstract Type ControlType { get; }

		public virtual string BitmapPath { get { return string.Empty; } }

		public virtual IUIGenerator CreateGenerator()
		{
			return new T();
		}
		#endregion
	}
}
