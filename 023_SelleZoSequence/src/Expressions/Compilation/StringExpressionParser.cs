/*
 * Compiles a template string into a LINQ expression tree that writes literal text and evaluated
 * values to a writer and then returns the writer's text. Parse runs in a fixed order. First the
 * Tokenizer splits the text into literal, value, directive, comment and SQL tokens. Next a root
 * BlockNode walks a TokenStream over them and builds a node tree, in which if, for and text nodes
 * own child blocks that end at their closing tokens. Then StringExpressionBuilderNodeVisitor turns
 * that tree into calls on a StringExpressionBuilder parameter wrapped in one Build call. At run
 * time loops push items onto a StringExpressionScope reached through the context's "t" extension,
 * and parse errors carry a position in the template.
 */
namespace SelleZo.Sequence.Expressions.Compilation
{
   using System;
   using System.Collections;
   using System.Collections.Generic;
   using System.Diagnostics.CodeAnalysis;
   using System.Diagnostics;
   using System.Globalization;
   using System.Linq.Expressions;
   using System.Reflection;

   using Utility;

   using Linq = System.Linq.Expressions;

   /// <summary>
   /// Parses one template with a fixed format. The format picks the writer, and for Json it makes
   /// only double braces open a token. Subclasses can change how the writer is created and how the
   /// result is read from it.
   /// </summary>
   internal class StringExpressionParser
   {
      private ExpressionParseContext context;
      private StringExpressionFormat format;
      private StringExpression text;

      /// <summary>
      /// Uses the String format.
      /// </summary>
      internal StringExpressionParser(string text, ExpressionParseContext context) : this(text, context, StringExpressionFormat.String) { }

      internal StringExpressionParser(string text, ExpressionParseContext context, StringExpressionFormat format)
      {
         // Only the text is checked for null; a null context is not caught here.
         if (text == null)
         {
            throw new ArgumentNullException("text");
         }

         this.context = context;
         this.format = format;
         this.text = new StringExpression(text);
      }

      /// <summary>
      /// Builds a fresh token list and node tree on each call, so every call returns a new
      /// expression, which is not compiled here. The tree must be complete before the visitor runs,
      /// because if and for nodes read their child blocks.
      /// </summary>
      internal Expression Parse()
      {
         var tokenStream = new TokenStream(this.text, Tokenizer.Tokenize(this.text, this.format));
         var blockNode = new BlockNode();
         // The root block has no stop callback, so it consumes every token. A closing token with
         // no opener, such as a lone endif, reaches CreateNode and raises an error.
         blockNode.Parse(tokenStream);

         // The result is Build(new StringExpressionBuilder(writer, scope), lambda), which
         // evaluates to the writer after the whole template has been appended to it.
         var instance = StringExpressionBuilderNodeVisitor.BuildExpression(blockNode, this.text, this.context, this.CreateWriterExpression());
         return this.CreateResultExpression(instance);
      }

      /// <summary>
      /// Calls the static CreateWriter with the format as a constant, so each evaluation of the
      /// resulting expression asks the factory for a writer.
      /// </summary>
      protected virtual Expression CreateWriterExpression()
      {
         return Expression.Call(typeof(StringExpressionWriterFactory).GetMethod("CreateWriter"), Expression.Constant(this.format));
      }

      /// <summary>
      /// Calls the parameterless ToString found on IStringExpressionWriter, which turns the writer
      /// returned by Build into the output string.
      /// </summary>
      protected virtual Expression CreateResultExpression(Expression instance)
      {
         return Expression.Call(instance, typeof(IStringExpressionWriter).GetMethod("ToString", new Type[0]));
      }

      /// <summary>
      /// Formats the message with the current culture and attaches the text position. Callers take
      /// that position from a token or from the tokenizer's cursor.
      /// </summary>
      static Exception ParseError(int pos, string format, params object[] args)
      {
         return new ExpressionParseException(String.Format(CultureInfo.CurrentCulture, format, args), pos);
      }

      /// <summary>
      /// Tracks the loops that are running, with the innermost on top. Index and Count describe
      /// only the innermost loop and are -1 when no loop is active.
      /// </summary>
      class StringExpressionScope
      {
         private Stack<ScopeItem> stack = new Stack<ScopeItem>();

         public StringExpressionScope() { }

         public Int32 Index
         {
            get
            {
               return this.stack.Count > 0 ? this.stack.Peek().Index : -1;
            }
         }

         public Int32 Count
         {
            get
            {
               return this.stack.Count > 0 ? this.stack.Peek().Count : -1;
            }
         }

         /// <summary>
         /// Pushes a scope item for the sequence, runs the action for each item and pops the item
         /// when enumeration finishes. An outer loop's values therefore come back after an inner
         /// loop ends.
         /// </summary>
         internal void ForEach<T>(IEnumerable<T> sequence, Action<T> action)
         {
            var collection = sequence as ICollection<T>;
            // Collections give their count up front. For other sequences the count is worked out
            // only if Count is read.
            var scopeItem = collection == null ? new ScopeItem(sequence) : new ScopeItem(sequence, collection.Count);
            this.stack.Push(scopeItem);

            // Index and Item are updated before the action runs, so the body sees the current
            // position; for three items Index becomes 0, 1 and 2.
            foreach (var item in sequence)
            {
               scopeItem.Index++;
               scopeItem.Item = item;
               action.Invoke(item);
            }

            this.stack.Pop();
         }

