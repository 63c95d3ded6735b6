// Stand-in for the maker's library (CommonWPF): RSA (SHA-256) signatures of content.
using System;
using System.Security.Cryptography;

namespace com.garvilin.Common.Security
{
	/// <summary>
	/// 署名と検証。秘密鍵付きの鍵なら署名でき、公開鍵だけなら検証だけできる
	/// </summary>
	public class Signature
	{
		private readonly string _keyXml;

		/// <param name="keyXml">RSA 鍵（RSAKeyValue の XML）</param>
		public Signature(string keyXml)
		{
			_keyXml = keyXml;
		}

		/// <summary>
		/// 署名（BASE64）
		/// </summary>
		public string Sign(byte[] data)
		{
			using (var rsa = CreateRsa())
			{
				return Convert.ToBase64String(rsa.SignData(data, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
			}
		}

		public bool Verify(byte[] data, string signature)
		{
			if (data == null || string.IsNullOrEmpty(signature))
			{
				return false;
			}
			try
			{
				using (var rsa = CreateRsa())
				{
					return rsa.VerifyData(data, Convert.FromBase64String(signature), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
				}
			}
			catch (FormatException)
			{
				return false;
			}
			catch (CryptographicException)
			{
				return false;
			}
		}

		private RSA CreateRsa()
		{
			var rsa = new RSACryptoServiceProvider();
			rsa.FromXmlString(_keyXml);
			return rsa;
		}
	}

	/// <summary>
	/// 既知の作者の公開鍵
	/// </summary>
	public static class KnownSignature
	{
		public const string GarvilinSystem = "Garvilin System";

		private const string GarvilinSystemKey = "<RSAKeyValue><Modulus>xsK6G3PLj+LgILPOxQl6tQLFK8M5qjMc81jlo+UlDsglNHu2urzd/5N1iDhPgcsQGAw2hffxiOcvkUq/wP2XCaDHbHOhwA+0ufLf1DNaPDn03VFZ1oiYdUnNgC5500cna/uVTI+4TsNu2QlJJDdLfvJ56cXg3tyUC9IyhDi0XJd4k/24Zpw31kL643+Ed5acnAj/scO88oVyM/QVLuQVnjWOD+lqgD8TA9EwK7cMFPHy2O+jtjFQumXW4Ryg6Vo0XpaT0EnZd/kurb+fDX++eeReN4Ji2zQ5z3j7YTB6UEhkeUZeSU4J3zTCio0FJrDkVAmteJGhNISnTBXGbnfWbw==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";

		/// <summary>
		/// 作者の公開鍵。知らない作者なら null
		/// </summary>
		public static Signature GetPublicKey(string author)
		{
			if (author == GarvilinSystem)
			{
				return new Signature(GarvilinSystemKey);
			}
			return null;
		}
	}
}
