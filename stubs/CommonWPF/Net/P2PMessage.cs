// Stand-in for the maker's networking library (com.garvilin.Common.Net): P2P messages and the
// builder that frames them. A frame is: int type, int length of the rest (both big-endian), then
// the sender's PlayerID (when ApplicationVersion says frames carry it) and the message body.
using System;
using System.Collections.Generic;
using System.IO;
using com.garvilin.Common.IO;
using com.garvilin.Common.Log;
using com.garvilin.Common.Util;

namespace com.garvilin.Common.Net
{
	/// <summary>
	/// A message sent between players.
	/// </summary>
	public abstract class P2PMessage
	{
		/// <summary>
		/// The sender; carried by the frame, not by ToBinary.
		/// </summary>
		public string PlayerID { get; set; }

		public abstract int GetMessageType();

		protected abstract void ToBinary(BinaryWriter writer);

		/// <param name="len">the body length, for optional trailing fields</param>
		protected abstract void FromBinary(BinaryReader reader, int len);

		internal void WriteBody(BinaryWriter writer)
		{
			ToBinary(writer);
		}

		internal void ReadBody(BinaryReader reader, int len)
		{
			FromBinary(reader, len);
		}
	}

	/// <summary>
	/// Makes an empty message of one type, to be read from a frame.
	/// </summary>
	public interface P2PMessageFactory
	{
		P2PMessage Create();
	}

	/// <summary>
	/// Writes messages as frames and reads frames back, keeping a partial frame for the next call.
	/// </summary>
	public class P2PMessageBuilder
	{
		private const int HeaderSize = 8;

		private static readonly Dictionary<int, P2PMessageFactory> _factories = new Dictionary<int, P2PMessageFactory>();

		private byte[] _buffer = new byte[0];

		/// <summary>
		/// Registers the factory of a message type; registering again replaces it.
		/// </summary>
		public static void AddFactory(int type, P2PMessageFactory factory)
		{
			lock (_factories)
			{
				_factories[type] = factory;
			}
		}

		private static bool CarriesPlayerID()
		{
			return ApplicationVersion.Instance == null || ApplicationVersion.Instance.P2PMessagePlayerID();
		}

		public byte[] Output(P2PMessage message)
		{
			using (var body = new MemoryStream())
			using (var writer = new BinaryWriter(body))
			{
				if (CarriesPlayerID())
				{
					StreamHelper.PutString(writer, message.PlayerID);
				}
				message.WriteBody(writer);
				writer.Flush();

				using (var frame = new MemoryStream())
				using (var header = new BinaryWriter(frame))
				{
					StreamHelper.PutInt(header, message.GetMessageType());
					StreamHelper.PutInt(header, (int)body.Length);
					header.Flush();
					body.WriteTo(frame);
					return frame.ToArray();
				}
			}
		}

		/// <summary>
		/// Reads an int of a frame header (big-endian, as StreamHelper writes it).
		/// </summary>
		internal static int HeaderInt(byte[] buffer, int offset)
		{
			return (buffer[offset] << 24) | (buffer[offset + 1] << 16) | (buffer[offset + 2] << 8) | buffer[offset + 3];
		}

		/// <summary>
		/// Adds received bytes and returns the messages of every complete frame.
		/// </summary>
		public List<P2PMessage> Input(byte[] data, int length)
		{
			var buffer = new byte[_buffer.Length + length];
			Buffer.BlockCopy(_buffer, 0, buffer, 0, _buffer.Length);
			Buffer.BlockCopy(data, 0, buffer, _buffer.Length, length);

			var messages = new List<P2PMessage>();
			int offset = 0;
			while (buffer.Length - offset >= HeaderSize)
			{
				int type = HeaderInt(buffer, offset);
				int size = HeaderInt(buffer, offset + 4);
				if (buffer.Length - offset - HeaderSize < size)
				{
					break;
				}
				var message = Read(type, buffer, offset + HeaderSize, size);
				if (message != null)
				{
					messages.Add(message);
				}
				offset += HeaderSize + size;
			}

			_buffer = new byte[buffer.Length - offset];
			Buffer.BlockCopy(buffer, offset, _buffer, 0, _buffer.Length);
			return messages;
		}

		/// <summary>
		/// Reads one frame's message with its factory; the unread rest of the body is skipped.
		/// </summary>
		private static P2PMessage Read(int type, byte[] buffer, int offset, int size)
		{
			P2PMessageFactory factory;
			lock (_factories)
			{
				_factories.TryGetValue(type, out factory);
			}
			if (factory == null)
			{
				LogWriter.Instance.Out("P2PMessageBuilder:unknown type " + type);
				return null;
			}

			try
			{
				using (var stream = new MemoryStream(buffer, offset, size, false))
				using (var reader = new BinaryReader(stream))
				{
					var message = factory.Create();
					if (CarriesPlayerID())
					{
						message.PlayerID = StreamHelper.GetString(reader);
					}
					message.ReadBody(reader, (int)(size - stream.Position));
					return message;
				}
			}
			catch (Exception e)
			{
				LogWriter.Instance.Out("P2PMessageBuilder:type " + type + ":" + e.Message);
				return null;
			}
		}
	}
}
