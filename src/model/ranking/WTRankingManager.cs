/*
 * Talks to a remote ranking service through the application's shared Http object, exchanging XML.
 * Init first fetches the base address of the service from a fixed locator URL. Every other call
 * builds its request URL by appending a path to that stored address, so Init must complete before
 * any of them. GetRankings reads a page of entries, RegisterRanking uploads a history item's score
 * under a user name and password, and CreateUser and ChangeUser send user records. Failures become
 * exceptions whose message comes from the Http object or from a resource string chosen by the HTTP
 * status code.
 */
using com.garvilin.Common.IO;
using com.garvilin.Common.Log;
using com.garvilin.Common.Resource;
using com.garvilin.Common.Security;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace com.garvilin.WeatherTyping.model.ranking {
	public class WTRankingManager {
		private const string RankingSelectURL = "http://ranking.example/cgi-bin/ranking_location.cgi";
		/// <summary>
		/// Base address set by Init; it stays null until Init succeeds, and paths like "rankings"
		/// and "users" are appended to it with no separator added.
		/// </summary>
		private string _rankingURL;


		/// <summary>
		/// Takes the base address as the plain response body; a body of exactly "error" counts as
		/// failure, and on either failure path _rankingURL keeps its previous value.
		/// </summary>
		public async Task Init() {
			var http = game.WeatherTypingApplication.Instance.Http;
			http.Init();
			if (!await http.Execute(RankingSelectURL, "GET")) {
				LogWriter.Instance.Out("WTRankingManager.Init: " + http.Message);
				throw new Exception(http.Message);
			}
			string rankingURL = http.ResData;
			if (rankingURL == "error") {
				throw new Exception(rankingURL);
			}
			_rankingURL = rankingURL;
		}

		public async Task<List<WTRanking>> GetRankings(int offset, int limit, string order) {
			var http = game.WeatherTypingApplication.Instance.Http;
			var newItems = new List<WTRanking>();
			http.Init();
			http.Accept = "application/xml";
			// Builds a query such as base + "rankings?offset=20&limit=10&order=…"; the values are
			// concatenated exactly as given.
			string getURL = _rankingURL + "rankings?" + "offset=" + offset + "&limit=" + limit + "&order=" + order;
			if (!await http.Execute(getURL, "GET")) {
				LogWriter.Instance.Out("WTRankingManager.getRankings: " + http.Message);
				throw new Exception(http.Message);
			}
			// ResData is re-encoded to UTF-8 bytes so that XElement.Load can read it from a
			// stream.
			using (var stream = new System.IO.MemoryStream(System.Text.UTF8Encoding.UTF8.GetBytes(http.ResData))) {
				XElement doc = XElement.Load(stream);
				// Each "ranking" element anywhere in the response becomes one WTRanking, in
				// document order. The int and DateTime casts throw if the child element is
				// missing, the string casts give null, and a missing "user" element throws on the
				// nested lookup.
				newItems = doc.Descendants("ranking").Select(e => new WTRanking() {
					No = (int)e.Element("no"),
					Name = (string)e.Element("user").Element("name"),
					Link = (string)e.Element("user").Element("link"),
					TotalPoint = (int)e.Element("totalPoint"),
					Comment = (string)e.Element("comment"),
					WordName = (string)e.Element("wordName"),
					InputMethodName = (string)e.Element("inputMethodName"),
					Words = (int)e.Element("words"),
					Date = (DateTime)e.Element("date")}).ToList();
			}
			return newItems;
		}

		public async Task RegisterRanking(model.history.HistoryItem ranking, string name, string password) {
			var http = game.WeatherTypingApplication.Instance.Http;
			http.Init();
			http.Accept = "application/xml";
			http.ContentType = "application/xml";
			string registURL = _rankingURL + "rankings";
			// The body mirrors the history item. The date is written with its UTC offset, e.g.
			// "2020-01-02T03:04:05+09:00", and "check" carries the value getCheckLocal computes
			// for the same name being registered.
			XElement root = new XElement("wtranking",
						new XElement("version", ranking.Version),
						new XElement("deleted", 0),
						new XElement("date", ranking.Date.ToString("yyyy-MM-ddTHH:mm:sszzz")),
						new XElement("user",
							new XElement("name", name),
							new XElement("password", password)
						),
						new XElement("wordAuthor", ranking.WordAuthor),
						new XElement("wordName", ranking.WordName),
						new XElement("words", ranking.Words),

						new XElement("totalPoint", ranking.LocalScore.TotalPoint),
						new XElement("inputMethodAuthor", ranking.LocalScore.InputMethodAuthor),
						new XElement("inputMethodName", ranking.LocalScore.InputMethodName),

						new XElement("comment", ranking.Comment),
						new XElement("check", ranking.getCheckLocal(name))
				);

			XDocument xml = new XDocument(new XDeclaration("1.0", "UTF-8", "yes"));
			xml.Add(root);
			// XDocument.ToString omits the declaration, so the declaration is prepended by hand,
			// followed by a newline.
			http.ReqData = xml.Declaration + Environment.NewLine + xml.ToString();
			if (!await http.Execute(registURL, "PUT")) {
				// A 401 maps to the no-such-user message; every other failure is logged and
				// reported with the status code appended to the generic message.
				if (http.Code == 401) {
					throw new Exception(ResourceManager.Instance.GetString("ErrorNoUser"));
				}
				LogWriter.Instance.Out("WTRankingManager.RegisterRanking: " + http.Message);
				throw new Exception(ResourceManager.Instance.GetString("ErrorRankingRegister") + http.Code);
			}
		}

		public async Task CreateUser(string name, string password, string link) {
			var http = game.WeatherTypingApplication.Instance.Http;
			http.Init();
			http.Accept = "application/xml";
			http.ContentType = "application/xml";
			string createURL = _rankingURL + "users";
			// Creation and change share the "users" endpoint and the same root element, and the
			// "create" flag tells them apart; creation sends no old password.
			XElement root = new XElement("user",
						new XElement("name", name),
						new XElement("newPassword", password),
						new XElement("newLink", link),
						new XElement("create", "true")

				);
			XDocument xml = new XDocument(new XDeclaration("1.0", "UTF-8", "yes"));
			xml.Add(root);
			http.ReqData = xml.Declaration + Environment.NewLine + xml.ToString();
			if (!await http.Execute(createURL, "PUT")) {
				// A 409 maps to the user-exists message; other failures get the status code
				// appended and, unlike the other calls, are not logged.
				if (http.Code == 409) {
					throw new Exception(ResourceManager.Instance.GetString("ErrorUserExist"));
				}
				throw new Exception(ResourceManager.Instance.GetString("ErrorUserCreate") + http.Code);
			}
		}

		public async Task ChangeUser(string name, string oldPassword, string newPassword, string link) {
			var http = game.WeatherTypingApplication.Instance.Http;
			http.Init();
			http.Accept = "application/xml";
			http.ContentType = "application/xml";
			string changeURL = _rankingURL + "users";
			XElement root = new XElement("user",
						new XElement("name", name),
						new XElement("oldPassword", oldPassword),
						new XElement("newPassword", newPassword),
						new XElement("newLink", link),
						new XElement("create", "false")

				);
			XDocument xml = new XDocument(new XDeclaration("1.0", "UTF-8", "yes"));
			xml.Add(root);
			http.ReqData = xml.Declaration + Environment.NewLine + xml.ToString();
			if (!await http.Execute(changeURL, "PUT")) {
				LogWriter.Instance.Out("WTRankingManager.ChangeUser: " + http.Message);
				// A 401 maps to the authentication message after logging; any other code is
				// appended to the generic change-failure message.
				if (http.Code == 401) {
					throw new Exception(ResourceManager.Instance.GetString("ErrorUserAuth"));
				}
				throw new Exception(ResourceManager.Instance.GetString("ErrorUserChange") + http.Code);
			}
		}

		/// <summary>
		/// Appends the UTF-8 bytes with no length prefix or terminator.
		/// </summary>
		private void PutString(List<byte> buf, string value) {
			buf.AddRange(Encoding.UTF8.GetBytes(value));
		}

		/// <summary>
		/// Writes value as four bytes, big-endian: 0x01020304 becomes 01 02 03 04. A value of -1
		/// gives FF FF FF FF, because the byte cast keeps only the low eight bits of each shifted
		/// value.
		/// </summary>
		private void PutInt(List<byte> buf, int value) {
			buf.Add((byte)(value >> 24));
			buf.Add((byte)((value & 0xffffff) >> 16));
			buf.Add((byte)((value & 0xffff) >> 8));
			buf.Add((byte)(value & 0xff));
		}
	}
}
