/*
 * Represents a namespace that is either absolute ("scheme:container") or relative (a bare
 * container), and converts between the two forms. MakeRelative trims a shared leading path from
 * another namespace's container using PathDifference, and MakeAbsolute resolves a relative
 * container with System.Uri rules. Equality compares containers exactly, and compares schemes by
 * their dot-separated parts, where a missing second part stands for
 * DbConnectionDefinition.DefaultConnectionName. The static escape helpers percent-encode container
 * segments, using a lookup table of invalid file and path characters built once in the static
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;

namespace SelleZo.Sequence.Data.Modeling
{
	[Serializable()]
	public sealed class EntityNamespace : IEquatable<EntityNamespace>
	{
		internal static readonly EntityNamespace Self;
		/// <summary>
		/// Parallel to escapedInvalidChars: the entry at index i holds the escape for
		/// invalidChars[i].
		/// </summary>
		private static readonly char[] invalidChars;
		private static readonly string[] escapedInvalidChars;

		private readonly string container;
		private readonly string scheme;
		private readonly bool isAbsolute;

		static EntityNamespace()
		{
			Self = new EntityNamespace("ref:Self");

			var invalidCharSet = new HashSet<char>();
			invalidCharSet.UnionWith(Path.GetInvalidFileNameChars());
			invalidCharSet.UnionWith(Path.GetInvalidPathChars());

			invalidChars = invalidCharSet.Distinct().ToArray();
			escapedInvalidChars = new string[invalidChars.Length];
			for (var i = 0; i < invalidChars.Length; i++)
			{
				// Each character's UTF-8 bytes are URL-encoded once here, so EscapeContainerString
				// only needs an index lookup.
				escapedInvalidChars[i] = HttpUtility.UrlEncode(Encoding.UTF8.GetBytes(new[] { invalidChars[i] }));
			}
		}

        public EntityNamespace(string ns)
        {
            if (string.IsNullOrEmpty(ns))
            {
                throw new ArgumentException("ns");
            }

            // Only the first colon splits the string. A colon at index 0 does not count as a
            // scheme, so ":x" becomes a relative container ":x". For example, "db.main:
            // Orders/Items" gives scheme "db.main" and container "Orders/Items".
            var schemeEnd = ns.IndexOf(':');
            if (schemeEnd > 0)
            {
                this.scheme = ns.Substring(0, schemeEnd).Trim();
                this.container = ns.Substring(schemeEnd + 1).Trim();
                this.isAbsolute = true;
            }
            else
            {
                this.scheme = null;
                this.container = ns;
                this.isAbsolute = false;
            }
        }

        /// <summary>
        /// Always absolute. Unlike the parsing constructor, this one does not trim either value.
        /// </summary>
        public EntityNamespace(string scheme, string container)
        {
            if (string.IsNullOrEmpty(scheme))
            {
                throw new ArgumentException("scheme");
            }

            if (string.IsNullOrEmpty(container))
            {
                throw new ArgumentException("container");
            }

            this.scheme = scheme;
            this.container = container;
            this.isAbsolute = true;
        }

        public string Container
        {
            get { return this.container; }
        }

        public string Scheme
        {
            get { return this.scheme; }
        }

        public bool IsAbsolute
        {
            get { return this.isAbsolute; }
        }

        /// <summary>
        /// Example: this "db:a/b" and ns "db:a/c" give PathDifference("/a/b", "/a/c") = "c",
        /// returned as a relative namespace.
        /// </summary>
        public EntityNamespace MakeRelative(EntityNamespace ns)
        {
            if (!ns.isAbsolute)
            {
                return ns;
            }

            // A relative argument has already returned, so this throws only when this instance is
            // relative.
            if (!IsAbsolute || !ns.isAbsolute)
            {
                throw new InvalidOperationException("This operation is not supported for a relative namespace.");
            }

            // Schemes are compared case-insensitively here, unlike Equals; a different scheme
            // returns the argument unchanged.
            if (string.Compare(this.scheme, ns.scheme, StringComparison.OrdinalIgnoreCase) != 0)
            {
                return ns;
            }

            return new EntityNamespace(PathDifference("/" + this.container, "/" + ns.container));
        }

        public EntityNamespace MakeAbsolute(EntityNamespace relativeNs)
        {
            if (relativeNs.IsAbsolute)
            {
                return relativeNs;
            }

            if (!IsAbsolute)
            {
                throw new InvalidOperationException("This operation is not supported for a relative namespace.");
            }

            var baseUri = new Uri(new Uri("foo://ns"), this.container);
            var relativeUri = new Uri(relativeNs.container, UriKind.Relative);
            var uri = new Uri(baseUri, relativeUri);
            return new EntityNamespace(this.scheme, uri.OriginalString.Substring(("foo://ns".Length + 1)));
        }

        public override string ToString()
        {
            return this.scheme != null ? this.scheme + ":" + this.container : this.container;
        }

		bool IEquatable<EntityNamespace>.Equals(EntityNamespace other)
		{
			return this.Equals(other);
		}

		/// <summary>
		/// Hashes only the first scheme segment, lowercased, so namespaces that Equals treats as
		/// equal (for example "db.x:c" and "db:c" when x is the default connection name) get the
		/// same hash.
		/// </summary>
		public override int GetHashCode()
		{
			var schemePart = this.scheme == null ? string.Empty : this.scheme.Split('.')[0] + ":";
			return (schemePart + this.container).ToLower().GetHashCode();
		}

		public override bool Equals(object obj)
		{
			return obj != null && obj is EntityNamespace && this.Equals((EntityNamespace)obj);
		}

		public static bool operator ==(EntityNamespace left, EntityNamespace right)
		{
			if (ReferenceEquals(left, null))
			{
				return ReferenceEquals(right, null);
			}

			return left.Equals(right);
		}

		public static bool operator !=(EntityNamespace left, EntityNamespace right)
		{
			return !(left == right);
		}

        /// <summary>
        /// Null or empty strings become null instead of making the constructor throw.
        /// </summary>
        public static implicit operator EntityNamespace(string ns)
        {
            if (string.IsNullOrEmpty(ns))
            {
                return null;
            }
            return new EntityNamespace(ns);
        }

        public static implicit operator string(EntityNamespace ns)
        {
            if (ns == null)
            {
                return null;
            }
            return ns.ToString();
        }

        /// <summary>
        /// Escapes each '/'-separated segment on its own and keeps the separators, so "x:y/z"
        /// becomes "x%3ay/z". The length-1 branch is reached only for "/", and a trailing slash
        /// recurses on an empty rest, which is returned unchanged.
        /// </summary>
        internal static string EscapeContainerPath(string container)
        {
            if (string.IsNullOrEmpty(container))
            {
                return container;
            }

            var slash = container.IndexOf('/');
            if (slash == -1)
            {
                return EscapeContainerString(container);
            }
            
            if (container.Length == 1)
            {
                return container;
            }

            return EscapeContainerString(container.Substring(0, slash)) + "/" + EscapeContainerPath(container.Substring(slash + 1));
        }

        /// <summary>
        /// Escapes one segment, so '/' is encoded too. Null or empty input gives string.Empty,
        /// whereas the path variant returns the input unchanged.
        /// </summary>
        public static string EscapeContainerString(string container)
        {
            if (string.IsNullOrEmpty(container))
            {
                return string.Empty;
            }

            var sb = new StringBuilder();
            for (var i = 0; i < container.Length; i++)
            {
                var c = container[i];
				switch (c)
				{
					case '/':
						sb.Append("%2f");
						continue;
					case ':':
						sb.Append("%3a");
						continue;
					case '?':
						sb.Append("%3f");
						continue;
					case '\0':
						sb.Append("%00");
						continue;
					case '\\':
						sb.Append("%5c");
						continue;
					case '#':
						sb.Append("%23");
						continue;
					case '@':
						sb.Append("%40");
						continue;
					case '%':
						sb.Append("%25");
						continue;
					case '*':
						sb.Append("%2a");
						continue;
					case '+':
						sb.Append("%2b");
						continue;
				}

				// ASCII letters and digits are copied as they are. Other characters, such as '-'
				// or '.', are escaped only if they appear in the invalid-character table.
				if (c >= 'a' && c <= 'z' || c >= 'A' && c <= 'Z' || c >= '0' && c <= '9')
				{
					sb.Append(c);
					continue;
				}

				var found = false;
				for (int j = 0; j < invalidChars.Length; j++)
				{
					if (invalidChars[j] == c)
					{
						sb.Append(escapedInvalidChars[j]);
						found = true;
						break;
					}
				}
				if (!found)
				{
					sb.Append(c);
				}
			}

            return sb.ToString();
        }

        internal static string UnescapeContainerPath(string container)
        {
            if (string.IsNullOrEmpty(container))
            {
                return container;
            }

            var slash = container.IndexOf('/');
            if (slash == -1)
            {
                return UnescapeContainerString(container);
            }

            if (container.Length == 1)
            {
                return container;
            }

            return UnescapeContainerString(container.Substring(0, slash)) + "/" + UnescapeContainerPath(container.Substring(slash + 1));
        }

        /// <summary>
        /// UrlDecode also turns '+' into a space; EscapeContainerString never emits a literal '+',
        /// because it writes "%2b" instead.
        /// </summary>
        internal static string UnescapeContainerString(string container)
        {
            return HttpUtility.UrlDecode(container, Encoding.UTF8);
        }

        /// <summary>
        /// Containers are compared ordinally and case-sensitively. A null scheme equals only
        /// another null scheme.
        /// </summary>
        private bool Equals(EntityNamespace ns)
        {
            if (ReferenceEquals(ns, null))
            {
                return false;
            }

            if (this.container != ns.container)
            {
                return false;
            }

            if (this.Scheme == null || ns.Scheme == null)
            {
                return this.Scheme == ns.Scheme;
            }

            // "db" matches "db.X" only when X equals DbConnectionDefinition.DefaultConnectionName.
            // Any other mix of segment counts, such as a three-part scheme, compares the first
            // segments only.
            var scheme1 = this.Scheme.Split('.');
            var scheme2 = ns.Scheme.Split('.');
            if (scheme1.Length == 2 && scheme2.Length == 1)
            {
                return (scheme1[0] == scheme2[0]) && (scheme1[1] == DbConnectionDefinition.DefaultConnectionName);
            }

            if (scheme1.Length == 1 && scheme2.Length == 2)
            {
                return (scheme1[0] == scheme2[0]) && scheme2[1] == DbConnectionDefinition.DefaultConnectionName;
            }

            if (scheme1.Length == 2 && scheme2.Length == 2)
            {
                return (scheme1[0] == scheme2[0]) && (scheme1[1] == scheme2[1]);
            }

            return scheme1[0] == scheme2[0];
        }

        /// <summary>
        /// Finds the case-insensitive common prefix and records the last '/' inside it. Each '/'
        /// left in path1 after that point adds "../", and the part of path2 after the shared slash
        /// is appended. Example: "/a/b/c" and "/a/d" share "/a/", and one '/' remains in "b/c", so
        /// the result is "../d".
        /// </summary>
        private static string PathDifference(string path1, string path2)
        {
            var lastBackSlash = -1;
            int i;
            for (i = 0; i < path1.Length && i < path2.Length; i++)
            {
                if (path1[i] != path2[i] && char.ToLower(path1[i], CultureInfo.InvariantCulture) != char.ToLower(path2[i], CultureInfo.InvariantCulture))
                {
                    break;
                }
                if (path1[i] == '/')
                {
                    lastBackSlash = i;
                }
            }

            // A mismatch at the first character returns path2 whole; MakeRelative's leading "/" on
            // both paths means its own calls always share at least one character.
            if (i == 0)
            {
                return path2;
            }

            // Identical paths yield their last segment, so "/a/b" against "/a/b" gives "b".
            if (i == path1.Length && i == path2.Length)
            {
                return path2.Substring(lastBackSlash + 1);
            }

            var sb = new StringBuilder();
            for (; i < path1.Length; i++)
            {
                if (path1[i] == '/')
                {
                    sb.Append("../");
                }
            }

            return sb.ToString() + path2.Substring(lastBackSlash + 1);
        }
    }
}
