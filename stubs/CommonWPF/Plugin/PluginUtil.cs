// Stand-in for the maker's library (CommonWPF): the helper that the host creates inside the plug-in sandbox.
using System;
using System.Runtime.Remoting.Lifetime;
using System.Security;
using System.Security.Permissions;

// Plug-ins run with partial trust in the sandbox and implement IPlugin of this (fully trusted) assembly.
[assembly: AllowPartiallyTrustedCallers]
[assembly: SecurityRules(SecurityRuleSet.Level1)]

namespace com.garvilin.Common.Plugin
{
	/// <summary>
	/// サンドボックス内で動く補助
	/// </summary>
	public class PluginUtil : MarshalByRefObject
	{
		/// <summary>
		/// サンドボックスの初期化。プラグインのオブジェクトはアプリケーションが終わるまで使うので、
		/// リースの期限をなくす（既定では 5 分使わないと切断される）
		/// </summary>
		public void Initialize()
		{
			new SecurityPermission(SecurityPermissionFlag.RemotingConfiguration).Assert();
			LifetimeServices.LeaseTime = TimeSpan.Zero;
		}

		public override object InitializeLifetimeService()
		{
			return null;
		}
	}
}
