// Stand-in for the maker's networking library (com.garvilin.Common.Net): the message that
// announces a player (type 1).
using System.IO;
using com.garvilin.Common.IO;
using com.garvilin.Common.Primitive;

namespace com.garvilin.Common.Net
{
	public class P2PMessageAddPlayerFactory : P2PMessageFactory
	{
		public P2PMessage Create()
		{
			return new P2PMessageAddPlayer();
		}
	}

	/// <summary>
	/// A player joins: name, colour and version (0 when the sender sent none).
	/// </summary>
	public class P2PMessageAddPlayer : P2PMessage
	{
		public const int MessageType = 1;

		public string PlayerName { get; set; }
		public Color PlayerColor { get; set; }
		public int Version { get; set; }

		public override int GetMessageType()
		{
			return MessageType;
		}

		protected override void ToBinary(BinaryWriter writer)
		{
			StreamHelper.PutString(writer, PlayerName);
			StreamHelper.PutString(writer, PlayerColor == null ? "" : PlayerColor.ToString());
			StreamHelper.PutInt(writer, Version);
		}

		protected override void FromBinary(BinaryReader reader, int len)
		{
			long start = reader.BaseStream.Position;
			PlayerName = StreamHelper.GetString(reader);
			string color = StreamHelper.GetString(reader);
			PlayerColor = color.Length == 0 ? null : new Color(color);
			// The version is an optional trailing field.
			Version = (len - (reader.BaseStream.Position - start) >= 4) ? StreamHelper.GetInt(reader) : 0;
		}
	}
}