         /// <summary>
         /// State of one running loop. Index stays -1 until the first item is reached.
         /// </summary>
         private class ScopeItem
         {
            /// <summary>
            /// True once count holds a value, either from the constructor or from the first Count
            /// read.
            /// </summary>
            private Boolean countInitialized;
            private Int32 count;

            internal IEnumerable Sequence;
            internal Int32 Index;
            internal Object Item;

            internal ScopeItem(IEnumerable sequence, Int32 count)
            {
               this.Sequence = sequence;
               this.Index = -1;
               this.Item = null;
               this.count = count;
               countInitialized = true;
            }

            /// <summary>
            /// Count is left unset here and worked out on first read.
            /// </summary>
            internal ScopeItem(IEnumerable sequence)
            {
               this.Sequence = sequence;
               this.Index = -1;
               this.Item = null;
            }

            /// <summary>
            /// Reads a public, non-indexed Int32 Count property by reflection when the sequence's
            /// runtime type has one. Otherwise it enumerates the sequence again and counts the
            /// items. Either way the value is cached.
            /// </summary>
            internal Int32 Count
            {
               [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", Justification = "enumerator don't get disposed")]
               get
               {
                  if (!countInitialized)
                  {
                     var countProperty = Sequence.GetType().GetProperty("Count");
                     if (countProperty != null && countProperty.CanRead && countProperty.PropertyType == typeof(Int32) && countProperty.GetIndexParameters().Length == 0)
                     {
                        count = (Int32)countProperty.GetValue(Sequence, null);
                     }
                     else
                     {
                        // This pass runs a separate enumeration of the sequence, apart from the
                        // loop's own.
                        var actualCount = 0;
                        var enumerator = Sequence.GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                           actualCount++;
                        }

                        // The non-generic enumerator is disposed only when it implements
                        // IDisposable.
                        var disposable = enumerator as IDisposable;
                        if (disposable != null)
                        {
                           disposable.Dispose();
                        }

                        count = actualCount;
                     }

                     countInitialized = true;
                  }

                  return this.count;
               }
            }
         }
      }

      /// <summary>
      /// Target of the compiled calls: the expression tree holds one of these as its lambda
      /// parameter, and each method forwards to the writer or the scope. The visitor looks up its
      /// public method names by reflection, so renaming or hiding one makes template building fail.
      /// </summary>
      class StringExpressionBuilder
      {
         StringExpressionScope scope;
         IStringExpressionWriter writer;

         public StringExpressionBuilder(IStringExpressionWriter writer, StringExpressionScope scope)
         {
            this.writer = writer;
            this.scope = scope;
         }

         public IStringExpressionWriter Writer
         {
            get { return this.writer; }
         }

         /// <summary>
         /// Runs the template body against the builder and returns the same writer, which
         /// CreateResultExpression turns into text.
         /// </summary>
         public static IStringExpressionWriter Build(StringExpressionBuilder builder, Action<StringExpressionBuilder> action)
         {
            action.Invoke(builder);
            return builder.Writer;
         }

         /// <summary>
         /// Literal template text goes through AppendRaw, the same writer call that raw values use.
         /// </summary>
         public void AppendLiteral(String text)
         {
            this.writer.AppendRaw(text);
         }

         public void AppendValue(Object value)
         {
            this.writer.AppendValue(value);
         }

         public void AppendAttributeValue(Object value)
         {
            this.writer.AppendAttributeValue(value);
         }

         public void AppendRawValue(Object value)
         {
            this.writer.AppendRaw(value);
         }

         /// <summary>
         /// Delegates to the shared scope, so Index and Count reflect this loop while the action
         /// runs.
         /// </summary>
         public void ForEach<T>(IEnumerable<T> sequence, Action<T> action)
         {
            this.scope.ForEach(sequence, action);
         }
      }

      /// <summary>
      /// Read-only wrapper over the template with its length cached. Like Substring, GetString
      /// throws for ranges outside the text.
      /// </summary>
      class StringExpression
      {
         readonly string text;
         readonly Int32 textLen;

         internal StringExpression(string text)
         {
            this.text = text;
            this.textLen = text.Length;
         }

         internal char this[int position]
         {
            get
            {
               return this.text[position];
            }
         }

         internal Int32 Length
         {
            get
            {
               return this.textLen;
            }
         }

         internal String GetString(int position, int length)
         {
            return this.text.Substring(position, length);
         }
      }

      /// <summary>
      /// Single-pass scanner that splits the text into tokens by brace matching. Outside braces it
      /// only tracks lines, so a line holding just a directive and whitespace can be dropped from
      /// the output. Inside braces it counts nested braces and skips quoted strings until it finds
      /// the matching close.
      /// </summary>
      class Tokenizer
      {
         private StringExpression text;
         private Int32 textPos = -1;
         private Int32 textLen;
         private Char ch;
         /// <summary>
         /// Set for Json, where single braces are ordinary text.
         /// </summary>
         private bool doubleCurlyBracesRequired;
         /// <summary>
         /// True between text and endtext tokens. There single braces are also literal, and
         /// everything in double braces becomes a literal token.
         /// </summary>
         private bool inTextBlock;
         /// <summary>
         /// True while the current line has shown only whitespace; it starts true for the first
         /// line.
         /// </summary>
         private bool trimLeadingWhitesapces = true;
         /// <summary>
         /// Position of the most recent line break, and the token index that the literal holding it
         /// will get.
         /// </summary>
         private int lastNewLinePos;
         private int lastNewLineTokenIndex;
         /// <summary>
         /// Set when a directive is the first non-whitespace on its line. If the line then ends
         /// with only whitespace, whitespace around the directive is cut.
         /// </summary>
         private bool trimTrailingWhitespaces;

