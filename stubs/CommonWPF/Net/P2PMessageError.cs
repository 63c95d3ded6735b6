// Stand-in for the maker's networking library (com.garvilin.Common.Net): an error message
// (type 255) for one player, or for everyone when Destination is empty.
using System.IO;
using com.garvilin.Common.IO;

namespace com.garvilin.Common.Net
{
	public class P2PMessageErrorFactory : P2PMessageFactory
	{
		public P2PMessage Create()
		{
			return new P2PMessageError();
		}
	}

	public class P2PMessageError : P2PMessage
	{
		public const int MessageType = 255;

		public string Message { get; set; }
		public string Destination { get; set; }

		public override int GetMessageType()
		{
			return MessageType;
		}

		protected override void ToBinary(BinaryWriter writer)
		{
			StreamHelper.PutString(writer, Message);
			StreamHelper.PutString(writer, Destination);
		}

		protected override void FromBinary(BinaryReader reader, int len)
		{
			Message = StreamHelper.GetString(reader);
			Destination = StreamHelper.GetString(reader);
		}
	}
}
