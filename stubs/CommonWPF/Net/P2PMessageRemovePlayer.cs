// Stand-in for the maker's networking library (com.garvilin.Common.Net): the message that tells
// of a player who left (type 2); the PlayerID alone says who.
using System.IO;

namespace com.garvilin.Common.Net
{
	public class P2PMessageRemovePlayerFactory : P2PMessageFactory
	{
		public P2PMessage Create()
		{
			return new P2PMessageRemovePlayer();
		}
	}

	public class P2PMessageRemovePlayer : P2PMessage
	{
		public const int MessageType = 2;

		public override int GetMessageType()
		{
			return MessageType;
		}

		protected override void ToBinary(BinaryWriter writer)
		{
		}

		protected override void FromBinary(BinaryReader reader, int len)
		{
		}
	}
}
