using System;
using System.Runtime.Serialization;

namespace SelleZo.Sequence.DataStreams.Design.Model
{
	/// <summary>
	/// Model for visualization tile.
	/// </summary>
	[DataContract]
	public class Tile
	{
		/// <summary>
		/// Gets or sets the tile Id.
		/// </summary>
		/// <value>
		/// Tile Id.
		/// </value>
		[DataMember(Name = "id")]
		public string Id { get; set; }
		
		/// <summary>
		/// Gets or sets the X coordinate for the tile.
		/// </summary>
		/// <value>
		/// Tile X coordinate.
		/// </value>
		[DataMember(Name = "sizeX")]
		public int SizeX { get; set; }

		/// <summary>
		/// Gets or sets the Y coordinate for the tile.
		/// </summary>
		/// <value>
		/// Tile Y coordinate.
		/// </value>
		[DataMember(Name = "sizeY")]
		public int SizeY { get; set; }

		/// <summary>
		/// Gets or sets the tile type.
		/// </summary>
		/// <value>
		/// Tile type.
		/// </value>
		[DataMember(Name = "type")]
		public string Type { get; set; }
        		
		/// <summary>
		/// Gets or sets the index of the tile.
		/// </summary>
		/// <value>
		/// Tile index.
		/// </value>
		[DataMember(Name = "index")]
		public int? Index { get; set; }
	}
}
