/*
 * VersionWeatherTyping stores the active version as one integer, where 4.0.5 becomes 405, and
 * answers feature questions by comparing a version against fixed thresholds. The constructor and
 * ResetVersion set the version to CurrentVersion. AdjustVersion lets the base class change it.
 * Both paths then copy GetVersion() into VersionHelper.WTVersion so that static copy stays in
 * step. Some checks test this instance's version, and others test a version passed in, such as a
 * peer's. Static helpers map input-method ID strings to and from author signatures and localized
 * names.
 */
using System.Text;
using com.garvilin.Common.Util;
using com.garvilin.WeatherTyping.plugin.helper;
using com.garvilin.WeatherTyping.viewmodel;
using com.garvilin.Common.Security;
using com.garvilin.Common.Resource;

namespace com.garvilin.WeatherTyping.game
{
    /// <summary>
    /// バージョニングを行うクラス 
    /// </summary>
    public class VersionWeatherTyping : ApplicationVersion
    {
        /// <summary>
        /// バージョン番号(3.6.0 → 360)
        /// </summary>
        public const int CurrentVersion = 405;

        /// <summary>
        /// アプリケーションのバージョン情報を取得する。
        /// </summary>
        public static VersionWeatherTyping InstanceApp
        {
            // Uses an "as" cast, so this is null when the base Instance is null or is not a
            // VersionWeatherTyping.
            get { return Instance as VersionWeatherTyping; }
        }


        /// <summary>
        /// VersionWeatherTypingを生成する。
        /// </summary>
        public VersionWeatherTyping()
            : base()
        {
            // Runs after base() so a new instance starts at CurrentVersion and has already
            // published that value to VersionHelper.WTVersion.
            this.ResetVersion();
        }


        #region ApplicationVersion の実装
        /// <summary>
        /// バージョンを初期化する。
        /// </summary>
        public void ResetVersion()
        {
            this._version = CurrentVersion;
            // Must come after the assignment above, or VersionHelper.WTVersion would still hold
            // the previous version.
            VersionHelper.WTVersion = this.GetVersion();
        }

        /// <summary>
        /// バージョンを変更する。
        /// </summary>
        /// <param name="version">バージョン形式のバージョン番号(3.6.1 ⇒ 361)</param>
        public override void AdjustVersion(int version)
        {
            base.AdjustVersion(version);
            // Copies the value only after base.AdjustVersion has run, so VersionHelper.WTVersion
            // shows the adjusted version rather than the old one.
            VersionHelper.WTVersion = this.GetVersion();
        }

        /// <summary>
        /// バージョン番号の通知メッセージを作成する。
        /// </summary>
        /// <returns></returns>
        public string VersionMessage()
        {
            return "";
        }

        /// <summary>
        /// Returns true only when the held version is 404 or later; for example, 403 gives false
        /// and 405 gives true.
        /// </summary>
        public override bool P2PMessagePlayerID()
        {
            if (this._version < 404)
            {
                return false;
            }

            return true;
        }
        #endregion


