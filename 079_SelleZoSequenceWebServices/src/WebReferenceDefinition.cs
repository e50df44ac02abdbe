/*
 * Base for serializable web reference definitions. It holds an id, a name and a discovery URL,
 * plus the discovery documents in two forms: a live DiscoveryClientProtocol, which is not
 * serialized, and its packed bytes. Each form is rebuilt lazily from the other on first access, so
 * a deserialized instance unpacks its protocol again. The Update overloads set one form, drop the
 * other and clear the cached hash. HashString recomputes that hash from GetHashString plus the
 * package content.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Web.Services.Discovery;
using SelleZo.Sequence.Web.Services.Utility;

namespace SelleZo.Sequence.Web.Services
{
	[Serializable]
	public abstract class WebReferenceDefinition : ICloneable
	{
		#region Fields

		/// <summary>
		/// After deserialization this is null, and EnsureProtocol restores it from discoveryData.
		/// </summary>
		[NonSerialized]
		private DiscoveryClientProtocol protocol;
		private readonly Guid id;
		private string name;
		private string discoveryUrl;
		private byte[] discoveryData;
		private bool isReadOnly;
		/// <summary>
		/// Null means the hash is not computed yet. Both Update overloads clear it.
		/// </summary>
		private string hashString;

		#endregion // Fields

		#region Constructors

		/// <summary>
		/// Restores a stored definition. discoveryData must not be null, while hashString may be
		/// null so that it is computed on the first read.
		/// </summary>
		protected WebReferenceDefinition(Guid id, string name, string discoveryUrl, byte[] discoveryData, string hashString)
		{
			WsGuard.ArgumentNotEmpty("id", id);
			WsGuard.ArgumentNotNullOrEmpty("name", name);
			WsGuard.ArgumentNotNull("discoveryData", discoveryData);

			this.id = id;
			this.name = name;
			this.discoveryData = discoveryData;
			this.discoveryUrl = discoveryUrl;
			this.hashString = hashString;
		}

		/// <summary>
		/// Builds a new definition with a fresh id and packs the protocol at once, so both forms
		/// are present. The name stays null.
		/// </summary>
		internal WebReferenceDefinition(string discoveryUrl, DiscoveryClientProtocol protocol)
		{
			WsGuard.ArgumentNotNull("protocol", protocol);

			this.id = Guid.NewGuid();
			this.discoveryUrl = discoveryUrl;
			this.protocol = protocol;
			this.discoveryData = DiscoveryClientProtocolPackage.Pack(protocol);
		}

		#endregion // Constructors

		#region Properties

		public Guid Id
		{
			get { return this.id; }
		}

		public string Name
		{
			get { return this.name; }
			set
			{
				this.ValidateState();
				this.name = value;
			}
		}

		public string DiscoveryUrl
		{
			get { return this.discoveryUrl; }
		}

		public byte[] DiscoveryData
		{
			get
			{
				this.EnsureDiscoveryData();
				return this.discoveryData;
			}
		}

		/// <summary>
		/// On first access this unpacks discoveryData through a temporary directory. It returns
		/// null when neither form is set.
		/// </summary>
		public DiscoveryClientDocumentCollection Documents
		{
			get
			{
				this.EnsureProtocol();
				return this.protocol != null ? this.protocol.Documents : null;
			}
		}

		public bool IsReadOnly
		{
			get { return this.isReadOnly; }
		}

		public string HashString
		{
			get
			{
				this.EnsureHashString();
				return hashString;
			}
		}

		#endregion // Properties

		#region ICloneable Members

		public virtual object Clone()
		{
			// The copy shares the protocol, the byte array and the cached hash with the source.
			// Only its read-only flag is reset.
			object clone = this.MemberwiseClone();
			((WebReferenceDefinition)clone).SetReadOnly(false);
			return clone;
		}

		#endregion

		#region Methods

		protected internal virtual void Update(string discoveryUrl, DiscoveryClientProtocol protocol)
		{
			this.discoveryUrl = discoveryUrl;
			this.protocol = protocol;
			// The packed bytes are rebuilt from the new protocol on the next read of
			// DiscoveryData.
			this.discoveryData = null;
			ClearHashString();
		}

		protected internal virtual void Update(string discoveryUrl, byte[] discoveryData)
		{
			this.discoveryUrl = discoveryUrl;
			this.protocol = null;
			this.discoveryData = discoveryData;
			ClearHashString();
		}

		protected internal void SetReadOnly(bool readOnly)
		{
			this.isReadOnly = readOnly;
		}

		protected void ValidateState()
		{
			if (this.IsReadOnly)
				throw WsThrowUtil.OperationOnReadOnlyItem();
		}

		/// <summary>
		/// Overrides decide which text is mixed into HashString ahead of the package content.
		/// </summary>
		protected virtual string GetHashString()
		{
			return this.DiscoveryUrl;
		}

		private void EnsureDiscoveryData()
		{
			if (this.discoveryData == null && this.protocol != null)
			{
				this.discoveryData = DiscoveryClientProtocolPackage.Pack(protocol);
			}
		}

		private void EnsureProtocol()
		{
			if (this.protocol == null && this.discoveryData != null)
			{
				this.protocol = DiscoveryClientProtocolPackage.Unpack(this.discoveryData);
			}
		}

		private void EnsureHashString()
		{
			if (this.hashString == null)
			{
				// The UTF-16 bytes of GetHashString are followed by the bytes ComputeHash builds
				// from the package. The 16-byte MD5 of that buffer fills a Guid exactly, and the
				// Guid is written as 32 hex digits with no dashes.
				byte[] urlBytes = Encoding.Unicode.GetBytes(this.GetHashString());
				byte[] packageHash = DiscoveryClientProtocolPackage.ComputeHash(this.DiscoveryData);
				byte[] buffer = new byte[urlBytes.Length + packageHash.Length];
				Buffer.BlockCopy(urlBytes, 0, buffer, 0, urlBytes.Length);
				Buffer.BlockCopy(packageHash, 0, buffer, urlBytes.Length, packageHash.Length);
				MD5CryptoServiceProvider md5Provider = new MD5CryptoServiceProvider();
				byte[] hashBytes = md5Provider.ComputeHash(buffer);
				this.hashString = new Guid(hashBytes).ToString("N");
			}
		}

		protected void ClearHashString()
		{
			this.hashString = null;
		}

		#endregion // Methods
	}
}