         internal Tokenizer(StringExpression text, StringExpressionFormat format)
         {
            this.text = text;
            this.doubleCurlyBracesRequired = format == StringExpressionFormat.Json;
         }

         internal static ICollection<Token> Tokenize(StringExpression text, StringExpressionFormat format)
         {
            return new Tokenizer(text, format).Tokenize();
         }

         private ICollection<Token> Tokenize()
         {
            var tokens = new List<Token>();
            this.ReadTokens(tokens);
            return tokens;
         }

         /// <summary>
         /// Walks the text once, with the cursor in textPos and ch, while tokenPos marks where the
         /// pending token began. Each token runs from tokenPos to the cursor, and appending it
         /// moves tokenPos up, so characters are not shared between tokens.
         /// </summary>
         private void ReadTokens(IList<Token> tokens)
         {
            this.textLen = this.text.Length;
            this.NextChar();

            // NextChar has moved the cursor from -1 to 0, so the first literal starts at the
            // beginning of the text.
            var tokenPos = this.textPos;

            while (this.textPos < this.textLen)
            {
               if (this.ch != '{')
               {
                  // Line breaks, either LF or CR followed by LF, drive the whitespace trimming
                  // around directives.
                  if (this.ch == '\n' || (this.ch == '\r' && this.PeekNextChar() == '\n'))
                  {
                     var currentTokenIndex = tokens.Count;

                     // Trim trailing white-spaces if needed
                     if (this.trimLeadingWhitesapces && this.trimTrailingWhitespaces)
                     {
                        // With a single token so far, the armed directive is the very first token
                        // and has no literal before it. In that case the next literal's start
                        // moves past the current character instead.
                        if (currentTokenIndex == 1)
                        {
                           tokenPos = this.textPos + 1;
                        }
                        else
                        {
                           // Example: in "a\n  {{#if x}}  \nb", token 0 is the literal "a\n  ". It
                           // is cut back to end before its line break, leaving "a", and the
                           // literal after the directive is "  \nb".
                           var lastToken = tokens[this.lastNewLineTokenIndex];
                           tokens[this.lastNewLineTokenIndex] = new Token(lastToken.Id, lastToken.Position, this.lastNewLinePos - lastToken.Position);
                        }

                        this.trimTrailingWhitespaces = false;
                     }

                     this.lastNewLinePos = this.textPos;
                     this.lastNewLineTokenIndex = currentTokenIndex;
                     // Each new line counts as whitespace-only until a non-whitespace character is
                     // seen.
                     this.trimLeadingWhitesapces = true;

                     // Skip the carriage return of a CRLF pair
                     if (this.ch == '\r')
                     {
                        this.NextChar();
                     }
                  }
                  else if (this.trimLeadingWhitesapces && !Char.IsWhiteSpace(this.ch))
                  {
                     // A non-whitespace character outside braces cancels trimming for the rest of
                     // the line, including trimming armed by a directive.
                     this.trimLeadingWhitesapces = false;
                     this.trimTrailingWhitespaces = false;
                  }

                  this.NextChar();
                  continue;
               }

               // Condition of {{
               if ((this.doubleCurlyBracesRequired || this.inTextBlock) && this.PeekNextChar() != '{')
               {
                  // With Json format or inside a text block, a '{' not followed by another '{'
                  // stays in the pending literal.
                  this.NextChar();
                  continue;
               }

               // Add literal token
               this.AppendLiteralToken(tokens, this.textPos, ref tokenPos);

               // The opening '{' counts as level 1, each further '{' raises the level and each '}'
               // lowers it. So "{{x}}" ends at its second '}', and "{a{b}c}" ends at its last one.
               var tokenLevel = 1;
               do
               {
                  this.NextChar();

                  // Quotes in literal
                  if (!this.inTextBlock && (this.ch == '"' || this.ch == '\''))
                  {
                     // Quoted text is skipped, so braces inside it do not count. A doubled quote,
                     // as in 'it''s', continues the same string, and reaching the end first throws
                     // at the end position.
                     var quoteChar = this.ch;
                     do
                     {
                        this.NextChar();
                        while (this.textPos < this.textLen && this.ch != quoteChar)
                        {
                           this.NextChar();
                        }

                        if (this.textPos == this.textLen)
                        {
                           throw ParseError(this.textPos, "Unterminated string literal.");
                        }

                        this.NextChar();
                     } while (this.ch == quoteChar);
                  }

                  if (this.ch == '{')
                  {
                     tokenLevel++;
                  }
                  else if (this.ch == '}')
                  {
                     tokenLevel--;
                  }
               } while (this.textPos < this.textLen && (this.ch != '}' || tokenLevel != 0));

               // The scan reached the end of the text without a matching '}'.
               if (this.ch != '}')
               {
                  // Inside a text block an unclosed brace is ordinary text: the cursor moves on
                  // and the characters stay in the pending literal.
                  if (this.textPos < this.textLen && this.inTextBlock)
                  {
                     this.NextChar();
                     continue;
                  }

                  // tokenPos still points at the opening brace, so the error reports where the
                  // unclosed token began.
                  throw ParseError(tokenPos, "{0} expected.", "}");
               }

               // Steps past the closing '}' so that the token range includes it.
               this.NextChar();
               this.AppendToken(tokens, this.textPos, ref tokenPos);

               if (this.trimLeadingWhitesapces)
               {
                  // Only a directive that is the first non-whitespace on its line arms trailing
                  // trimming; expressions, SQL and literals disarm it.
                  this.trimTrailingWhitespaces = IsDirectiveToken(tokens[tokens.Count - 1]);
               }
            }

            // Text after the last token becomes a final literal.
            if (this.textPos > tokenPos)
            {
               this.AppendLiteralToken(tokens, this.textPos, ref tokenPos);
            }
         }