        /// <summary>
        /// ネットワークに接続できるかを判定する。
        /// </summary>
        /// <param name="version">相手側のバージョン</param>
        /// <returns></returns>
        public bool EnableConnect(int version)
        {
            // Tests the version passed in, not this instance's, so the result depends only on the
            // other side; a peer at 403 is refused and one at 404 is accepted.
            if (version < 404)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// リプレイ機能ができるかどうかを判定する。
        /// </summary>
        /// <param name="version"></param>
        /// <returns></returns>
        public bool EnableReplay(int version)
        {
            // Also tests the argument rather than _version, with a lower threshold of 402, so 402
            // passes and 401 does not.
            if (version < 402)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 入力方式作者情報を使用できるかを判定する。
        /// </summary>
        /// <returns></returns>
        public bool EnableInputMethodAuthor()
        {
            // The threshold is 403, one below the 404 used by the shift-kana and player-name
            // checks.
            if (this._version < 403)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 入力シフトかなが使用できるかを判定する。
        /// </summary>
        /// <returns></returns>
        public bool EnableInputShiftKana()
        {
            // The cutoff is 404, so a version adjusted down to 403 turns shift kana off.
            if (this._version < 404)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 情報パネルで名前を使用できるかを判定する。
        /// </summary>
        /// <returns></returns>
        public bool NameInPlayerInfo()
        {
            if (this._version < 404)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// IMプラグインが使用できるかを判定する。
        /// </summary>
        /// <returns></returns>
        public bool IMPlugin()
        {
          // Compares against CurrentVersion rather than a fixed number, so with CurrentVersion at
          // 405 only 405 or higher passes, and raising CurrentVersion raises this threshold with
          // it.
          if (this._version < CurrentVersion)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 入力言語、作品言語が使用できるかを判定する。
        /// </summary>
        /// <returns></returns>
        public bool EnableWordLanguage()
        {
            // Shares the CurrentVersion threshold with IMPlugin, so both features turn on and off
            // together.
            if (this._version < CurrentVersion)
            {
                return false;
            }

            return true;
        }

        #region バージョニング対象外のメソッド。

        /// <summary>
        /// 入力方式IDから作者名を取得する。
        /// </summary>
        public static string InputMethodAuthorFromID(string id)
        {
            string ret = "";

            // Matching is exact and case-sensitive, braces included, so an uppercase or unbraced
            // form of a listed ID falls to default, and so does null.
            switch (id)
            {
                // All five listed IDs map to the same signature, KnownSignature.GarvilinSystem.
                case "{64949535-e4f4-4d31-bf5a-0fc69d2dd58c}":
                    ret = KnownSignature.GarvilinSystem;
                    break;
                case "{9e11dff2-01b3-49a6-8d8c-869a332d2f86}":
                    ret = KnownSignature.GarvilinSystem;
                    break;
                case "{a2cf458f-9eec-48ff-817c-5ebc536bc801}":
                    ret = KnownSignature.GarvilinSystem;
                    break;
                case "{17baa672-8716-4150-a2a0-c68a08b50f39}":
                    ret = KnownSignature.GarvilinSystem;
                    break;
                case "{85420b59-1d4b-4525-a68c-559042c55158}":
                    ret = KnownSignature.GarvilinSystem;
                    break;
                //ここから下は複数の入力方式が共存する時は足せません。

                default:
                    // Any unlisted ID gives an empty author instead of null.
                    ret = "";
                    break;
            }

            return ret;
        }

        /// <summary>
        /// 入力方式IDから名称を取得する
        /// </summary>
        public static string InputMethodNameFromID(string id)
        {
            string ret = "";

            // Uses the same five IDs as InputMethodAuthorFromID, so an ID that gets an author here
            // also gets a localized name.
            switch (id)
            {
                case "{64949535-e4f4-4d31-bf5a-0fc69d2dd58c}":
                    ret = ResourceManager.Instance.GetString("InputMethodQwerty");
                    break;
                case "{9e11dff2-01b3-49a6-8d8c-869a332d2f86}":
                    ret = ResourceManager.Instance.GetString("InputMethodJISKana");
                    break;
                case "{a2cf458f-9eec-48ff-817c-5ebc536bc801}":
                    ret = ResourceManager.Instance.GetString("InputMethodNICOLA");
                    break;
                case "{17baa672-8716-4150-a2a0-c68a08b50f39}":
                    ret = ResourceManager.Instance.GetString("InputMethod50");
                    break;
                case "{85420b59-1d4b-4525-a68c-559042c55158}":
                    ret = ResourceManager.Instance.GetString("InputMethodDvorak");
                    break;
                //ここから下は複数の入力方式が共存する時は足せません。

                default:
                    // Unlisted IDs return the localized "InputMethodUnknown" text rather than an
                    // empty string.
                    ret = ResourceManager.Instance.GetString("InputMethodUnknown");
                    break;
            }
            return ret;
        }

        /// <summary>
        /// 入力方式作者と名称から入力方式IDを得る。
        /// </summary>
        public static string InputMethodIDFromAuthorName(string author, string name)
        {
            // Unless the author equals KnownSignature.GarvilinSystem, the result stays an empty
            // string whatever the name is.
            string ret = "";

            //最初は作者で判定。
            if (author == KnownSignature.GarvilinSystem)
            {
                //標準の入力方式は作者と名称だけで判定可能。
                if (name == ResourceManager.Instance.GetString("InputMethodQwerty"))
                {
                    ret = "{64949535-e4f4-4d31-bf5a-0fc69d2dd58c}";
                }
                else if (name == ResourceManager.Instance.GetString("InputMethodJISKana"))
                {
                    ret = "{9e11dff2-01b3-49a6-8d8c-869a332d2f86}";
                }
                else if (name == ResourceManager.Instance.GetString("InputMethodNICOLA"))
                {
                    ret = "{a2cf458f-9eec-48ff-817c-5ebc536bc801}";
                }
                else if (name == ResourceManager.Instance.GetString("InputMethod50"))
                {
                    ret = "{17baa672-8716-4150-a2a0-c68a08b50f39}";
                }
                else if (name == ResourceManager.Instance.GetString("InputMethodDvorak"))
                {
                    ret = "{85420b59-1d4b-4525-a68c-559042c55158}";
                }
                else if (name == ResourceManager.Instance.GetString("InputMethodAndroid"))
                {
                    // The Android and iOS IDs exist only in this reverse lookup; passing them to
                    // InputMethodNameFromID gives the unknown name, and passing them to
                    // InputMethodAuthorFromID gives an empty author.
                    ret = "{b8959d9b-52cb-4bb6-85cf-81d286077458}";
                }
                else if (name == ResourceManager.Instance.GetString("InputMethodIOS"))
                {
                    ret = "{cfc519c0-8e6f-46de-9628-ad01ba82ac51}";
                }
                else
                {
                    // A known author with an unrecognized name also yields an empty string.
                    ret = "";
                }
            }
            //ここから下は複数の入力方式が共存する時は足せません。

            return ret;
        }

        #endregion
    }
    #region マウス操作リスナー

    /// <summary>
    /// Defines a single-method callback that receives a CommandItem.Kind and returns a bool.
    /// </summary>
    public interface ITouchListener
    {
        bool OnTouch(CommandItem.Kind item);
    }
    #endregion
}
