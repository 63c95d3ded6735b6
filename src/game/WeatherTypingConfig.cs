/*
 * Holds the game's application-wide settings in one shared instance, with limits and defaults set
 * in the constructor. ReadConfig loads the UTF-8 XML settings file through the Config base getters
 * and falls back to defaults for anything absent. It resolves the player's and the CPU's input
 * methods, keyboards and per-method customizations, and registers window layout defaults before
 * SizeManager reads its own values. WriteConfig pushes the current values back through the Config
 * setters and rewrites the same file. Player name and color each keep a stored value plus an
 * optional in-progress edit, and setting Language switches the culture of the resource sets and
 * rebuilds the pages.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using com.garvilin.Common.IO;
using com.garvilin.Common.Log;
using com.garvilin.Common.Primitive;
using com.garvilin.Common.Resource;
using com.garvilin.Common.Security;
using com.garvilin.Common.UI;
using com.garvilin.Common.Util;
using com.garvilin.WeatherTyping.model;
using com.garvilin.WeatherTyping.model.input;
using com.garvilin.WeatherTyping.plugin.input;
using com.garvilin.WeatherTyping.view;

namespace com.garvilin.WeatherTyping.game
{
  public class WeatherTypingConfig : Config
  {
    public static WeatherTypingConfig Instance { get; private set; }

    /// <summary>
    /// Runs the instance constructor once, on first use of the class; that constructor casts
    /// System.Windows.Application.Current to App and reads its Parameters, so the first access
    /// needs a running App.
    /// </summary>
    static WeatherTypingConfig()
    {
      Instance = new WeatherTypingConfig();
    }

    /// <summary>
    /// 公式サイトURL
    /// </summary>
    public const String GarvilinURL = "http://garvilin.example/";

    /// <summary>
    /// ウィンドウのサイズを管理する
    /// </summary>
    public WindowSizeManager SizeManager { get; private set; }

    /// <summary>
    /// プレイヤーの最大数
    /// </summary>
    public int MaxPlayer = 8;

    /// <summary>
    /// プレイヤー名の最大文字数
    /// </summary>
    public int PlayerNameMax { get; private set; }

    /// <summary>
    /// プレイヤーパスワードの最大文字数
    /// </summary>
    public int PlayerPasswordMax { get; private set; }

    /// <summary>
    /// プレイヤーのリンクの最大文字数
    /// </summary>
    public int PlayerLinkMax { get; private set; }

    /// <summary>
    /// ゲーム名の最大文字数
    /// </summary>
    public int GameNameMax { get; private set; }

    /// <summary>
    /// ゲームキーの最大桁数
    /// </summary>
    public int GameKeyMax { get; private set; }

    /// <summary>
    /// 一言の最大文字数
    /// </summary>
    public int SayMax { get; private set; }

    /// <summary>
    /// 注釈の最大文字数
    /// </summary>
    public int CommentMax { get; private set; }

    /// <summary>
    /// 作者の最大文字数
    /// </summary>
    public int AuthorMax { get; private set; }

    /// <summary>
    /// 単語帳の名前の最大文字数
    /// </summary>
    public int WordNameMax { get; private set; }

    /// <summary>
    /// 単語の最大文字数
    /// </summary>
    public int WordMax { get; private set; }

    /// <summary>
    /// 単語の最小数
    /// </summary>
    public int WordsMin { get; private set; }

    /// <summary>
    /// 単語の最大数
    /// </summary>
    public int WordsMax { get; private set; }

    /// <summary>
    /// 検索キーワードの最大数
    /// </summary>
    public int KeywordMax { get; private set; }

    /// <summary>
    /// プレイヤー状態の最大文字数
    /// </summary>
    public int PlayerStatusMax { get; private set; }

    /// <summary>
    /// データベースのプレイヤー名（元にもどす用）
    /// </summary>
    private String _playerName;

    /// <summary>
    /// プレイヤー名
    /// </summary>
    public String PlayerName
    {
      // Returns the in-progress edit while one exists, otherwise the stored value, so anything
      // bound to PlayerName shows the edited text during editing.
      get
      {
        return PlayerNameTmp ?? _playerName;
      }
      // While an edit is active (PlayerNameTmp is not null) writes go to the edit and the stored
      // value stays intact, so setting PlayerNameTmp back to null restores it; WriteConfig saves
      // only the stored value.
      set
      {
        if (PlayerNameTmp == null)
        {
          _playerName = value;
        }
        else
        {
          PlayerNameTmp = value;
        }
      }
    }

    /// <summary>
    /// 入力中のプレイヤー名
    /// </summary>
    public String PlayerNameTmp { get; set; }

    /// <summary>
    /// プレイヤーパスワード
    /// </summary>
    public String PlayerPassword { get; set; }

    /// <summary>
    /// プレイヤーパスワード確認
    /// </summary>
    public String PlayerPasswordConfirm { get; set; }

    /// <summary>
    /// デフォルトのプレイヤー色
    /// </summary>
    public List<Color> DefaultColors { get; set; }

    /// <summary>
    /// データベースのプレイヤー色（元にもどす用）
    /// </summary>
    private Color _playerColor;

    /// <summary>
    /// プレイヤー色
    /// </summary>
    public Color PlayerColor
    {
      // Same scheme as PlayerName: the edit wins when it is not null.
      get
      {
        return PlayerColorTmp ?? _playerColor;
      }
      // Writes reach _playerColor only when no edit is active; otherwise they replace
      // PlayerColorTmp.
      set
      {
        if (PlayerColorTmp == null)
        {
          _playerColor = value;
        }
        else
        {
          PlayerColorTmp = value;
        }
      }
    }

    /// <summary>
    /// 入力中のプレイヤー色
    /// </summary>
    public Color PlayerColorTmp { get; set; }

    /// <summary>
    /// プレイヤーリンク
    /// </summary>
    public String PlayerLink { get; set; }

    /// <summary>
    /// 接続方法
    /// </summary>
    public String ConnectMethod { get; set; }

    /// <summary>
    /// Proxy鍵
    /// </summary>
    public String ProxyID { get; set; }

    /// <summary>
    /// Proxyパスワード
    /// </summary>
    public String ProxyPassword { get; set; }

    /// <summary>
    /// 言語設定用カルチャ情報
    /// </summary>
    public CultureInfo _language;

    /// <summary>
    /// 言語設定
    /// </summary>
    public String Language
    {
      // Maps the two cultures the setter can produce to their localized labels; any other culture,
      // which can only come from assigning the public _language field directly, is returned by its
      // culture name.
      get
      {
        if (_language.Name == "ja-JP")
        {
          return ResourceManager.Instance.GetString("PreferenceLanguageJapanese");
        }
        if (_language.Name == "en-US")
        {
          return ResourceManager.Instance.GetString("PreferenceLanguageEnglish");
        }
        return _language.Name;
      }
      set
      {
        // The value is compared with the localized labels, not culture codes. A string matching
        // neither label keeps the current culture, or takes the OS UI culture's language when none
        // is set yet, but pages and resources are still refreshed.
        if (value == ResourceManager.Instance.GetString("PreferenceLanguageJapanese"))
        {
          // The CultureInfo is recreated only when the culture changes, so choosing the current
          // language again keeps the same object.
          if (_language == null || _language.Name != "ja-JP")
          {
            _language = new CultureInfo("ja-JP");
          }
        }
        else if (value == ResourceManager.Instance.GetString("PreferenceLanguageEnglish"))
        {
          if (_language == null || _language.Name != "en-US")
          {
            _language = new CultureInfo("en-US");
          }
        }
        else if (_language == null)
        {
          // Taken only on the first assignment of an unrecognized label; the OS UI culture must be
          // exactly ja-JP to select Japanese, so a culture named ja or en-GB both give en-US.
          _language = new CultureInfo(CultureInfo.CurrentUICulture.Name == "ja-JP" ? "ja-JP" : "en-US");
        }

        // Pages are rebuilt on every assignment, even when the culture did not change.
        PageCount.Reconstruct();
        PageEditRule.Reconstruct();
        PagePreference.Reconstruct();
        PageRanking.Reconstruct();
        PageRankingLocal.Reconstruct();
        PageRankingWeb.Reconstruct();
        PageTitle.Reconstruct();
        PageWaitWord.Reconstruct();

        //全リソースに言語を設定する。

        Common.Properties.Resources.Culture = _language;

        // Both resource sets and the shared ResourceManager get the same culture, so later
        // GetString calls, including the language labels compared in this setter, follow the new
        // language.
        WeatherTyping.Properties.Resources.Culture = _language;

        ResourceManager.Instance.SetLanguage(_language);

      }
    }

    /// <summary>
    /// デフォルトの単語帳
    /// </summary>
    public String DefaultWord
    {
      // Depends on Language, so it must be read only after Language has been set; every language
      // other than Japanese selects the English word book.
      get
      {
        if (Language == ResourceManager.Instance.GetString("PreferenceLanguageJapanese"))
        {
          return "word4jp.xml";
        }
        return "word1en.xml";
      }
    }

    /// <summary>
    /// 自分のリプレイを作る（データベースに保存する）
    /// </summary>
    public bool ReplayLocal { get; set; }

    /// <summary>
    /// CPUスピード（秒のN分の1）
    /// </summary>
    public int CPUSpeed { get; set; }

    /// <summary>
    /// 単語帳
    /// </summary>
    public String WordName { get; set; }

    /// <summary>
    /// ルール（読み取り専用）
    /// </summary>
    public Rule Rule { get; private set; }

    /// <summary>
    /// ルール（編集中）
    /// </summary>
    public Rule RuleTmp { get; private set; }

    /// <summary>
    /// ランキングの件数
    /// </summary>
    public int RankCount { get; private set; }

    /// <summary>
    /// ハンデキャップ
    /// </summary>
    public double Handicap { get; private set; }

    /// <summary>
    /// 自分の入力方式
    /// </summary>
    public InputMethod UserInputMethod { get; set; }

    /// <summary>
    /// 自分の入力方式のキーカスタム情報
    /// </summary>
    public Dictionary<InputMethod, IKeyCustom> UserKeyCustom { get; set; }

    /// <summary>
    /// 自分の入力方式の配置カスタム情報
    /// </summary>
    public Dictionary<InputMethod, IInputCustom> UserInputCustom { get; set; }

    /// <summary>
    /// 自分の入力方式向け配列項目
    /// </summary>
    public Dictionary<InputMethod, InputKeyboardImpl> UserKeyboard { get; set; }

    /// <summary>
    /// CPUの入力方式
    /// </summary>
    public InputMethod CPUInputMethod { get; set; }

    /// <summary>
    /// CPUの入力方式のキーカスタム情報
    /// </summary>
    public Dictionary<InputMethod, IKeyCustom> CPUKeyCustom { get; set; }

    /// <summary>
    /// CPUの入力方式の配置カスタム情報
    /// </summary>
    public Dictionary<InputMethod, IInputCustom> CPUInputCustom { get; set; }

    /// <summary>
    /// CPUの入力方式向け配列項目
    /// </summary>
    public Dictionary<InputMethod, InputKeyboardImpl> CPUKeyboard { get; set; }

    /// <summary>
    /// 自分の入力方式とCPUの入力方式を同じにする
    /// </summary>
    public bool CPUSameInputMethod { get; set; }

    /// <summary>
    /// 文字のサイズをアップする
    /// </summary>
    public void ZoomUp()
    {
      // The limit is checked before the step, so the rate can end just past it, for example 2.95
      // becomes 3.05.
      if (FontSize.Instance.FontRate < 3.0)
      {
        FontSize.Instance.FontRate += 0.1;
      }
    }

    /// <summary>
    /// 文字のサイズをダウンする
    /// </summary>
    public void ZoomDown()
    {
      // Mirrors ZoomUp: a rate of 0.55 passes the check and becomes 0.45.
      if (FontSize.Instance.FontRate > 0.5)
      {
        FontSize.Instance.FontRate -= 0.1;
      }
    }

    /// <summary>
    /// ウィンドウのX座標
    /// </summary>
    public int WindowX { get; private set; }

    /// <summary>
    /// ウィンドウのY座標
    /// </summary>
    public int WindowY { get; private set; }

    /// <summary>
    /// ウィンドウの幅
    /// </summary>
    public int WindowWidth { get; private set; }

    /// <summary>
    /// ウィンドウの高さ
    /// </summary>
    public int WindowHeight { get; private set; }

    /// <summary>
    /// 配列をゲーム画面に表示
    /// </summary>
    public bool IsDisplayKeyArray { get; set; }

    /// <summary>
    /// 配列表示のX座標
    /// </summary>
    public int KeyArrayX { get; set; }

    /// <summary>
    /// 配列表示のY座標
    /// </summary>
    public int KeyArrayY { get; set; }

    /// <summary>
    /// 段位ヘルプをゲーム画面に表示
    /// </summary>
    public bool IsDisplayRankHelp { get; set; }

    /// <summary>
    /// サウンドが有効か
    /// </summary>
    public bool IsSound { get; private set; }

    /// <summary>
    /// サーバにリプレイを記録する
    /// </summary>
    public bool IsSaveReplay { get; private set; }

    /// <summary>
    /// シングルプレイの記録を取る
    /// </summary>
    public bool IsRecordSingle { get; private set; }

    /// <summary>
    /// マルチプレイの記録を取る
    /// </summary>
    public bool IsRecordMulti { get; private set; }

    public WeatherTypingConfig()
    {
      // DevMode is tested by key presence only and its value is ignored; both factory flags are
      // set before the factories' Init calls at the end of the constructor.
      if ((System.Windows.Application.Current as App).Parameters.ContainsKey("DevMode"))
      {
        InputKeyboardFactory.IsDevMode = true;
        InputMethodFactory.IsDevMode = true;
      }

      PlayerNameMax = 12;
      PlayerPasswordMax = 8;
      PlayerLinkMax = 255;
      GameKeyMax = 4;
      GameNameMax = 64;
      SayMax = 255;
      PlayerStatusMax = 12;
      KeywordMax = 20;
      WordsMax = 10000;
      WordsMin = 1;
      CommentMax = 50;
      AuthorMax = 50;
      WordNameMax = 50;
      WordMax = 50;

      // These assignments pass through the PlayerName and PlayerColor setters and reach the stored
      // fields, because the edit values are still null at this point.
      PlayerName = String.Empty;
      PlayerNameTmp = null;
      PlayerPassword = String.Empty;
      PlayerPasswordConfirm = String.Empty;
      PlayerColor = null;
      PlayerColorTmp = null;
      PlayerLink = String.Empty;

      // Five preset colors; ReadConfig uses the first one as the player's color when none is
      // stored.
      DefaultColors = new List<Color>();
      DefaultColors.Add(new Color(245, 98, 5));
      DefaultColors.Add(new Color(84, 230, 114));
      DefaultColors.Add(new Color(195, 251, 13));
      DefaultColors.Add(new Color(67, 179, 228));
      DefaultColors.Add(new Color(224, 57, 210));

      ProxyID = "";
      ProxyPassword = "";
      // Goes through the Language setter, which leaves _language non-null whatever the label,
      // rebuilds the pages and sets the resource cultures, so _language.Name is usable once
      // ReadConfig runs.
      Language = "";

      ReplayLocal = false;
      CPUSpeed = 0;
      WordName = "";
      // Rule and RuleTmp are separate objects; ReadConfig and WriteConfig load and save only Rule.
      Rule = new Rule();
      RuleTmp = new Rule();
      RankCount = 0;
      Handicap = 0;

      // Stays null until ReadConfig resolves it; WriteConfig reads UserInputMethod.ID, so
      // ReadConfig must run first.
      UserInputMethod = null;
      UserKeyCustom = new Dictionary<InputMethod, IKeyCustom>();
      UserInputCustom = new Dictionary<InputMethod, IInputCustom>();
      UserKeyboard = new Dictionary<InputMethod, InputKeyboardImpl>();

      // Stays null whenever the CPU shares the player's method, because ReadConfig only assigns it
      // when CPUSameInputMethod is false and a CPU method is stored.
      CPUInputMethod = null;
      CPUKeyCustom = new Dictionary<InputMethod, IKeyCustom>();
      CPUInputCustom = new Dictionary<InputMethod, IInputCustom>();
      CPUKeyboard = new Dictionary<InputMethod, InputKeyboardImpl>();
      CPUSameInputMethod = true;

      WindowX = 0;
      WindowY = 0;
      WindowWidth = 0;
      WindowHeight = 0;
      IsDisplayKeyArray = false;
      IsDisplayRankHelp = false;
      KeyArrayX = 0;
      KeyArrayY = 0;
      IsSound = false;
      IsSaveReplay = false;
      IsRecordSingle = false;
      IsRecordMulti = false;

      // The input method and keyboard lists these calls prepare are the ones ReadConfig searches
      // and loads.
      InputKeyboardFactory.Init();
      InputMethodFactory.Init();

      SizeManager = new WindowSizeManager(this, "UI");
    }

    /// <summary>
    /// Call once after construction: it adds layout defaults to the SizeManager lists, so a second
    /// call would add them again.
    /// </summary>
    public void ReadConfig()
    {
      ConfigReaderXML reader = new ConfigReaderXML();

      try
      {
        // The file is the localized ConfigFile name under the write path, read as UTF-8; a missing
        // file is ignored silently, and every value below then takes its default.
        using (StreamReader input = new StreamReader(
          PathManager.GetWritePath() + "\\" + ResourceManager.Instance.GetString("ConfigFile"),
          Encoding.GetEncoding("UTF-8")))
        {
          reader.Read(this, input);
        }
      }
      catch (FileNotFoundException)
      {
      }
      catch (Exception e)
      {
        // Any other read failure is logged twice, first the message and then the full exception,
        // and loading continues with the defaults below.
        LogWriter.Instance.Out("WeatherTypingConfig:ReadConfig:" + e.Message, LogWriter.LogLevel.FatalError);
        LogWriter.Instance.Out(e.ToString(), LogWriter.LogLevel.FatalError);
      }

      Random rnd = new Random();

      // A missing name gets the localized default name plus a random number from 0 to 9999, for
      // example the label followed by 4821.
      PlayerName = GetString("Setting", "PlayerName", ResourceManager.Instance.GetString("ConfigPlayerNameDefault") + rnd.Next(10000));
      PlayerPassword = GetPassword("Setting", "PlayerPassword", "");
      // The color is rebuilt from its string form; the default is the first preset's ToString, so
      // Color must parse the text it produces.
      PlayerColor = new Color(GetString("Setting", "PlayerColor", DefaultColors[0].ToString()));
      PlayerLink = GetString("Setting", "PlayerLink", "");
      ConnectMethod = GetString("Setting", "ConnectMethod", "Guide");
      ProxyID = GetString("Setting", "ProxyID", "");

      String lang = "";

      //現在のカルチャがjaなら日本語を設定する
      if (CultureInfo.CurrentUICulture.Name == "ja-JP")
      {
        lang = ResourceManager.Instance.GetString("PreferenceLanguageJapanese");
      }
      else
      {
        lang = ResourceManager.Instance.GetString("PreferenceLanguageEnglish");
      }

      // Language must be set before WordName and the input method fallbacks below, because
      // DefaultWord and _language.Name depend on it; the stored value is a localized label,
      // defaulting to the one for the OS UI culture.
      Language = GetString("Setting", "Language", lang);
      ReplayLocal = GetBool("Game", "ReplayLocal", false);
      CPUSpeed = GetInt("Game", "CPUSpeed", 300);
      WordName = GetString("Game", "WordName", DefaultWord);
      Rule.Words = GetInt("Game", "WordCount", 30);
      // Stored 0 means TotalPoint and any other number means Word; WriteConfig stores only 0 or 1.
      Rule.WinAll = (GetInt("Game", "WinAll", 0) == 0 ? Rule.WinAllType.TotalPoint : Rule.WinAllType.Word);
      RankCount = GetInt("Game", "RankCount", 1000);

      CPUSameInputMethod = GetBool("Game", "SameInputMethodCPU", true);

      String inputMethodAuthor = "";
      String inputMethodName = "";
      int inputMethodVersion = 2;

      // The stored ID is split on colons as author:name with an optional version; with fewer than
      // two parts the author and name stay empty and nothing matches, and a missing version means
      // 2, so A:B searches for author A, name B, version 2.
      String[] inputMethod = GetString("Game", "InputMethod", "").Split(':');
      if (inputMethod.Count() > 1)
      {
        inputMethodAuthor = inputMethod[0];
        inputMethodName = inputMethod[1];

        if (inputMethod.Count() > 2)
        {
          inputMethodVersion = int.Parse(inputMethod[2]);
        }
      }

      //JPとENを振り分ける
      if (inputMethodAuthor == KnownSignature.GarvilinSystem && inputMethodName == "Qwerty")
      {
        // The built-in Qwerty and Dvorak names without a suffix are read as the Japanese variants,
        // keeping the parsed version.
        inputMethodName = "QwertyJP";
      }
      if (inputMethodAuthor == KnownSignature.GarvilinSystem && inputMethodName == "Dvorak")
      {
        inputMethodName = "DvorakJP";
      }

      // プレイヤーの入力方式を選択する
      var matchingInputMethods = InputMethodFactory.InputMethods.Where(x => (x.Author == inputMethodAuthor && x.Name == inputMethodName && x.Version == inputMethodVersion));
      // Without an exact author, name and version match, the player falls back to built-in Qwerty
      // version 1: the English variant for an en-US culture, the Japanese one otherwise.
      if (matchingInputMethods.Count() == 0)
      {
        if (_language.Name == "en-US")
          UserInputMethod = InputMethodFactory.Find(KnownSignature.GarvilinSystem, "QwertyEN", 1);
        else
          UserInputMethod = InputMethodFactory.Find(KnownSignature.GarvilinSystem, "QwertyJP", 1);
      }
      else
        UserInputMethod = matchingInputMethods.First();

      // CPUの入力方式を選択する
      String inputMethodCPU = GetString("Game", "InputMethodCPU", "");
      // Parsed with the same format, defaults and fallback as the player's method, but only when
      // the CPU uses its own method and one is stored.
      if (!CPUSameInputMethod && !inputMethodCPU.Equals(String.Empty))
      {
        String inputMethodCPUAuthor = "";
        String inputMethodCPUName = "";
        int inputMethodCPUVersion = 2;
        String[] inputMethodCPUArray = inputMethodCPU.Split(':');
        if (inputMethodCPUArray.Count() > 1)
        {
          inputMethodCPUAuthor = inputMethodCPUArray[0];
          inputMethodCPUName = inputMethodCPUArray[1];
          if (inputMethodCPUArray.Count() > 2)
          {
            inputMethodCPUVersion = int.Parse(inputMethodCPUArray[2]);
          }
        }

        var matchingCPUInputMethods = InputMethodFactory.InputMethods.Where(x => (x.Author == inputMethodCPUAuthor && x.Name == inputMethodCPUName && x.Version == inputMethodCPUVersion));
        if (matchingCPUInputMethods.Count() == 0)
        {
          if (_language.Name == "en-US")
            CPUInputMethod = InputMethodFactory.Find(KnownSignature.GarvilinSystem, "QwertyEN", 1);
          else
            CPUInputMethod = InputMethodFactory.Find(KnownSignature.GarvilinSystem, "QwertyJP", 1);
        }
        else
          CPUInputMethod = matchingCPUInputMethods.First();
      }

      // Each loaded method gets the player's key and layout customizations from stored Base64
      // data, a player keyboard, and default CPU customizations; a method that fails to load, or
      // whose player customization objects are not MarshalByRefObject, gets no entries in any of
      // the six dictionaries, and WriteConfig then skips it.
      foreach (InputMethod im in InputMethodFactory.InputMethods)
      {
        InputMethodFactory.LoadContent(im);
        // 読み込めなかった入力方式（モジュールなし、署名エラー）はフィルタがないので設定しない
        if (!im.IsLoaded)
        {
          continue;
        }

        //
        // ユーザが選択済みの場合は、自分の入力方式と配列を設定
        //
        IKeyCustom keyCustom = im.KeyFilter.CreateKeyCustom();
        IInputCustom inputCustom = im.InputFilter.CreateInputCustom();
        if (!(keyCustom is MarshalByRefObject) || !(inputCustom is MarshalByRefObject))
        {
          LogWriter.Instance.Out("Application: Plugin custom is not MarshalByRefObject[" + im.Author + "," + im.Name + "," + im.Version + "]", LogWriter.LogLevel.FatalError);
        }
        else
        {
          //
          // 古い形式のオプションファイルをコンバートする
          //
          String oldKeyCustom = GetString("Game", im.Author + ":" + im.Name, null);
          String oldInputCustom = GetString("Game", im.Author + ":" + im.Name + "_Input", null);
          // The legacy keys are removed as soon as they are read, so their data survives only
          // where it is carried into the ID-based keys that WriteConfig sets.
          if (oldKeyCustom != null)
          {
            Remove("Game", im.Author + ":" + im.Name);
          }
          if (oldInputCustom != null)
          {
            Remove("Game", im.Author + ":" + im.Name + "_Input");
          }

          //
          // キー押下のカスタム情報を取得
          //
          String custom = GetString("Game", im.ID + "_Key", "");

          // Old key data is carried over only for NICOLA and only when no ID-based value is
          // stored; old layout data below is carried over for every method.
          if (string.IsNullOrEmpty(custom) && oldKeyCustom != null && im.Name == "NICOLA")
          {
            custom = oldKeyCustom;
          }

          byte[] customData = Convert.FromBase64String(custom);

          new KeyCustomReader().Read(im.KeyFilter, keyCustom, customData);

          //
          // 配置のカスタム情報を取得
          //
          String inputCustomText = GetString("Game", im.ID + "_Input", "");
          if (string.IsNullOrEmpty(inputCustomText) && oldInputCustom != null)
          {
            inputCustomText = oldInputCustom;
          }

          byte[] inputCustomData = Convert.FromBase64String(inputCustomText);
          new InputCustomReader().Read(inputCustom, inputCustomData);

          // Both entries are added together, and WriteConfig relies on that when it indexes
          // UserInputCustom for every key in UserKeyCustom.
          UserKeyCustom[im] = keyCustom;
          UserInputCustom[im] = inputCustom;

          //
          // プレイヤー用の配列を取得
          //
          String keyboardAuthor = "";
          String keyboardName = "";
          int keyboardVersion = 1;

          String[] keyboard = GetString("Game", im.ID + "_Keyboard", "").Split(':');
          // The keyboard ID must have exactly three colon-separated parts, author:name:version;
          // anything else leaves the author and name empty unless a legacy value below supplies
          // them.
          if (keyboard.Length == 3)
          {
            keyboardAuthor = keyboard[0];
            keyboardName = keyboard[1];
            keyboardVersion = int.Parse(keyboard[2]);
          }
          else
          {
            if (oldKeyCustom != null)
            {
              if (im.Name == "QwertyJP" || im.Name == "DvorakJP" || im.Name == "QwertyEN" || im.Name == "DvorakEN")
              {
                // For the four built-in Qwerty and Dvorak methods, two specific legacy key values
                // select the built-in 106 or 101 layout; any other legacy value selects nothing.
                if (oldKeyCustom == "AA==")
                {
                  keyboardAuthor = KnownSignature.GarvilinSystem;
                  keyboardName = "106 キーボード";
                  keyboardVersion = 1;
                }
                if (oldKeyCustom == "AQ==")
                {
                  keyboardAuthor = KnownSignature.GarvilinSystem;
                  keyboardName = "101 Keyboard";
                  keyboardVersion = 1;
                }
              }
            }
          }

          UserKeyboard[im] = InputKeyboardFactory.Find(keyboardAuthor, keyboardName, keyboardVersion);
          // Fallback order: the stored keyboard, then for ja-JP the built-in layout under the
          // localized KB106 name, then the first keyboard the method's input filter supports.
          if (UserKeyboard[im] == null && _language.Name == "ja-JP")
          {
            // 日本語ならば106キーをデフォルトにする
            UserKeyboard[im] = InputKeyboardFactory.Find(KnownSignature.GarvilinSystem, ResourceManager.Instance.GetString("KB106"), 1);
          }
          if (UserKeyboard[im] == null)
          {
            InputKeyboard keyboardPlugin = im.InputFilter.SupportedKeyboard.First();
            UserKeyboard[im] = InputKeyboardFactory.Find(keyboardPlugin.Author, keyboardPlugin.Name, keyboardPlugin.Version);
          }

          //
          // CPU用の入力方式
          //
          CPUKeyCustom[im] = im.KeyFilter.CreateKeyCustom();
          // CPU customizations are always fresh defaults, never read from the settings, and
          // WriteConfig does not save them.
          CPUInputCustom[im] = im.InputFilter.CreateInputCustom();
          if (!(CPUKeyCustom[im] is MarshalByRefObject) || !(CPUInputCustom[im] is MarshalByRefObject))
          {
            // On failure both CPU entries are set to null rather than removed, so the keys exist
            // with null values, and CPUKeyboard gets no entry for this method.
            CPUKeyCustom[im] = null;
            CPUInputCustom[im] = null;
            LogWriter.Instance.Out("Application: Plugin custom is not MarshalByRefObject[" + im.Author + "," + im.Name + "," + im.Version + "]", LogWriter.LogLevel.FatalError);

          }
          else
          {
            // The CPU always uses the first keyboard the method supports, whatever keyboard the
            // player chose.
            CPUKeyboard[im] = InputKeyboardFactory.Find(
              im.InputFilter.SupportedKeyboard[0].Author,
              im.InputFilter.SupportedKeyboard[0].Name,
              im.InputFilter.SupportedKeyboard[0].Version);
          }
        }
      }

      foreach (InputKeyboardImpl kb in InputKeyboardFactory.InputKeyboards)
      {
        InputKeyboardFactory.LoadContent(kb);
      }

      // The layout defaults are added before SizeManager.ReadConfig below; the main window
      // defaults to 1024 by 768 at position 100, 50.
      SizeManager.Windows.Add(
        new WindowSizeManager.WindowInformation() { WindowName = "Main", PosAndSize = new System.Windows.Rect(100, 50, 1024, 768) });
      SizeManager.Splitters.Add(
        new WindowSizeManager.SplitterInformation() { GridName = "Game", Heights = new List<double?> { 7, null, 4, null } });
      SizeManager.Splitters.Add(
        new WindowSizeManager.SplitterInformation() { GridName = "Rule", Widths = new List<double?> { 5, null, 2 }, Heights = new List<double?> { 1, 5, null, 2 } });
      SizeManager.Splitters.Add(
        new WindowSizeManager.SplitterInformation() { GridName = "Preference", Widths = new List<double?> { 5, null, 2 } });
      SizeManager.Splitters.Add(
        new WindowSizeManager.SplitterInformation() { GridName = "RankingItem", Heights = new List<double?> { 1, null, 1, null, 2 } });
      SizeManager.Splitters.Add(
        new WindowSizeManager.SplitterInformation() { GridName = "Result", Heights = new List<double?> { 2, null, 3 } });

      // Default column widths per list view: nine for RankingLocal, eight for RankingWeb, seven
      // for RankingItemList and six for ResultItemList.
      SizeManager.Columns.Add(
        new WindowSizeManager.ColumnInformation() { SmartListViewName = "RankingLocal", ColumnInfo = new List<WindowSizeManager.Column>() { new WindowSizeManager.Column() { Width = 40 }, new WindowSizeManager.Column() { Width = 100 }, new WindowSizeManager.Column() { Width = 180 }, new WindowSizeManager.Column() { Width = 100 }, new WindowSizeManager.Column() { Width = 80 }, new WindowSizeManager.Column() { Width = 80 }, new WindowSizeManager.Column() { Width = 80 }, new WindowSizeManager.Column() { Width = 100 }, new WindowSizeManager.Column() { Width = 100 } } });
      SizeManager.Columns.Add(
        new WindowSizeManager.ColumnInformation() { SmartListViewName = "RankingWeb", ColumnInfo = new List<WindowSizeManager.Column>() { new WindowSizeManager.Column() { Width = 60 }, new WindowSizeManager.Column() { Width = 150 }, new WindowSizeManager.Column() { Width = 180 }, new WindowSizeManager.Column() { Width = 100 }, new WindowSizeManager.Column() { Width = 120 }, new WindowSizeManager.Column() { Width = 110 }, new WindowSizeManager.Column() { Width = 80 }, new WindowSizeManager.Column() { Width = 300 } } });
      SizeManager.Columns.Add(
        new WindowSizeManager.ColumnInformation() { SmartListViewName = "RankingItemList", ColumnInfo = new List<WindowSizeManager.Column>() { new WindowSizeManager.Column() { Width = 40 }, new WindowSizeManager.Column() { Width = 100 }, new WindowSizeManager.Column() { Width = 80 }, new WindowSizeManager.Column() { Width = 80 }, new WindowSizeManager.Column() { Width = 120 }, new WindowSizeManager.Column() { Width = 80 }, new WindowSizeManager.Column() { Width = 80 } } });
      SizeManager.Columns.Add(
        new WindowSizeManager.ColumnInformation() { SmartListViewName = "ResultItemList", ColumnInfo = new List<WindowSizeManager.Column>() { new WindowSizeManager.Column() { Width = 40 }, new WindowSizeManager.Column() { Width = 100 }, new WindowSizeManager.Column() { Width = 80 }, new WindowSizeManager.Column() { Width = 80 }, new WindowSizeManager.Column() { Width = 80 }, new WindowSizeManager.Column() { Width = 80 } } });

      SizeManager.ReadConfig();

      // The font rate is used as stored; the 0.5 and 3.0 limits apply only in ZoomUp and ZoomDown.
      FontSize.Instance.FontRate = GetDouble("Setting", "FontRate", 1.0);

      IsDisplayKeyArray = GetBool("Setting", "DisplayKeyArray", false);
      KeyArrayX = GetInt("Setting", "KeyArrayX", 200);
      KeyArrayY = GetInt("Setting", "KeyArrayY", -250);
      IsDisplayRankHelp = GetBool("Setting", "DisplayRankHelp", true);
      IsSound = GetBool("Setting", "Sound", true);
      IsSaveReplay = GetBool("Setting", "SaveReplay", true);
      IsRecordSingle = GetBool("Setting", "RecordSingle", true);
      IsRecordMulti = GetBool("Setting", "RecordMulti", true);
    }

    /// <summary>
    /// Saves stored values, not edits: _playerName and _playerColor are written directly, so
    /// PlayerNameTmp and PlayerColorTmp are not persisted.
    /// </summary>
    public void WriteConfig()
    {
      SetString("Setting", "PlayerName", _playerName);
      SetPassword("Setting", "PlayerPassword", PlayerPassword);
      SetString("Setting", "PlayerColor", _playerColor.ToString());
      SetString("Setting", "PlayerLink", PlayerLink);
      SetString("Setting", "ConnectMethod", ConnectMethod);
      SetString("Setting", "ProxyID", ProxyID);
      // Saved as the localized label from the getter, the same form ReadConfig passes back to the
      // setter.
      SetString("Setting", "Language", Language);
      SetBool("Game", "ReplayLocal", ReplayLocal);
      SetInt("Game", "CPUSpeed", CPUSpeed);
      SetString("Game", "WordName", WordName);
      SetInt("Game", "WordCount", Rule.Words);
      SetInt("Game", "WinAll", Rule.WinAll == Rule.WinAllType.TotalPoint ? 0 : 1);
      SetInt("Game", "RankCount", RankCount);
      SetString("Game", "InputMethod", UserInputMethod.ID);

      // Only methods that received customizations in ReadConfig are saved, under the same ID-based
      // keys ReadConfig reads, so the legacy keys are never written again.
      foreach (var im in InputMethodFactory.InputMethods)
      {
        if (UserKeyCustom.ContainsKey(im))
        {
          IKeyCustom userKeyCustom = UserKeyCustom[im];
          byte[] customData = new KeyCustomWriter().Write(im.KeyFilter, userKeyCustom);
          IInputCustom userInputCustom = UserInputCustom[im];
          byte[] inputCustomData = new InputCustomWriter().Write(userInputCustom);

          String custom = Convert.ToBase64String(customData);
          SetString("Game", im.ID + "_Key", custom);
          String inputCustom = Convert.ToBase64String(inputCustomData);
          SetString("Game", im.ID + "_Input", inputCustom);

          //
          // プレイヤー向けキーボードの情報
          //
          if (UserKeyboard.ContainsKey(im))
          {
            SetString("Game", im.ID + "_Keyboard", UserKeyboard[im].ID);
          }
        }
      }

      SetBool("Game", "SameInputMethodCPU", CPUSameInputMethod);
      // The CPU method is saved only when the CPU has its own method and one is set.
      if (!CPUSameInputMethod && CPUInputMethod != null)
      {
        SetString("Game", "InputMethodCPU", CPUInputMethod.ID);
      }

      // SizeManager puts its entries into the store before the file is written below.
      SizeManager.WriteConfig();

      SetDouble("Setting", "FontRate", FontSize.Instance.FontRate);
      SetBool("Setting", "DisplayKeyArray", IsDisplayKeyArray);
      SetInt("Setting", "KeyArrayX", KeyArrayX);
      SetInt("Setting", "KeyArrayY", KeyArrayY);
      SetBool("Setting", "DisplayRankHelp", IsDisplayRankHelp);
      SetBool("Setting", "Sound", IsSound);
      SetBool("Setting", "SaveReplay", IsSaveReplay);
      SetBool("Setting", "RecordSingle", IsRecordSingle);
      SetBool("Setting", "RecordMulti", IsRecordMulti);

      ConfigWriterXML writer = new ConfigWriterXML();

      try
      {
        // All values are in the store before the file is rewritten, overwriting rather than
        // appending, at the path ReadConfig reads; a failure is logged and not rethrown, so the
        // caller is not told.
        using (StreamWriter output = new StreamWriter(
          PathManager.GetWritePath() + "\\" + ResourceManager.Instance.GetString("ConfigFile"), false,
          Encoding.GetEncoding("UTF-8")))
        {
          writer.Write(this, output);
        }
      }
      catch (Exception e)
      {
        LogWriter.Instance.Out("WeatherTypingConfig:WriteConfig:" + e.Message, LogWriter.LogLevel.FatalError);
        LogWriter.Instance.Out(e.ToString(), LogWriter.LogLevel.FatalError);
      }
    }
  }
}