         /// <summary>
         /// Advances at most to textLen. At the end ch becomes '\0', and further calls leave
         /// textPos at textLen.
         /// </summary>
         private void NextChar()
         {
            if (this.textPos < this.textLen)
            {
               this.textPos++;
            }

            this.ch = this.textPos < this.textLen ? this.text[this.textPos] : '\0';
         }

         /// <summary>
         /// Looks one character ahead without moving, giving '\0' past the end.
         /// </summary>
         private char PeekNextChar()
         {
            var pos = this.textPos + 1;
            return pos >= this.textLen ? '\0' : this.text[pos];
         }

         /// <summary>
         /// Adds a classified token for the range from tokenPos to textPos and moves tokenPos to
         /// textPos. An empty range adds nothing.
         /// </summary>
         private void AppendToken(ICollection<Token> tokens, Int32 textPos, ref Int32 tokenPos)
         {
            var length = textPos - tokenPos;
            if (length > 0)
            {
               tokens.Add(this.CreateToken(tokenPos, length));
               tokenPos += length;
            }
         }

         private void AppendLiteralToken(ICollection<Token> tokens, Int32 textPos, ref Int32 tokenPos)
         {
            var length = textPos - tokenPos;
            if (length > 0)
            {
               tokens.Add(new Token(TokenId.Literal, tokenPos, length));
               tokenPos += length;
            }
         }

         /// <summary>
         /// Text and endtext are recognised first, so they still work inside a text block, where
         /// every other braced token becomes a literal.
         /// </summary>
         private Token CreateToken(Int32 tokenPos, Int32 length)
         {
            var text = this.text.GetString(tokenPos, length);
            if (IsToken(text, "text"))
            {
               this.inTextBlock = true;
               return new Token(TokenId.Text, tokenPos, length);
            }

            if (IsToken(text, "endtext"))
            {
               this.inTextBlock = false;
               return new Token(TokenId.EndText, tokenPos, length);
            }

            if (this.inTextBlock)
            {
               return new Token(TokenId.Literal, tokenPos, length);
            }

            // Directive names are matched by prefix after "{{#", so "{{#endif}}" is not taken for
            // If, because its prefix differs.
            if (IsToken(text, "if"))
            {
               return new Token(TokenId.If, tokenPos, length);
            }

            if (IsToken(text, "else"))
            {
               return new Token(TokenId.Else, tokenPos, length);
            }

            if (IsToken(text, "endif"))
            {
               return new Token(TokenId.EndIf, tokenPos, length);
            }

            if (IsToken(text, "for"))
            {
               return new Token(TokenId.For, tokenPos, length);
            }

            if (IsToken(text, "endfor"))
            {
               return new Token(TokenId.EndFor, tokenPos, length);
            }

            // Comments need "{{*" at the start and "*}}" at the end, and they produce no output.
            if (IsComment(text))
            {
               return new Token(TokenId.Comment, tokenPos, length);
            }

            if (IsSql(text))
            {
               return new Token(TokenId.Sql, tokenPos, length);
            }

            // Anything else, including single-brace tokens that are not SQL, becomes a value
            // expression.
            return new Token(TokenId.Expression, tokenPos, length);
         }

         /// <summary>
         /// Matches "{{#" plus the name at the start and "}}" at the end. Text after the name is
         /// not checked, which is how directives carry an argument, as in "{{#if x}}".
         /// </summary>
         private static bool IsToken(string text, string token)
         {
            return text.StartsWith("{{#" + token) &&
                   text.EndsWith("}}");
         }

         private static bool IsComment(string text)
         {
            return text.StartsWith("{{*") && text.EndsWith("*}}");
         }

         private static bool IsSql(string text)
         {
            // Drops the first brace and any leading whitespace, so "{ sql:...}" and "{SQLT:...}"
            // qualify. A token starting with "{{" does not, because its second brace remains.
            text = text.Remove(0, 1).TrimStart();
            return text.StartsWith("sql:", StringComparison.InvariantCultureIgnoreCase) ||
                   text.StartsWith("sqlt:", StringComparison.InvariantCultureIgnoreCase);
         }

         /// <summary>
         /// Directives are the structural and comment tokens, and only these may have their line
         /// removed.
         /// </summary>
         private static bool IsDirectiveToken(Token token)
         {
            return token.Id != TokenId.Literal
                   && token.Id != TokenId.Expression
                   && token.Id != TokenId.Sql;
         }
      }

      /// <summary>
      /// A token is only a range in the template text; its text is read back through
      /// StringExpression when needed.
      /// </summary>
      [DebuggerDisplay("{Id}, {Position}, {Length}")]
      struct Token
      {
         internal readonly TokenId Id;
         internal readonly Int32 Position;
         internal readonly Int32 Length;

         internal Token(TokenId id, Int32 position, Int32 length)
         {
            this.Id = id;
            this.Position = position;
            this.Length = length;
         }
      }

