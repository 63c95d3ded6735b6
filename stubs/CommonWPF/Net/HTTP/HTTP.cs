// Stands in for the maker's library (CommonWPF, com.garvilin.Common.Net.HTTP): an HTTP client over
// HttpWebRequest that goes through the system's default proxy and asks for proxy credentials on 407.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace com.garvilin.Common.Net.HTTP
{
	public class HTTP
	{
		/// <summary>
		/// Asks the user for proxy credentials and writes them into the credential.
		/// </summary>
		/// <returns>True to retry with the credential, false to give up.</returns>
		public delegate Task<bool> Authorize(string message, CredentialInformation credential);

		public Authorize OnAuthorize { get; set; }

		public CredentialInformation Credential { get; private set; }

		public string Accept { get; set; }
		public string ContentType { get; set; }

		/// <summary>
		/// Request body, sent as UTF-8. Null sends no body.
		/// </summary>
		public string ReqData { get; set; }

		/// <summary>
		/// Response body, decoded by the charset of its Content-Type (UTF-8 when none is given).
		/// </summary>
		public string ResData { get; private set; }

		/// <summary>
		/// HTTP status code of the last answer; 0 when there was no answer.
		/// </summary>
		public int Code { get; private set; }

		public string Message { get; private set; }

		public HTTP()
		{
			Credential = new CredentialInformation();
			Init();
		}

		/// <summary>
		/// Clears the state of one request. Credential and OnAuthorize stay.
		/// </summary>
		public void Init()
		{
			Accept = null;
			ContentType = null;
			ReqData = null;
			ResData = null;
			Code = 0;
			Message = null;
		}

		/// <summary>
		/// Sends the request. On 407 OnAuthorize is asked (on the calling thread) and the request is
		/// sent again with the credential while it returns true.
		/// </summary>
		/// <returns>True only on a 2xx answer.</returns>
		public async Task<bool> Execute(string url, string method)
		{
			while (true)
			{
				ResData = null;
				Code = 0;
				Message = null;
				HttpWebResponse response = null;
				try
				{
					var request = (HttpWebRequest)WebRequest.Create(url);
					request.Method = method;
					IWebProxy proxy = WebRequest.GetSystemWebProxy();
					if (!string.IsNullOrEmpty(Credential.ID))
					{
						proxy.Credentials = new NetworkCredential(Credential.ID, Credential.Password);
					}
					request.Proxy = proxy;
					if (Accept != null)
					{
						request.Accept = Accept;
					}
					if (ContentType != null)
					{
						request.ContentType = ContentType;
					}
					if (ReqData != null)
					{
						byte[] body = Encoding.UTF8.GetBytes(ReqData);
						request.ContentLength = body.Length;
						using (Stream stream = await request.GetRequestStreamAsync())
						{
							await stream.WriteAsync(body, 0, body.Length);
						}
					}
					response = (HttpWebResponse)await request.GetResponseAsync();
				}
				catch (WebException e)
				{
					response = e.Response as HttpWebResponse;
					if (response == null)
					{
						Message = e.Message;
						return false;
					}
				}

				using (response)
				{
					Code = (int)response.StatusCode;
					Message = Code + " " + response.StatusDescription;
					using (var reader = new StreamReader(response.GetResponseStream(), GetEncoding(response.ContentType)))
					{
						ResData = await reader.ReadToEndAsync();
					}
				}
				if (Code == 407 && OnAuthorize != null && await OnAuthorize(Message, Credential))
				{
					continue;
				}
				return Code >= 200 && Code < 300;
			}
		}

		private static Encoding GetEncoding(string contentType)
		{
			foreach (string part in (contentType ?? "").Split(';'))
			{
				string p = part.Trim();
				if (p.StartsWith("charset=", StringComparison.OrdinalIgnoreCase))
				{
					try
					{
						return Encoding.GetEncoding(p.Substring(8).Trim('"', ' '));
					}
					catch (ArgumentException)
					{
						break;
					}
				}
			}
			return new UTF8Encoding(false);
		}
	}
}
