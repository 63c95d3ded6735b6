// Stand-in for the maker's networking library (com.garvilin.Common.Util.ApplicationVersion):
// the version that the P2P layer announces and lowers to a peer's.

namespace com.garvilin.Common.Util
{
	/// <summary>
	/// The application's protocol version. The program sets a subclass as Instance.
	/// </summary>
	public class ApplicationVersion
	{
		/// <summary>
		/// The version in use (3.6.1 is 361).
		/// </summary>
		protected int _version;

		public static ApplicationVersion Instance { get; set; }

		public int GetVersion()
		{
			return _version;
		}

		/// <summary>
		/// Lowers the version to a peer's (or a replay's); a higher version changes nothing.
		/// </summary>
		public virtual void AdjustVersion(int version)
		{
			if (version < _version)
			{
				_version = version;
			}
		}

		/// <summary>
		/// Whether a P2P frame carries the sender's PlayerID.
		/// </summary>
		public virtual bool P2PMessagePlayerID()
		{
			return true;
		}
	}
}