      /// <summary>
      /// Forward-only cursor over the tokens, shared by all nodes of one parse. Each BlockNode
      /// advances it and leaves the stopping token current for its owner to check.
      /// </summary>
      class TokenStream
      {
         private IEnumerator<Token> tokens;
         private Int32 index = -1;
         private Token token;
         private Int32 count;
         private StringExpression text;

         internal TokenStream(StringExpression text, ICollection<Token> tokens)
         {
            this.text = text;
            this.tokens = tokens.GetEnumerator();
            this.count = tokens.Count;
         }

         internal Token Token
         {
            get { return this.token; }
         }

         internal String TokenText
         {
            get
            {
               return this.text.GetString(this.Token.Position, this.Token.Length);
            }
         }

         internal TokenId TokenId
         {
            get
            {
               // Returns Unknown before the first successful MoveNext. Otherwise it compares index
               // with count, then falls back to the current token's id. After the last token
               // MoveNext returns false, and the last token stays current.
               return this.index == -1 ? TokenId.Unknown : this.index == this.count ? TokenId.End : this.token.Id;
            }
         }

         /// <summary>
         /// index counts successful moves only.
         /// </summary>
         internal bool MoveNext()
         {
            if (this.tokens.MoveNext())
            {
               this.token = this.tokens.Current;
               this.index++;
               return true;
            }

            return false;
         }
      }

      /// <summary>
      /// One visit method per node kind, with Node.Accept choosing the method. A new node kind
      /// needs a method here and in every visitor.
      /// </summary>
      abstract class NodeVisitor<T>
      {
         internal abstract T VisitExpression(ExpressionNode node);

         internal abstract T VisitSql(SqlNode node);

         internal abstract T VisitFor(ForNode node);

         internal abstract T VisitIf(IfNode node);

         internal abstract T VisitBlock(BlockNode node);

         internal abstract T VisitLiteral(LiteralNode node);

         internal abstract T VisitText(TextNode node);

         internal abstract T VisitComment(CommentNode node);
      }

      /// <summary>
      /// Turns the node tree into expression-tree calls on a StringExpressionBuilder parameter.
      /// Every Visit method depends on Visit having put that parameter in the builder field first.
      /// </summary>
      class StringExpressionBuilderNodeVisitor : NodeVisitor<Expression>
      {
         #region Fields

         /// <summary>
         /// These members are found by name with default binding, which sees only public members,
         /// so the names must match the builder and extension classes.
         /// </summary>
         static ConstructorInfo stringExpressionBuilderConstructor = typeof(StringExpressionBuilder).GetConstructor(new Type[] { typeof(IStringExpressionWriter), typeof(StringExpressionScope) });
         static PropertyInfo scopePropertyInfo = typeof(StringExpressionExtension).GetProperty("Scope");
         static MethodInfo buildMethodInfo = typeof(StringExpressionBuilder).GetMethod("Build");
         static MethodInfo appendLiteralMethodInfo = typeof(StringExpressionBuilder).GetMethod("AppendLiteral");
         static MethodInfo appendValueMethodInfo = typeof(StringExpressionBuilder).GetMethod("AppendValue");
         static MethodInfo appendAttributeValueMethodInfo = typeof(StringExpressionBuilder).GetMethod("AppendAttributeValue");
         static MethodInfo appendRawValueMethodInfo = typeof(StringExpressionBuilder).GetMethod("AppendRawValue");
         static MethodInfo forEachMethodInfo = typeof(StringExpressionBuilder).GetMethod("ForEach");

         ExpressionParseContext context;

         Expression writer;
         /// <summary>
         /// Parses the code inside value, if and for tokens with the shared context.
         /// </summary>
         ExpressionParser objectExpressionParser;
         Expression builder;
         /// <summary>
         /// Result of the last Visit, read by BuildExpression.
         /// </summary>
         Expression expression;
         StringExpression text;

         #endregion

         #region Constructors

         internal StringExpressionBuilderNodeVisitor(StringExpression text, ExpressionParseContext context, Expression writer)
         {
            this.text = text;
            this.context = context;
            this.writer = writer;
            this.objectExpressionParser = new ExpressionParser(this.context);
         }

         #endregion

         #region Methods

         /// <summary>
         /// Uses one visitor per tree. The root goes to Visit, which wraps the root's body in the
         /// Build call.
         /// </summary>
         internal static Expression BuildExpression(Node node, StringExpression text, ExpressionParseContext context, Expression writer)
         {
            var convertNodeVisitor = new StringExpressionBuilderNodeVisitor(text, context, writer);
            convertNodeVisitor.Visit(node);
            return convertNodeVisitor.expression;
         }

         /// <summary>
         /// Embeds the literal's text in the tree as a constant string.
         /// </summary>
         internal override Expression VisitLiteral(LiteralNode node)
         {
            return Linq.Expression.Call(
                  this.builder,
                  appendLiteralMethodInfo,
                  Linq.Expression.Constant(this.text.GetString(node.Token.Position, node.Token.Length), typeof(String)));
         }

         /// <summary>
         /// SQL tokens are single-brace tokens whose inner text goes to SqlStringExpressionParser.
         /// The value that parser produces is appended through AppendValue.
         /// </summary>
         internal override Expression VisitSql(SqlNode node)
         {
            var nodeText = this.text.GetString(node.Token.Position, node.Token.Length);
            // Both Remove calls use the original length, so this drops the first and last
            // character: "{sql:x}" (length 7) becomes "sql:x}" and then "sql:x".
            nodeText = nodeText.Remove(0, 1).Remove(nodeText.Length - 2);
            var parser = new SqlStringExpressionParser(nodeText, context);
            return this.AppendValue(parser.Parse(), appendValueMethodInfo);
         }

