// Stands in for the game's web ranking service (the program names it http://ranking.example/...):
// a small HTTP/1.1 server on 127.0.0.1:PORT that answers direct requests and absolute-URI requests
// sent to it as the HTTP proxy, keeping users, rankings and one network word list in memory.
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Xml.Linq;

namespace RankingServer
{
	class User
	{
		public string Password;
		public string Link;
	}

	class Ranking
	{
		public string Name;
		public int TotalPoint;
		public string Comment;
		public string WordName;
		public string InputMethodName;
		public int Words;
		public DateTimeOffset Date;
	}

	class Response
	{
		public int Code;
		public string ContentType;
		public string Body;

		public Response(int code, string contentType = null, string body = "")
		{
			Code = code;
			ContentType = contentType;
			Body = body;
		}
	}

	static class Program
	{
		private static readonly object _lock = new object();
		private static readonly Dictionary<string, User> _users = new Dictionary<string, User>();
		private static readonly List<Ranking> _rankings = new List<Ranking>();

		// The one network word list this service holds: display text and its reading.
		private static readonly string[,] _words =
		{
			{ "晴れ", "はれ" }, { "曇り", "くもり" }, { "雨", "あめ" }, { "雪", "ゆき" },
			{ "天気予報", "てんきよほう" }, { "台風", "たいふう" }, { "夕立", "ゆうだち" }, { "虹", "にじ" },
		};

		private static readonly Dictionary<int, string> _reasons = new Dictionary<int, string>
		{
			{ 200, "OK" }, { 201, "Created" }, { 400, "Bad Request" }, { 401, "Unauthorized" }, { 404, "Not Found" },
			{ 405, "Method Not Allowed" }, { 409, "Conflict" }, { 411, "Length Required" },
		};

		static async Task<int> Main(string[] args)
		{
			if (args.Length != 1 || !int.TryParse(args[0], out int port))
			{
				Console.Error.WriteLine("usage: RankingServer PORT");
				return 1;
			}
			var listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			Console.WriteLine("Ranking stand-in on http://127.0.0.1:" + port + "/ (direct, or as the HTTP proxy)");
			while (true)
			{
				TcpClient client = await listener.AcceptTcpClientAsync();
				_ = Serve(client);
			}
		}

		/// <summary>
		/// Answers the requests of one connection until the client closes it.
		/// </summary>
		private static async Task Serve(TcpClient client)
		{
			using (client)
			{
				try
				{
					NetworkStream stream = client.GetStream();
					var input = new BufferedStream(stream);
					while (true)
					{
						string line = await ReadLine(input);
						if (string.IsNullOrEmpty(line))
						{
							return;
						}
						string[] request = line.Split(' ');
						var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
						string header;
						while (!string.IsNullOrEmpty(header = await ReadLine(input)))
						{
							int colon = header.IndexOf(':');
							if (colon > 0)
							{
								headers[header.Substring(0, colon).Trim()] = header.Substring(colon + 1).Trim();
							}
						}

						Response response;
						byte[] body = new byte[0];
						if (request.Length != 3)
						{
							response = new Response(400);
						}
						else if (headers.ContainsKey("Transfer-Encoding"))
						{
							response = new Response(411);
						}
						else
						{
							if (headers.TryGetValue("Content-Length", out string length) && int.Parse(length) > 0)
							{
								if (headers.TryGetValue("Expect", out string expect) && expect.Equals("100-continue", StringComparison.OrdinalIgnoreCase))
								{
									await Write(stream, "HTTP/1.1 100 Continue\r\n\r\n");
								}
								body = new byte[int.Parse(length)];
								await input.ReadExactlyAsync(body);
							}
							response = Handle(request[0], request[1], headers, body);
						}
						Console.WriteLine(line + " -> " + response.Code);

						byte[] content = Encoding.UTF8.GetBytes(response.Body);
						var head = new StringBuilder();
						head.Append("HTTP/1.1 " + response.Code + " " + _reasons[response.Code] + "\r\n");
						if (response.ContentType != null)
						{
							head.Append("Content-Type: " + response.ContentType + "\r\n");
						}
						head.Append("Content-Length: " + content.Length + "\r\n\r\n");
						await Write(stream, head.ToString());
						await stream.WriteAsync(content);
						await stream.FlushAsync();
						if (headers.TryGetValue("Connection", out string connection) && connection.Equals("close", StringComparison.OrdinalIgnoreCase))
						{
							return;
						}
					}
				}
				catch (IOException)
				{
					// The client dropped the connection.
				}
				catch (Exception e)
				{
					// A broken request closes the connection.
					Console.Error.WriteLine(e.Message);
				}
			}
		}

		private static async Task<string> ReadLine(Stream stream)
		{
			var line = new List<byte>();
			var one = new byte[1];
			while (await stream.ReadAsync(one) == 1)
			{
				if (one[0] == '\n')
				{
					return Encoding.ASCII.GetString(line.ToArray()).TrimEnd('\r');
				}
				line.Add(one[0]);
			}
			return null;
		}

		private static async Task Write(Stream stream, string text)
		{
			await stream.WriteAsync(Encoding.ASCII.GetBytes(text));
			await stream.FlushAsync();
		}

