// Stands in for the maker's library (CommonWPF, com.garvilin.Common.Net.HTTP): the proxy credential
// that HTTP sends and that the program's proxy dialog fills in.
using System.Security;

namespace com.garvilin.Common.Net.HTTP
{
	public class CredentialInformation
	{
		/// <summary>
		/// Proxy user name. Empty means no credential is sent.
		/// </summary>
		public string ID { get; set; } = "";

		public SecureString Password { get; set; } = new SecureString();
	}
}