         /// <summary>
         /// Picks the append mode from the prefix inside the braces: '=' writes raw, '::' uses
         /// attribute encoding, and ':' or no prefix use AppendValue. An empty token gives
         /// Expression.Empty and writes nothing.
         /// </summary>
         internal override System.Linq.Expressions.Expression VisitExpression(ExpressionNode node)
         {
            Expression ret = null;
            var nodeText = this.text.GetString(node.Token.Position, node.Token.Length);
            nodeText = nodeText.Remove(0, 1).Remove(nodeText.Length - 2);

            if (nodeText.Length > 0)
            {
               // A double-brace token such as "{{=x}}" is still "{=x}" after the first strip. A
               // second strip of one character from each end gives "=x".
               if (nodeText.StartsWith("{=") || nodeText.StartsWith("{:"))
               {
                  nodeText = nodeText.Remove(0, 1).Remove(nodeText.Length - 2);
               }

               if (nodeText.Length > 0)
               {
                  // Each mode passes the token position plus a fixed offset as the base for parse
                  // error positions.
                  if (nodeText[0] == '=')
                  {
                     // Raw
                     ret = this.AppendValue(this.objectExpressionParser.Parse(nodeText.Substring(1), node.Token.Position + 3), appendRawValueMethodInfo);
                  }
                  else if (nodeText[0] == ':')
                  {
                     // Attribute mode encoding
                     if (nodeText.Length > 1 && nodeText[1] == ':')
                     {
                        ret = this.AppendValue(this.objectExpressionParser.Parse(nodeText.Substring(2), node.Token.Position + 4), appendAttributeValueMethodInfo);
                     }
                     else
                     {
                        ret = this.AppendValue(this.objectExpressionParser.Parse(nodeText.Substring(1), node.Token.Position + 3), appendValueMethodInfo);
                     }
                  }
                  else
                  {
                     // Default mode
                     ret = this.AppendValue(this.objectExpressionParser.Parse(nodeText, node.Token.Position), appendValueMethodInfo);
                  }
               }
            }

            return ret ?? Linq.Expression.Empty();
         }

         /// <summary>
         /// The condition is parsed as Boolean, and the two branches become a conditional
         /// expression. The else block is visited even when there is no else token, which gives an
         /// empty branch.
         /// </summary>
         internal override Expression VisitIf(IfNode node)
         {
            var nodeText = this.text.GetString(node.Token.Position, node.Token.Length);
            // Both Remove calls use the original length L: "{{#if x}}" (L = 9) loses "{{#if" to
            // give " x}}", then everything from L - 7 = 2, leaving " x".
            nodeText = nodeText.Remove(0, 5).Remove(nodeText.Length - 7);
            var test = this.objectExpressionParser.Parse(nodeText, typeof(Boolean));
            var ifTrue = node.IfTrueNode.Accept(this);
            var ifFalse = node.ElseNode.Accept(this);
            return Linq.Expression.Condition(test, ifTrue, ifFalse);
         }

         /// <summary>
         /// Builds builder.ForEach&lt;T&gt;(sequence, item =&gt; body), where T is the element type
         /// and the lambda parameter is the current item.
         /// </summary>
         internal override Expression VisitFor(ForNode node)
         {
            var nodeText = this.text.GetString(node.Token.Position, node.Token.Length);
            // "{{#for items}}" (L = 14) loses "{{#for" to give " items}}", then everything from L
            // - 8 = 6, leaving " items".
            nodeText = nodeText.Remove(0, 6).Remove(nodeText.Length - 8);
            var sequence = this.objectExpressionParser.Parse(nodeText, typeof(void));

            // A value that is not a sequence is wrapped in a one-element array, so the body runs
            // once with it.
            if (!sequence.Type.IsEnumerable())
            {
               sequence = Linq.Expression.NewArrayInit(sequence.Type, new[] { sequence });
            }

            var elementType = sequence.Type.GetEnumerableElementType();
            var parameter = Linq.Expression.Parameter(elementType, String.Empty);

            // The parameter is pushed before the body is visited and popped after it. It is
            // therefore on top of the context's ItParameterStack exactly while the body is parsed,
            // and nested loops push their own above it.
            this.context.ItParameterStack.Push(parameter);

            var operands = new Expression[2];
            operands[0] = sequence;
            var body = node.Body.Accept(this);
            operands[1] = Linq.Expression.Lambda(typeof(Action<>).MakeGenericType(elementType), body, parameter);

            var methodCallExpression = Linq.Expression.Call(
               this.builder,
               forEachMethodInfo.MakeGenericMethod(elementType),
               operands);

            this.context.ItParameterStack.Pop();

            return methodCallExpression;
         }

         /// <summary>
         /// Null child results are skipped. One result is returned as it is, several become a
         /// Block, and none becomes Expression.Empty.
         /// </summary>
         internal override Expression VisitBlock(BlockNode node)
         {
            if (node.ChildNodes.Count > 0)
            {
               var list = new List<Expression>();
               foreach (var childNode in node.ChildNodes)
               {
                  var childNodeResult = childNode.Accept(this);
                  if (childNodeResult != null)
                  {
                     list.Add(childNodeResult);
                  }
               }

               if (list.Count > 0)
               {
                  if (list.Count == 1)
                  {
                     return list[0];
                  }

                  return Linq.Expression.Block(list);
               }
            }

            return Linq.Expression.Empty();
         }

