/*
 * Attribute that stores an alternative output name given at construction; Alias is read-only
 * afterwards.
 */
using System;

namespace SelleZo.Sequence.IdentityModel.OpenIdConnect.Messages
{
	public class OutputAliasAttribute : Attribute
	{
		public OutputAliasAttribute(string alias)
		{
			this.Alias = alias;
		}

		public string Alias { get; private set; }
	}
}
