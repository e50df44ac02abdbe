/*
 * Creates and checks component names, with validity decided by CodeGenerator's
 * language-independent identifier rule.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;

namespace SelleZo.Sequence.Forms.Design.Services
{
	internal sealed class NameCreationService : INameCreationService
	{
		#region INameCreationService Members

		/// <summary>
		/// Appends the lowest number from 1 up that no component in the container already uses;
		/// with Button1 and Button2 taken, a Button type gives Button3. Without a container the
		/// bare type name is returned.
		/// </summary>
		string INameCreationService.CreateName(IContainer container, Type dataType)
		{
			string result = dataType.Name;

			if (container != null)
			{
				int i = 1;

				var current = result + i.ToString(CultureInfo.InvariantCulture);

				while (container.Components[current] != null)
				{
					i++;
					current = result + i.ToString(CultureInfo.InvariantCulture);
				}

				return current;
			}

			return result;
		}

		bool INameCreationService.IsValidName(string name)
		{
			return IsValidName(name);
		}

		void INameCreationService.ValidateName(string name)
		{
			if (!IsValidName(name))
			{
				throw new ArgumentException(name + " is not a valid name for the control", "name");
			}
		}

		#endregion

		private bool IsValidName(string name)
		{
			return CodeGenerator.IsValidLanguageIndependentIdentifier(name);
		}
	}
}