         /// <summary>
         /// The body holds only literals, so this just forwards to the block.
         /// </summary>
         internal override Expression VisitText(TextNode node)
         {
            return node.Body.Accept(this);
         }

         /// <summary>
         /// Comments produce a no-op.
         /// </summary>
         internal override Expression VisitComment(CommentNode node)
         {
            return Linq.Expression.Empty();
         }

         /// <summary>
         /// Registers a "t" extension on the context the first time a template is built with it,
         /// and later builds reuse that extension and its scope. Then it visits the node with the
         /// builder parameter set and stores the Build call in expression.
         /// </summary>
         private void Visit(Node node)
         {
            Expression tExtension;
            if (!this.context.Extensions.TryGetValue("t", out tExtension))
            {
               tExtension = Linq.Expression.Constant(new StringExpressionExtension());
               this.context.Extensions["t"] = tExtension;
               this.context.WellKnownTypes.Add(typeof(StringExpressionExtension));
               this.context.WellKnownTypes.Add(typeof(StringExpressionScope));
            }

            // The scope is read from the extension constant at run time and passed to the
            // builder's constructor.
            var scope = Linq.Expression.Property(tExtension, scopePropertyInfo);
            var tPar = Linq.Expression.Parameter(typeof(StringExpressionBuilder), String.Empty);
            this.builder = tPar;
            Expression body = node.Accept(this);
            this.expression = Linq.Expression.Call(
               buildMethodInfo,
               Linq.Expression.New(
                  stringExpressionBuilderConstructor,
                  this.writer,
                  scope),
               Linq.Expression.Lambda<Action<StringExpressionBuilder>>(
                  body,
                  tPar));
         }

         /// <summary>
         /// Values that are not already Object are converted to Object, since every append method
         /// takes Object.
         /// </summary>
         private Expression AppendValue(Expression value, MethodInfo methodInfo)
         {
            if (value.Type != typeof(Object))
            {
               value = Linq.Expression.Convert(value, typeof(Object));
            }

            return Linq.Expression.Call(
                  this.builder,
                  methodInfo,
                  value);
         }
         #endregion
      }

      /// <summary>
      /// Holds the one StringExpressionScope that all templates built with the same context share
      /// through the "t" extension.
      /// </summary>
      class StringExpressionExtension
      {
         private StringExpressionScope scope = new StringExpressionScope();

         public StringExpressionExtension() { }

         public StringExpressionScope Scope
         {
            get { return this.scope; }
         }
      }

      /// <summary>
      /// Base of the parse tree. Parse reads from the shared TokenStream, and CreateNode maps the
      /// current token to a new node.
      /// </summary>
      abstract class Node
      {
         protected Node() { }

         internal virtual void Parse(TokenStream tokenStream) { }

         internal abstract T Accept<T>(NodeVisitor<T> visitor);

         /// <summary>
         /// Closing tokens (else, endif, endfor, endtext) have no case here. They raise an error
         /// unless a block's stop callback claimed them first.
         /// </summary>
         internal virtual Node CreateNode(TokenStream tokenStream)
         {
            switch (tokenStream.TokenId)
            {
               case TokenId.Literal:
                  return new LiteralNode();
               case TokenId.If:
                  return new IfNode();
               case TokenId.For:
                  return new ForNode();
               case TokenId.Text:
                  return new TextNode();
               case TokenId.Expression:
                  return new ExpressionNode();
               case TokenId.Sql:
                  return new SqlNode();
               case TokenId.Comment:
                  return new CommentNode();
               default: throw ParseError(tokenStream.Token.Position, "Unexpected token {0}.", tokenStream.TokenText);
            }
         }
      }

      class LiteralNode : TokenNode
      {
         internal LiteralNode() { }

         internal override T Accept<T>(NodeVisitor<T> visitor)
         {
            return visitor.VisitLiteral(this);
         }
      }

      /// <summary>
      /// A sequence of child nodes, read until the stop callback returns true or the tokens run
      /// out.
      /// </summary>
      class BlockNode : Node
      {
         private Func<TokenStream, Boolean> stopAtCallback;

         internal BlockNode() : this(null) { }

         private List<Node> childNodes = new List<Node>();

         internal BlockNode(Func<TokenStream, Boolean> stopAtCallback)
         {
            this.stopAtCallback = stopAtCallback;
         }

         internal IList<Node> ChildNodes
         {
            get { return this.childNodes; }
         }

         /// <summary>
         /// MoveNext runs before the stop check, so the stopping token becomes current but is not
         /// added as a child. The owning node checks it, and the outer block's next MoveNext moves
         /// past it.
         /// </summary>
         internal override void Parse(TokenStream tokenStream)
         {
            while (tokenStream.MoveNext())
            {
               if (this.stopAtCallback != null && this.stopAtCallback(tokenStream))
               {
                  return;
               }

               var node = this.CreateNode(tokenStream);
               if (node == null)
               {
                  return;
               }

               // A child parses its own nested content before being added, so nested if and for
               // blocks consume their own closing tokens.
               node.Parse(tokenStream);
               this.childNodes.Add(node);
            }
         }

         internal override T Accept<T>(NodeVisitor<T> visitor)
         {
            return visitor.VisitBlock(this);
         }
      }

