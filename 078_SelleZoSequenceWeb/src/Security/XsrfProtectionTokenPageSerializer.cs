namespace SelleZo.Sequence.Web.Security
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Web.UI;
    using SelleZo.Sequence.Utility;

    /// <summary>
    /// Provides serialization and deserialization utilities used internally by <see cref="XsrfProtectionTokenGenerator"/>.
    /// </summary>
    /// <remarks>
    /// Uses LosFormatter or the page state formatter if a <see cref="Page"/> has been specified in the constructor.
    /// </remarks>
    internal sealed class XsrfProtectionTokenPageSerializer
    {
        private IStateFormatter formatter;

        /// <summary>
        /// Initializes a new instance of the <see cref="XsrfProtectionTokenPageSerializer"/> class.
        /// </summary>
        public XsrfProtectionTokenPageSerializer()
            : this(null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="XsrfProtectionTokenPageSerializer"/> class.
        /// </summary>
        /// <param name="page">The page.</param>
        internal XsrfProtectionTokenPageSerializer(Page page)
        {
            this.formatter = new FormatterGenerator(page);
        }

        internal string Serialize(XsrfProtectionToken token)
        {
            Guard.ArgumentNotNull(nameof(token), token);
            // The element order is the contract with Deserialize, which reads indexes 0 to 3 in
            // the same order.
            var item = new object[] { token.Nonce, token.Value, token.CreationDate, token.UserName };

            return this.formatter.Serialize(item);
        }

        internal XsrfProtectionToken Deserialize(string serializedToken)
        {
            // Null or empty input throws before any decoding.
            Guard.ArgumentNotNullOrEmpty(nameof(serializedToken), serializedToken);

            XsrfProtectionToken result;

            try
            {
                // Input that the formatter rejects, that is not an object array, that has fewer
                // than four items, or whose items have other types throws here; no partly built
                // token is returned.
                var items = (object[])this.formatter.Deserialize(serializedToken);
                result = new XsrfProtectionToken
                {
                    Nonce = (string)items[0],
                    Value = (string)items[1],
                    CreationDate = (DateTime)items[2],
                    UserName = (string)items[3],
                };
            }
            catch (Exception)
            {
                throw;
            }

            return result;
        }

        #region Serialization Logic

        /// <summary>
        /// This is a generator class which creates <see cref="IStateFormatter"/> from <see cref="PageStatePersister"/> and <see cref="LosFormatter"/>.
        /// </summary>
        private sealed class FormatterGenerator : IStateFormatter
        {
            private IStateFormatter formatter;
            private LosFormatter losFormatter;

            public FormatterGenerator()
                : this(null)
            {
            }

            public FormatterGenerator(Page page)
            {
                if (page != null)
                {
                    // Only the page's formatter is kept; the persister is discarded after this
                    // call.
                    this.formatter = new TokenPersister(page).GetFormatter();
                }
                else
                {
                    // The first argument turns on MAC checking of the serialized data.
                    this.losFormatter = new LosFormatter(true, string.Empty);
                }
            }

            object IStateFormatter.Deserialize(string serializedState)
            {
                if (this.formatter != null)
                {
                    return this.formatter.Deserialize(serializedState);
                }
                else
                {
                    // LosFormatter works with readers and writers, so the string is wrapped to fit
                    // the string-based IStateFormatter methods.
                    using (var reader = new StringReader(serializedState))
                    {
                        return this.losFormatter.Deserialize(reader);
                    }
                }
            }

            string IStateFormatter.Serialize(object state)
            {
                if (this.formatter != null)
                {
                    return this.formatter.Serialize(state);
                }
                else
                {
                    using (var writer = new StringWriter(CultureInfo.InvariantCulture))
                    {
                        this.losFormatter.Serialize(writer, state);
                        // The whole formatted output is held in memory and returned as one string.
                        return writer.ToString();
                    }
                }
            }

            /// <summary>
            /// This is inner dummy page persister class that is used to extract <see cref="IStateFormatter"/> from the <see cref="Page"/>.
            /// </summary>
            private sealed class TokenPersister : PageStatePersister
            {
                public TokenPersister(Page page)
                    : base(page)
                {
                }

                /// <summary>
                /// StateFormatter is protected on PageStatePersister; this subclass exists only to
                /// expose the page's formatter.
                /// </summary>
                public IStateFormatter GetFormatter()
                {
                    return base.StateFormatter;
                }

                public override void Load()
                {
                    // This persister never loads or saves page state; it is used only to reach the
                    // formatter.
                    throw new NotSupportedException();
                }

                public override void Save()
                {
                    throw new NotSupportedException();
                }
            }
        }

        #endregion Serialization Logic
    }
}
