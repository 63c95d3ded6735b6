// Stand-in for the maker's networking library (com.garvilin.Common.Net.P2PClient): the P2P client
// that every game runs through. Local mode hands each sent message straight back to OnReceive;
// global mode joins a relay server over TCP that sends every client's frames to all clients.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using com.garvilin.Common.Log;
using com.garvilin.Common.Primitive;
using com.garvilin.Common.UI;
using com.garvilin.Common.Util;

namespace com.garvilin.Common.Net
{
	public class P2PClient
	{
		/// <summary>
		/// The TCP port of the relay server.
		/// </summary>
		private const int Port = 50405;

		public delegate void InformationCallback(string message);
		public delegate void ErrorCallback(string message);
		public delegate void DisconnectP2PCallback();
		/// <returns>null when the player may join, else the refusal text</returns>
		public delegate string CanAddPlayerCallback();
		public delegate void ReceiveCallback(P2PMessage message);

		public enum ConnectionType
		{
			Local,
			Global
		}

		public event InformationCallback OnInformation;
		public event ErrorCallback OnError;
		public event DisconnectP2PCallback OnDisconnectP2P;
		public event CanAddPlayerCallback CanAddPlayer;
		public ReceiveCallback OnReceive { get; set; }

		public string PlayerID { get; private set; }
		public string AppName { get; set; }
		public string PlayerName { get; set; }
		public Color PlayerColor { get; set; }
		public ConnectionType Connection { get; set; }

		public bool IsLocal
		{
			get { return Connection == ConnectionType.Local; }
			set { Connection = value ? ConnectionType.Local : ConnectionType.Global; }
		}

		private readonly object _lock = new object();
		private Link _link;
		private Server _server;

		public P2PClient()
		{
			PlayerID = Guid.NewGuid().ToString();
		}

		/// <summary>
		/// Starts the relay server; it is listening when this returns.
		/// </summary>
		public void StartP2PServer()
		{
			EndP2PServer();
			try
			{
				var listener = TcpListener.Create(Port);
				listener.Start();
				_server = new Server(this, listener);
			}
			catch (Exception e)
			{
				LogWriter.Instance.Out("P2PClient:StartP2PServer:" + e.Message);
				Error(e.Message);
			}
		}

		public void EndP2PServer()
		{
			if (_server != null)
			{
				_server.Stop();
				_server = null;
			}
		}

		/// <summary>
		/// Announces the local player: at once in local mode, else after joining the server at host.
		/// </summary>
		public void StartP2PClient(string host)
		{
			var join = new P2PMessageAddPlayer()
			{
				PlayerID = PlayerID,
				PlayerName = PlayerName,
				PlayerColor = PlayerColor,
				Version = ApplicationVersion.Instance.GetVersion()
			};
			if (IsLocal)
			{
				OnReceive?.Invoke(join);
				return;
			}

			EndP2PClient();
			var link = new Link();
			lock (_lock)
			{
				_link = link;
			}
			new Thread(() => Run(link, host, join)) { IsBackground = true }.Start();
		}

		public void EndP2PClient()
		{
			Link link;
			lock (_lock)
			{
				link = _link;
				_link = null;
			}
			if (link != null)
			{
				link.Closed = true;
				link.Tcp.Close();
			}
		}

		public void Send(P2PMessage message)
		{
			if (IsLocal)
			{
				OnReceive?.Invoke(message);
				return;
			}

			Link link;
			lock (_lock)
			{
				link = _link;
			}
			if (link == null)
			{
				LogWriter.Instance.Out("P2PClient:Send:not connected");
				return;
			}
			try
			{
				byte[] frame = new P2PMessageBuilder().Output(message);
				// The announcement goes first: nothing is sent before it.
				lock (link)
				{
					if (!link.Joined)
					{
						LogWriter.Instance.Out("P2PClient:Send:not connected");
						return;
					}
					link.Tcp.GetStream().Write(frame, 0, frame.Length);
				}
			}
			catch (Exception e)
			{
				LogWriter.Instance.Out("P2PClient:Send:" + e.Message);
			}
		}

		/// <summary>
		/// Connects, announces the player and hands on what the server relays, on the UI thread.
		/// </summary>
		private void Run(Link link, string host, P2PMessageAddPlayer join)
		{
			var builder = new P2PMessageBuilder();
			try
			{
				link.Tcp.Connect(host, Port);
				var stream = link.Tcp.GetStream();
				byte[] frame = builder.Output(join);
				lock (link)
				{
					stream.Write(frame, 0, frame.Length);
					link.Joined = true;
				}

				var buffer = new byte[8192];
				int read;
				while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
				{
					foreach (var message in builder.Input(buffer, read))
					{
						UIDispatcher.UIDispatch(() =>
						{
							if (!link.Closed)
								OnReceive?.Invoke(message);
						});
					}
				}
			}
			catch (Exception e)
			{
				if (!link.Closed)
					LogWriter.Instance.Out("P2PClient:" + host + ":" + e.Message);
				if (!link.Joined)
				{
					if (!link.Closed)
						Error(e.Message);
					return;
				}
			}
			link.Tcp.Close();
			UIDispatcher.UIDispatch(() =>
			{
				if (!link.Closed)
				{
					link.Closed = true;
					// Without the relay, the client's own messages come back to it as in local mode.
					Connection = ConnectionType.Local;
					OnDisconnectP2P?.Invoke();
				}
			});
		}