      /// <summary>
      /// Callbacks split the branches: the true branch stops at else or endif, and the else branch
      /// stops only at endif.
      /// </summary>
      class IfNode : TokenNode
      {
         private BlockNode ifTrueNode = new BlockNode(StopAtElseOrEndIf);
         private BlockNode elseNode = new BlockNode(StopAtEndIf);

         internal IfNode() { }

         internal BlockNode IfTrueNode
         {
            get { return this.ifTrueNode; }
         }

         internal BlockNode ElseNode
         {
            get { return this.elseNode; }
         }

         /// <summary>
         /// Stores the if token first, then fills the branches. Afterwards the current token must
         /// be endif, or parsing fails at the if token's position.
         /// </summary>
         internal override void Parse(TokenStream tokenStream)
         {
            this.SetToken(tokenStream);

            this.ifTrueNode.Parse(tokenStream);

            if (tokenStream.TokenId == TokenId.Else)
            {
               this.elseNode.Parse(tokenStream);
            }

            if (tokenStream.TokenId != TokenId.EndIf)
            {
               throw ParseError(this.Token.Position, "{0} expected.", "{{#endif}}");
            }
         }

         internal override T Accept<T>(NodeVisitor<T> visitor)
         {
            return visitor.VisitIf(this);
         }

         private static Boolean StopAtElseOrEndIf(TokenStream tokenStream)
         {
            return tokenStream.TokenId == TokenId.Else || tokenStream.TokenId == TokenId.EndIf;
         }

         private static Boolean StopAtEndIf(TokenStream tokenStream)
         {
            return tokenStream.TokenId == TokenId.EndIf;
         }
      }

      /// <summary>
      /// The body block stops at endfor.
      /// </summary>
      class ForNode : TokenNode
      {
         private BlockNode body = new BlockNode(StopAtEndFor);

         internal ForNode() { }

         internal BlockNode Body
         {
            get { return this.body; }
         }

         /// <summary>
         /// Parsing fails at the for token's position if the body did not stop on endfor.
         /// </summary>
         internal override void Parse(TokenStream tokenStream)
         {
            this.SetToken(tokenStream);

            this.body.Parse(tokenStream);

            if (tokenStream.TokenId != TokenId.EndFor)
            {
               throw ParseError(this.Token.Position, "{0} expected.", "{{#endfor}}");
            }
         }

         internal override T Accept<T>(NodeVisitor<T> visitor)
         {
            return visitor.VisitFor(this);
         }

         private static Boolean StopAtEndFor(TokenStream tokenStream)
         {
            return tokenStream.TokenId == TokenId.EndFor;
         }
      }

      /// <summary>
      /// Holds only its token; the visitor reads the token's text.
      /// </summary>
      class SqlNode : TokenNode
      {
         internal SqlNode() { }

         internal override T Accept<T>(NodeVisitor<T> visitor)
         {
            return visitor.VisitSql(this);
         }
      }

      class ExpressionNode : TokenNode
      {
         internal ExpressionNode() { }

         internal override T Accept<T>(NodeVisitor<T> visitor)
         {
            return visitor.VisitExpression(this);
         }
      }

      class CommentNode : TokenNode
      {
         internal CommentNode() { }

         internal override T Accept<T>(NodeVisitor<T> visitor)
         {
            return visitor.VisitComment(this);
         }
      }

      /// <summary>
      /// Holds the literals between text and endtext.
      /// </summary>
      class TextNode : TokenNode
      {
         private BlockNode body = new BlockNode(StopAtEndText);

         internal TextNode() { }

         internal BlockNode Body
         {
            get { return this.body; }
         }

         internal override void Parse(TokenStream tokenStream)
         {
            this.SetToken(tokenStream);

            this.body.Parse(tokenStream);

            if (tokenStream.TokenId != TokenId.EndText)
            {
               throw ParseError(this.Token.Position, "{0} expected.", "{{#endtext}}");
            }
         }

         internal override T Accept<T>(NodeVisitor<T> visitor)
         {
            return visitor.VisitText(this);
         }

         /// <summary>
         /// Stops at endtext. Any token other than a literal in the block raises an error, and
         /// inside a text block the tokenizer emits such a token only for a nested text directive.
         /// </summary>
         private static Boolean StopAtEndText(TokenStream tokenStream)
         {
            var token = tokenStream.Token;
            if (token.Id == TokenId.EndText)
            {
               return true;
            }

            if (token.Id != TokenId.Literal)
            {
               throw ParseError(token.Position, "Unexpected token {0}.", token.Id);
            }

            return false;
         }
      }

      /// <summary>
      /// Unknown and End are stream states reported by TokenStream.TokenId; the tokenizer never
      /// emits them.
      /// </summary>
      enum TokenId
      {
         Unknown,
         End,
         Literal,
         For,
         EndFor,
         If,
         Else,
         EndIf,
         Comment,
         Sql,
         Expression,
         Text,
         EndText
      }

      /// <summary>
      /// Node backed by the single token that created it, captured from the stream during Parse.
      /// </summary>
      abstract class TokenNode : Node
      {
         private Token token;

         protected TokenNode() { }

         internal Token Token
         {
            get { return this.token; }
         }

         /// <summary>
         /// Leaf nodes consume no further tokens.
         /// </summary>
         internal override void Parse(TokenStream tokenStream)
         {
            this.SetToken(tokenStream);
         }

         protected void SetToken(TokenStream tokenStream)
         {
            this.token = tokenStream.Token;
         }
      }
   }
}
