/*
 * An input field identified by a Guid and a name that creates InputFieldInstance objects.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace SelleZo.Sequence.Forms
{
	public interface IInputField
	{
		Guid Id { get; }

		string Name { get; }

		InputFieldInstance CreateInstance();
	}
}
