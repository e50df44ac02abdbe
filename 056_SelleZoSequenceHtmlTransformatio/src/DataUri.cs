/*
 * Holds a data URI as media type, base64 flag and payload text, and builds or parses the
 * "data:[type][;base64],payload" string form. The byte constructor base64-encodes the payload
 * itself.
 */
using System;
using System.Linq;
using System.Text;

namespace SelleZo.Sequence.Html.Transformations {
	public sealed class DataUri {

		private readonly string mediaType;
		private readonly bool isBase64;
		private readonly string data;

		public DataUri(string mediaType, byte[] data) {
			this.mediaType = mediaType;
			this.data = Convert.ToBase64String(data);
			this.isBase64 = true;
		}

		public DataUri(string mediaType, string data) : this(mediaType, data, false) {
		}

		public DataUri(string mediaType, string data, bool isBase64) {
			this.mediaType = mediaType;
			this.data = data;
			this.isBase64 = isBase64;
		}

		public string MediaType {
			get {
				return mediaType;
			}
		}

		public bool IsBase64 {
			get {
				return isBase64;
			}
		}

		public string Data {
			get {
				return data;
			}
		}

		public override string ToString() {
			var builder = new StringBuilder();

			builder.Append("data:");

			if (!string.IsNullOrEmpty(mediaType)) {
				builder.Append(mediaType);
			}

			if (isBase64) {
				builder.Append(";base64");
			}

			builder.Append(",");
			builder.Append(data);

			return builder.ToString();
		}

		public static bool TryParse(string dataUriString, out DataUri dataUri) {
			dataUri = null;

			if (string.IsNullOrWhiteSpace(dataUriString)) {
				return false;
			}

			if (!dataUriString.StartsWith("data:", StringComparison.OrdinalIgnoreCase)) {
				return false;
			}

			// The first comma ends the header, so any commas inside the payload stay in Data.
			var comma = dataUriString.IndexOf(',');

			if (comma == -1) {
				return false;
			}

			var mediaType = string.Empty;
			var isBase64 = false;
			var data = dataUriString.Substring(comma + 1);

			// Index 5 means the comma directly follows "data:", so the media type stays empty and
			// the base64 flag stays false.
			if (comma == 5) {
				data = dataUriString.Substring(comma + 1);
			} else if (dataUriString.Substring(0, comma).EndsWith(";base64")) {
				isBase64 = true;
				// The length drops the 5-character "data:" and the 7-character ";base64". For
				// "data:image/png;base64,AAAA" the comma is at 21, so Substring(5, 9) yields
				// "image/png".
				mediaType = dataUriString.Substring(5, comma - 12);
			} else {
				mediaType = dataUriString.Substring(5, comma - 5);
			}

			dataUri = new DataUri(mediaType, data, isBase64);

			return true;
		}

	}
}