		/// <summary>
		/// The target is an absolute URI when the stand-in is reached as the proxy, else a path
		/// with the host in the Host header. The base URL names the same host.
		/// </summary>
		private static Response Handle(string method, string target, Dictionary<string, string> headers, byte[] body)
		{
			string host;
			string pathAndQuery;
			if (Uri.TryCreate(target, UriKind.Absolute, out Uri uri) && uri.Scheme == "http")
			{
				host = uri.Authority;
				pathAndQuery = uri.PathAndQuery;
			}
			else
			{
				host = headers.TryGetValue("Host", out string h) ? h : "127.0.0.1";
				pathAndQuery = target;
			}
			int q = pathAndQuery.IndexOf('?');
			string path = q < 0 ? pathAndQuery : pathAndQuery.Substring(0, q);
			string query = q < 0 ? "" : pathAndQuery.Substring(q + 1);

			try
			{
				switch (method + " " + path)
				{
					case "GET /cgi-bin/ranking_location.cgi":
						return new Response(200, "text/plain; charset=utf-8", "http://" + host + "/");
					case "GET /rankings":
						return GetRankings(query);
					case "PUT /rankings":
						return PutRanking(XElement.Load(new MemoryStream(body)));
					case "PUT /users":
						return PutUser(XElement.Load(new MemoryStream(body)));
				}
			}
			catch (Exception e) when (e is System.Xml.XmlException || e is FormatException || e is OverflowException)
			{
				return new Response(400, "text/plain; charset=utf-8", e.Message);
			}
			if (method == "GET")
			{
				return GetWords();
			}
			return new Response(405);
		}

		/// <summary>
		/// offset, limit (-1 = all) and order ("TotalPoint [asc|desc]").
		/// </summary>
		private static Response GetRankings(string query)
		{
			var values = new Dictionary<string, string>();
			foreach (string pair in query.Split('&', StringSplitOptions.RemoveEmptyEntries))
			{
				int eq = pair.IndexOf('=');
				string name = eq < 0 ? pair : pair.Substring(0, eq);
				values[name] = Uri.UnescapeDataString((eq < 0 ? "" : pair.Substring(eq + 1)).Replace('+', ' '));
			}
			int offset = values.TryGetValue("offset", out string o) ? int.Parse(o) : 0;
			int limit = values.TryGetValue("limit", out string l) ? int.Parse(l) : -1;
			// the program asks only for "TotalPoint desc"
			string order = values.TryGetValue("order", out string s) ? s : "TotalPoint desc";
			Func<Ranking, int> key = r => r.TotalPoint;
			bool desc = order.EndsWith(" desc", StringComparison.OrdinalIgnoreCase);

			XElement root;
			lock (_lock)
			{
				IEnumerable<Ranking> sorted = desc ? _rankings.OrderByDescending(key) : _rankings.OrderBy(key);
				sorted = sorted.Skip(Math.Max(offset, 0));
				if (limit >= 0)
				{
					sorted = sorted.Take(limit);
				}
				root = new XElement("rankings", sorted.Select((r, i) => new XElement("ranking",
					new XElement("no", Math.Max(offset, 0) + i + 1),
					new XElement("user",
						new XElement("name", r.Name),
						new XElement("link", _users[r.Name].Link)),
					new XElement("totalPoint", r.TotalPoint),
					new XElement("comment", r.Comment),
					new XElement("wordName", r.WordName),
					new XElement("inputMethodName", r.InputMethodName),
					new XElement("words", r.Words),
					new XElement("date", r.Date))).ToList());
			}
			return Xml(200, root);
		}

		/// <summary>
		/// Registers a score of a known user whose password matches.
		/// </summary>
		private static Response PutRanking(XElement doc)
		{
			string name = (string)doc.Element("user")?.Element("name");
			string password = (string)doc.Element("user")?.Element("password");
			lock (_lock)
			{
				if (name == null || !_users.TryGetValue(name, out User user) || user.Password != password)
				{
					return new Response(401);
				}
				_rankings.Add(new Ranking
				{
					Name = name,
					TotalPoint = (int?)doc.Element("totalPoint") ?? 0,
					Comment = (string)doc.Element("comment") ?? "",
					WordName = (string)doc.Element("wordName") ?? "",
					InputMethodName = (string)doc.Element("inputMethodName") ?? "",
					Words = (int?)doc.Element("words") ?? 0,
					Date = (DateTimeOffset?)doc.Element("date") ?? DateTimeOffset.Now,
				});
			}
			return new Response(201);
		}

		/// <summary>
		/// create=true makes a new user (409 when the name is taken); create=false changes the password
		/// and link of a user whose old password matches (401 otherwise).
		/// </summary>
		private static Response PutUser(XElement doc)
		{
			string name = (string)doc.Element("name");
			string newPassword = (string)doc.Element("newPassword");
			if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(newPassword))
			{
				return new Response(400);
			}
			string link = (string)doc.Element("newLink") ?? "";
			lock (_lock)
			{
				if ((bool?)doc.Element("create") ?? false)
				{
					if (_users.ContainsKey(name))
					{
						return new Response(409);
					}
					_users[name] = new User { Password = newPassword, Link = link };
					return new Response(201);
				}
				if (!_users.TryGetValue(name, out User user) || user.Password != (string)doc.Element("oldPassword"))
				{
					return new Response(401);
				}
				user.Password = newPassword;
				user.Link = link;
			}
			return new Response(200);
		}

		private static Response GetWords()
		{
			var root = new XElement("words");
			for (int i = 0; i < _words.GetLength(0); i++)
			{
				root.Add(new XElement("word",
					new XElement("display", _words[i, 0]),
					new XElement("characters", _words[i, 1])));
			}
			return Xml(200, root);
		}

		private static Response Xml(int code, XElement root)
		{
			return new Response(code, "application/xml; charset=utf-8", "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n" + root);
		}
	}
}