		private void Error(string message)
		{
			UIDispatcher.UIDispatch(() => OnError?.Invoke(message));
		}

		/// <summary>
		/// Asks every CanAddPlayer handler on the UI thread; the first refusal wins.
		/// </summary>
		private string CheckAddPlayer()
		{
			string refusal = null;
			UIDispatcher.UIDispatch(() =>
			{
				if (CanAddPlayer == null)
					return;
				foreach (CanAddPlayerCallback check in CanAddPlayer.GetInvocationList())
				{
					refusal = check();
					if (refusal != null)
						break;
				}
			});
			return refusal;
		}

		/// <summary>
		/// The client's connection to the server.
		/// </summary>
		private class Link
		{
			public readonly TcpClient Tcp = new TcpClient();
			public volatile bool Closed;
			public volatile bool Joined;
		}

		/// <summary>
		/// The relay server: checks and announces joining clients, relays every frame to all
		/// joined clients in one order and announces leavers.
		/// </summary>
		private class Server
		{
			private class Member
			{
				public TcpClient Tcp;
				public string PlayerID;
				public byte[] AddPlayerFrame;
			}

			private readonly P2PClient _owner;
			private readonly TcpListener _listener;
			private readonly List<Member> _members = new List<Member>();
			private volatile bool _stopped;

			public Server(P2PClient owner, TcpListener listener)
			{
				_owner = owner;
				_listener = listener;
				new Thread(Accept) { IsBackground = true }.Start();
			}

			public void Stop()
			{
				lock (_members)
				{
					_stopped = true;
					foreach (var member in _members)
						member.Tcp.Close();
				}
				_listener.Stop();
			}

			private void Accept()
			{
				try
				{
					while (true)
					{
						var member = new Member() { Tcp = _listener.AcceptTcpClient() };
						lock (_members)
						{
							if (_stopped)
							{
								member.Tcp.Close();
								return;
							}
							_members.Add(member);
						}
						new Thread(() => Serve(member)) { IsBackground = true }.Start();
					}
				}
				catch (Exception e)
				{
					if (!_stopped)
					{
						LogWriter.Instance.Out("P2PClient:Accept:" + e.Message);
						_owner.Error(e.Message);
					}
				}
			}

			private void Serve(Member member)
			{
				try
				{
					var reader = new BinaryReader(member.Tcp.GetStream());
					// The first frame must announce the player.
					byte[] frame = ReadFrame(reader);
					if (frame == null || P2PMessageBuilder.HeaderInt(frame, 0) != P2PMessageAddPlayer.MessageType)
						return;
					var join = new P2PMessageBuilder().Input(frame, frame.Length).FirstOrDefault();
					if (join == null)
						return;

					string refusal = _owner.CheckAddPlayer();
					if (refusal != null)
					{
						byte[] error = new P2PMessageBuilder().Output(new P2PMessageError() { PlayerID = _owner.PlayerID, Message = refusal, Destination = "" });
						member.Tcp.GetStream().Write(error, 0, error.Length);
						return;
					}

					lock (_members)
					{
						foreach (var other in _members.Where(x => x.AddPlayerFrame != null))
							member.Tcp.GetStream().Write(other.AddPlayerFrame, 0, other.AddPlayerFrame.Length);
						member.PlayerID = join.PlayerID;
						member.AddPlayerFrame = frame;
						Broadcast(frame);
					}

					while ((frame = ReadFrame(reader)) != null)
					{
						lock (_members)
						{
							Broadcast(frame);
						}
					}
				}
				catch (Exception e)
				{
					if (!_stopped)
						LogWriter.Instance.Out("P2PClient:Serve:" + e.Message);
				}
				finally
				{
					member.Tcp.Close();
					lock (_members)
					{
						_members.Remove(member);
						if (member.AddPlayerFrame != null && !_stopped)
							Broadcast(new P2PMessageBuilder().Output(new P2PMessageRemovePlayer() { PlayerID = member.PlayerID }));
					}
				}
			}

			/// <summary>
			/// Sends a frame to every joined client; one that fails is closed and leaves.
			/// </summary>
			private void Broadcast(byte[] frame)
			{
				foreach (var member in _members.Where(x => x.AddPlayerFrame != null))
				{
					try
					{
						member.Tcp.GetStream().Write(frame, 0, frame.Length);
					}
					catch (Exception e)
					{
						LogWriter.Instance.Out("P2PClient:Broadcast:" + e.Message);
						member.Tcp.Close();
					}
				}
			}

			/// <summary>
			/// Reads one whole frame (header included), or null at the end of the stream.
			/// </summary>
			private static byte[] ReadFrame(BinaryReader reader)
			{
				byte[] header = reader.ReadBytes(8);
				if (header.Length < 8)
					return null;
				int size = P2PMessageBuilder.HeaderInt(header, 4);
				byte[] body = reader.ReadBytes(size);
				if (body.Length < size)
					return null;
				return header.Concat(body).ToArray();
			}
		}
	}
}
