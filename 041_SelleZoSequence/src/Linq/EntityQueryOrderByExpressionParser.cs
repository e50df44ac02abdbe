/*
 * Scans the text once, tracking the open quote character and the bracket depth, and cuts a key at
 * each comma found outside quotes at depth zero. Each piece goes to ParseKey, which strips an
 * optional trailing direction word and rejects an empty key.
 */
using System;
using System.Collections.Generic;

namespace SelleZo.Sequence.Linq
{
	/// <summary>
	/// Splits a sort expression ("Name, Total desc, 'Order Date' ASC") into its sort keys. Each key
	/// is an expression text (commas inside quotes, brackets or parentheses do not split it),
	/// optionally followed by asc, ascending, desc or descending.
	/// </summary>
	internal static class EntityQueryOrderByExpressionParser
	{
		internal static IList<EntityQuerySortDescription> ParseSort(string sortExpression)
		{
			var result = new List<EntityQuerySortDescription>();
			if (string.IsNullOrEmpty(sortExpression))
				return result;

			int start = 0;
			int depth = 0;
			char quote = '\0';
			for (int i = 0; i <= sortExpression.Length; i++)
			{
				// Stepping one past the end with a made-up comma flushes the last key. For "Name,
				// Total desc" the pieces are "Name" at 0 and " Total desc" at 5. A trailing or
				// doubled comma gives an empty piece, which ParseKey rejects.
				char c = i < sortExpression.Length ? sortExpression[i] : ',';
				if (quote != '\0')
				{
					if (i == sortExpression.Length)
						throw new EntityQueryOrderByExpressionParseException(EntityQueryOrderByExpressionParserRs.UnterminatedStringLiteral, i);
					if (c == quote)
						quote = '\0';
					continue;
				}

				switch (c)
				{
					case '\'':
					case '"':
						quote = c;
						break;
					case '(':
					case '[':
					case '{':
						depth++;
						break;
					case ')':
					case ']':
					case '}':
						depth--;
						break;
					case ',':
						if (depth == 0)
						{
							result.Add(ParseKey(sortExpression.Substring(start, i - start), start));
							start = i + 1;
						}
						break;
				}
			}

			return result;
		}

		private static EntityQuerySortDescription ParseKey(string text, int position)
		{
			var key = text.Trim();
			var direction = EntityQuerySortDirection.Ascending;

			int space = key.LastIndexOfAny(new[] { ' ', '\t' });
			// The test space > 0 keeps a lone word such as "desc" as the expression itself. For
			// "'Order Date' ASC" the last word is ASC, matched case-insensitively, which leaves
			// "'Order Date'" ascending.
			if (space > 0)
			{
				var word = key.Substring(space + 1);
				if (IsWord(word, "asc") || IsWord(word, "ascending"))
				{
					key = key.Substring(0, space).TrimEnd();
				}
				else if (IsWord(word, "desc") || IsWord(word, "descending"))
				{
					direction = EntityQuerySortDirection.Descending;
					key = key.Substring(0, space).TrimEnd();
				}
			}

			if (key.Length == 0)
				throw new EntityQueryOrderByExpressionParseException(EntityQueryOrderByExpressionParserRs.ExpressionExpected, position);

			return new EntityQuerySortDescription(key, direction);
		}

		private static bool IsWord(string text, string word)
		{
			return string.Equals(text, word, StringComparison.OrdinalIgnoreCase);
		}
	}
}
