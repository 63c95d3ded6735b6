/*
 * Runs one typing match in lockstep among the local player, remote peers, an optional CPU
 * opponent, or a recorded replay. Peer-to-peer messages arrive through OnReceive, which records
 * them for replay and hands them to handlers. These handlers add or remove players, queue
 * per-frame actions, store the word each player offers, and apply rules, versions and input
 * methods. On each Exec tick, on the UI dispatcher, native keyboard events are queued and fed to
 * the local player and its PrePlayer look-ahead, and the frame's action message is sent. States
 * advance only once every player has actions for the frame. One offered word is chosen round-robin
 * per round. At the end the match is scored, the replay and history files are written, the players
 * are destroyed and the result page is shown.
 */
using com.garvilin.Common.App;
using com.garvilin.Common.IO;
using com.garvilin.Common.Log;
using com.garvilin.Common.Net;
using com.garvilin.Common.Net.HTTP;
using com.garvilin.Common.Primitive;
using com.garvilin.Common.Resource;
using com.garvilin.Common.Sound;
using com.garvilin.Common.UI;
using com.garvilin.Common.Util;
using com.garvilin.WeatherTyping.model;
using com.garvilin.WeatherTyping.model.history;
using com.garvilin.WeatherTyping.model.input;
using com.garvilin.WeatherTyping.model.player;
using com.garvilin.WeatherTyping.model.word;
using com.garvilin.WeatherTyping.plugin.helper;
using com.garvilin.WeatherTyping.plugin.input;
using com.garvilin.WeatherTyping.view;
using com.garvilin.WeatherTyping.viewmodel;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace com.garvilin.WeatherTyping.game
{
    /// <summary>
    /// Reached through the static Instance. Combines the ApplicationBase lifecycle overrides
    /// (OnInitApp, OnStartApp, Exec, OnStopApp, OnDestroyApp) with keyboard and touch entry points
    /// that only queue input for the next Exec pass.
    /// </summary>
    public class WeatherTypingApplication : ApplicationBase, Common.UI.IKeyboardListener, ITouchListener, INotifyPropertyChanged
    {
        /// <summary>
        /// Backing field for Started. Assigning it directly skips the PropertyChanged notification
        /// that the property setter raises.
        /// </summary>
        public bool _started = false;
        public static WeatherTypingApplication Instance { get; set; }
        public bool Initialized { get; set; }
        /// <summary>
        /// True from OnStartApp until OnStopApp. While it is true, CanAddPlayer refuses newcomers
        /// and P2P error callbacks no longer close the window.
        /// </summary>
        public bool Started
        {
            get { return _started; }
            set
            {
                _started = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("Started"));
            }
        }

        /// <summary>
        /// False until GameStart has run. While it is false, every arriving action message marks
        /// its sender IsWaiting.
        /// </summary>
        public bool Synched { get; set; }

        // ゲームモード
        public enum GameMode
        {
            None,//未選択
            Single,//シングル
            BattleHost,//対戦ホスト
            BattleClient,//対戦クライアント
            CPU,//CPU
            Replay,//リプレイ
        }
        /// <summary>
        /// Set through SetGameMode before OnInitApp. It picks the first page, the P2P connection
        /// type, whether received messages are recorded, and whether GameInfo is flagged as coming
        /// from the host.
        /// </summary>
        private GameMode _gamemode;

        private const string INVALID_WORD_HASH = "";
        /// <summary>
        /// Passed to every P2PClient created in InitP2P as its AppName.
        /// </summary>
        public const String AppName = "WeatherTyping";
        public const String GlobalRoom = "Weather Typing";

        /// <summary>
        /// Kanji of each chosen word in play order. ReceiveWord appends to it, GameStart empties
        /// it, and GameOver copies it into the HistoryItem.
        /// </summary>
        public List<string> WordHistory { get; set; }

        /// <summary>
        /// Replay speed step, kept between -1 and 1 by Speedup and Speeddown, with FPSRate = Toggle
        /// * 5. GameStart resets it to 0. InWaitTime treats any positive value in a replay as "no
        /// wait".
        /// </summary>
        public int Toggle { get; set; }

        /// <summary>
        /// Word pack built by CreateWord. InitWord draws this client's next offer from it, and
        /// OutputHistory and SendGameInfo read its metadata.
        /// </summary>
        private Words _words;
        /// <summary>
        /// Word chosen for the current round by ReceiveWord. It is cleared when InitWord starts a
        /// new round.
        /// </summary>
        private Words.Word _word;
        /// <summary>
        /// CurrentTime when a player last entered GameStateGame. InWaitTime measures each player's
        /// wait period from this stamp.
        /// </summary>
        private long _wordstart;

        //履歴
        private History _history;

        // ローカルプレイヤー
        private PlayerLocal _localplayer;
        /// <summary>
        /// Sum of TimeDelta over action messages from the local player. In a replay with
        /// ReplayLocal set, nothing is added.
        /// </summary>
        public int Playtime { get; private set; }
        public bool IsEnableRecord { get; set; }

        public delegate void ChangePlayerDelegate();
        /// <summary>
        /// Invoked after every AddPlayer and DestroyPlayer, including a DestroyPlayer call whose ID
        /// matched nobody, so listeners can refresh the player list.
        /// </summary>
        public ChangePlayerDelegate ChangePlayer { get; set; }

        // リスト更新
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Round-robin cursor over _players that decides whose offered word is played. It is
        /// rebuilt whenever the player set changes, because an enumerator over a modified
        /// collection cannot be advanced.
        /// </summary>
        private IEnumerator _wordchoice;
        /// <summary>
        /// Set by the first OnWord. From then on DestroyPlayer also rebuilds _wordchoice. Before
        /// that only AddPlayer and OnWord rebuild it.
        /// </summary>
        private bool _wordchoiceInit = false;

        /// <summary>
        /// Frame counter. Replayed action messages are held until it reaches their Frame, and it
        /// only advances when a pass gets through the full update.
        /// </summary>
        private int _frame = 0;

        // アクション
        List<InputCommand> _actions = new List<InputCommand>();

        // 単語ファイル
        private string _wordfile = String.Empty;
        /// <summary>
        /// Word pack metadata copied in CreateWord. OnGameInfo blanks name and author when a peer
        /// reports a different pack, so the history then records an unnamed pack.
        /// </summary>
        private String _wordname = "";
        private String _wordauthor = "";
        private String _wordlanguage = "";

        // プレイヤー
        private System.Collections.ObjectModel.ObservableCollection<Player> _players = new System.Collections.ObjectModel.ObservableCollection<Player>();

        // プレイヤー名
        private String _playername = String.Empty;

        // 受け取った単語
        private Dictionary<Player, Words.Word> _receiveword = new Dictionary<Player, Words.Word>();
        /// <summary>
        /// Outside replay, collects received messages for WriteReplay. In Replay mode it holds the
        /// loaded recording, which ProcReplayCommand walks with Current and Next.
        /// </summary>
        private MessageHolder _messageholder = new MessageHolder();

        //　最終Playerアクション送信フレーム
        private int _lastframe = -1;

        // CTRLキー状態
        private bool _ctrl;

        // 入力インプットメソッド
        private List<IInputCustom> _inputCustoms = new List<IInputCustom>();

        // サウンド
        private Dictionary<string, Sound> _sounds = new Dictionary<string, Sound>();

        /// <summary>
        /// Page navigator given by SetNavigator. Navigate skips it when null, but ChangeState calls
        /// it unconditionally for the local player.
        /// </summary>
        private INavigator _navigator;
        /// <summary>
        /// Every P2PClient created by InitP2P. WTClient is the last one. Changes and snapshots take
        /// lock(this) because callbacks and shutdown touch the list too.
        /// </summary>
        private List<P2PClient> _p2pclient = new List<P2PClient>();

        // 接続エラーフラグ
        private bool _connectError = false;

        // リプレイ時間
        private long _lasttime = 0;
        /// <summary>
        /// Replay clock in scaled milliseconds. ProcReplayCommand advances it by real elapsed time
        /// multiplied or divided by FPSRate.
        /// </summary>
        private double _currenttime = 0;
        /// <summary>
        /// Per player ID, the replay time already consumed by that player's released action
        /// messages. The sum of their TimeDelta values decides when the next action may be
        /// released.
        /// </summary>
        private Dictionary<string, long> _currenttimes = new Dictionary<string, long>();

        /// <summary>
        /// Set once ReadHistory has loaded the file or found none. WriteHistory refuses to write
        /// otherwise, so a failed read cannot replace the stored history with an empty one.
        /// </summary>
        private bool _readed = false;

        /// <summary>
        /// HTTP接続取得
        /// </summary>
        public HTTP Http
        {
            // Builds a fresh HTTP object on every access. Proxy ID and password come from the
            // config, and proxy challenges are routed to the main window's ProxyAuth.
            get
            {
                HTTP http = new HTTP();
                if (WeatherTypingConfig.Instance.ProxyID != null)
                {
                    http.Credential.ID = WeatherTypingConfig.Instance.ProxyID;
                }
                if (WeatherTypingConfig.Instance.ProxyPassword != null)
                {
                    // SecureString has no string constructor, so the password is appended one
                    // character at a time.
                    http.Credential.Password = new System.Security.SecureString();
                    string password = WeatherTypingConfig.Instance.ProxyPassword;
                    foreach (char ch in password)
                    {
                        http.Credential.Password.AppendChar(ch);
                    }
                }
                // Casts the main window to MainWindow, so this getter only works once that window
                // exists.
                http.OnAuthorize = new HTTP.Authorize(((MainWindow)Application.Current.MainWindow).ProxyAuth);
                return http;
            }
        }

        /// <summary>
        /// 現在のP2Pクライアント
        /// </summary>
        public P2PClient WTClient
        {
            get
            {
                // Null before the first InitP2P and after every client has been destroyed.
                // SendMessage then drops messages silently.
                if (_p2pclient.Count() == 0)
                    return null;
                return _p2pclient.Last();
            }
        }

        /// <summary>
        /// P2P初期化
        /// </summary>
        public void InitP2P()
        {
            // Creates and registers a client wired to this application. Host and client modes use
            // a global connection, while every other mode uses a local one. Only a host starts its
            // server here; connecting is left to StartP2P.
            P2PClient client = new P2PClient();
            client.OnInformation += new P2PClient.InformationCallback(async (string message) =>
            {
                await OnInformation(message);
            });
            // Errors close the application only before the game starts. Once Started is true they
            // are ignored here.
            client.OnError += new P2PClient.ErrorCallback((string message) =>
            {
                if (!Started)
                {
                    OnErrorAndExit(message);
                }
            });
            // On disconnect, every non-local player is removed through the same OnReceive path as
            // a RemovePlayer message. The snapshot is needed because each removal changes
            // _players.
            client.OnDisconnectP2P += new P2PClient.DisconnectP2PCallback(() =>
            {
                foreach (Player player in new List<Player>(_players))
                {
                    if (player != _localplayer)
                    {
                        OnReceive(new P2PMessageRemovePlayer() { PlayerID = player.ID });
                    }
                }
                // Flags the break only while the application is still running. The next StartP2P
                // then shows the disconnect error and closes the window instead of connecting.
                if (!IsEnd())
                {
                    _connectError = true;
                }
            });
            // The client consults CanAddPlayer, which returns null to accept a newcomer or an
            // error text to refuse.
            client.CanAddPlayer += new P2PClient.CanAddPlayerCallback(CanAddPlayer);
            client.OnReceive = new P2PClient.ReceiveCallback(OnReceive);
            client.AppName = AppName;
            client.PlayerName = WeatherTypingConfig.Instance.PlayerName;
            client.PlayerColor = WeatherTypingConfig.Instance.PlayerColor;

            // Single, CPU and Replay fall through to the local connection, so even a solo game
            // runs its own traffic through the P2P client.
            if (GetGameMode() == GameMode.BattleHost)
            {
                client.IsLocal = false;
                client.Connection = P2PClient.ConnectionType.Global;
            }
            else if (GetGameMode() == GameMode.BattleClient)
            {
                client.IsLocal = false;
                client.Connection = P2PClient.ConnectionType.Global;
            }
            else
            {
                client.IsLocal = true;
                client.Connection = P2PClient.ConnectionType.Local;
            }

            // The list is also snapshotted in OnDestroyApp and shrunk in DestroyP2P, so changes go
            // through the same lock.
            lock (this)
            {
                _p2pclient.Add(client);
            }

            // Only the host runs a server. A BattleClient or solo client connects later in
            // StartP2P.
            if (GetGameMode() == GameMode.BattleHost)
            {
                client.StartP2PServer();
            }
        }

        /// <summary>
        /// P2P開始
        /// </summary>
        public void StartP2P()
        {
            // Resets version negotiation before any peer is heard, then connects the latest
            // client. Needs InitP2P to have run first, because WTClient is dereferenced here.
            VersionWeatherTyping.InstanceApp.ResetVersion();
            if (GetGameMode() != GameMode.Replay)
            {
                // A disconnect recorded by the InitP2P callback turns this call into an error
                // dialog followed by closing the main window.
                if (_connectError)
                {
                    UIDispatcher.UIDispatch(async delegate()
                    {
                        await ((MainWindow)Application.Current.MainWindow).Show(ResourceManager.Instance.GetString("ErrorDisconnect"));
                        Application.Current.MainWindow.Close();
                    });
                    return;
                }

                // Every mode except BattleClient connects to its own machine. A BattleClient uses
                // the "connect" launch parameter when one is given.
                string host = "localhost";
                if (GetGameMode() == GameMode.BattleClient && ((App)Application.Current).Parameters["connect"] != null)
                {
                    host = ((App)Application.Current).Parameters["connect"];
                }
                WTClient.StartP2PClient(host);
            }
        }

        /// <summary>
        /// P2P終了
        /// </summary>
        public void EndP2P(P2PClient client)
        {
            // A replay never opened a connection, so there is nothing to end. A null client is
            // ignored.
            if (GetGameMode() != GameMode.Replay)
            {
                if (client == null)
                    return;
                client.EndP2PClient();
            }
        }

        /// <summary>
        /// P2P破棄
        /// </summary>
        public void DestroyP2P(P2PClient client)
        {
            // Stops the client's server side and forgets the client. WTClient then falls back to
            // the previous client, or to null.
            if (client == null)
                return;
            client.EndP2PServer();
            lock (this)
            {
                _p2pclient.Remove(client);
            }
        }

        /// <summary>
        /// P2Pキャンセル
        /// </summary>
        public void CancelP2P()
        {
            // Destroys every player from a snapshot, because DestroyPlayer removes from the live
            // collection. The recorded messages are then discarded, so an aborted session leaves
            // nothing for WriteReplay.
            List<Player> copyPlayers = new List<Player>();
            copyPlayers.AddRange(GetPlayers());
            foreach (Player player in copyPlayers)
            {
                DestroyPlayer(player.ID);
            }
            _messageholder.Clear();
        }

        /// <summary>
        /// 情報表示
        /// </summary>
        public Task OnInformation(string message)
        {
            // Shows an information box on the UI thread. The returned task finishes when the box
            // is dismissed.
            return UIDispatcherAsync<Task>.UIDispatchAsync(async () =>
            {
                await ((MainWindow)Application.Current.MainWindow).Show(message, MessagePanel.MessageBoxButton.OK, MessagePanel.MessageBoxImage.Information, MessagePanel.MessageBoxResult.OK);
            });
        }

        /// <summary>
        /// 警告表示
        /// </summary>
        public Task<bool> OnWarning(string message)
        {
            // Resolves to true only when the user picks OK. Cancel, or any other result, gives
            // false.
            return UIDispatcherAsync<Task<bool>>.UIDispatchAsync(async () =>
            {
                MessagePanel.MessageBoxResult result = await ((MainWindow)Application.Current.MainWindow).Show(message, MessagePanel.MessageBoxButton.OKCancel, MessagePanel.MessageBoxImage.Warning, MessagePanel.MessageBoxResult.OK);
                return result == MessagePanel.MessageBoxResult.OK;
            });
        }

        /// <summary>
        /// エラー表示
        /// </summary>
        public void OnError(string message)
        {
            // Fire-and-forget error dialog. The caller continues without waiting for the user.
            UIDispatcher.UIDispatch(async delegate()
            {
                await ((MainWindow)Application.Current.MainWindow).Show(message);
            });
        }

        /// <summary>
        /// エラー表示して終了
        /// </summary>
        public void OnErrorAndExit(string message)
        {
            // Closes the main window only after the user dismisses the message.
            UIDispatcher.UIDispatch(async delegate()
            {
                await ((MainWindow)Application.Current.MainWindow).Show(message);
                Application.Current.MainWindow.Close();
            });
        }

        public WeatherTypingApplication()
        {
            // Reading GameStateGame.Instance here only forces that singleton into existence. The
            // version object installed here is what later version adjustments and checks act on.
            GameStateGame gamestate = GameStateGame.Instance;
            ApplicationVersion.Instance = new VersionWeatherTyping();
        }

        public void SetNavigator(INavigator navigator)
        {
            _navigator = navigator;
        }

        /// <summary>
        /// スタート
        /// </summary>
        protected override async void OnInitApp()
        {
            // OnInitApp only initializes once. Initialized is cleared again by OnDestroyApp.
            if (Initialized)
                return;

            // Registers one factory per message type ID, so incoming bytes can be rebuilt as the
            // message classes OnReceive switches on.
            P2PMessageBuilder.AddFactory(1, new P2PMessageAddPlayerFactory());
            P2PMessageBuilder.AddFactory(2, new P2PMessageRemovePlayerFactory());
            P2PMessageBuilder.AddFactory(255, new P2PMessageErrorFactory());
            P2PMessageBuilder.AddFactory(P2PMessageGameInfo.MessageType, new P2PMessageGameInfoFactory());
            P2PMessageBuilder.AddFactory(P2PMessagePlayerInfo.MessageType, new P2PMessagePlayerInfoFactory());
            P2PMessageBuilder.AddFactory(P2PMessageAction.MessageType, new P2PMessageActionFactory());
            P2PMessageBuilder.AddFactory(P2PMessageWord.MessageType, new P2PMessageWordFactory());

            // Loads the six effects from the sound folder under the keys PlaySound looks up. A
            // name outside these keys fails the dictionary lookup there.
            Sound s;
            s = new SoundNative();
            s.Create(new Common.IO.File(Path.Combine(PathManager.GetWritePath(), ResourceManager.Instance.GetString("FolderSound"), ResourceManager.Instance.GetString("SoundClick"))));
            _sounds.Add("click", s);

            s = new SoundNative();
            s.Create(new Common.IO.File(Path.Combine(PathManager.GetWritePath(), ResourceManager.Instance.GetString("FolderSound"), ResourceManager.Instance.GetString("SoundCount"))));
            _sounds.Add("count", s);

            s = new SoundNative();
            s.Create(new Common.IO.File(Path.Combine(PathManager.GetWritePath(), ResourceManager.Instance.GetString("FolderSound"), ResourceManager.Instance.GetString("SoundMiss"))));
            _sounds.Add("miss", s);

            s = new SoundNative();
            s.Create(new Common.IO.File(Path.Combine(PathManager.GetWritePath(), ResourceManager.Instance.GetString("FolderSound"), ResourceManager.Instance.GetString("SoundOk"))));
            _sounds.Add("ok", s);

            s = new SoundNative();
            s.Create(new Common.IO.File(Path.Combine(PathManager.GetWritePath(), ResourceManager.Instance.GetString("FolderSound"), ResourceManager.Instance.GetString("SoundStart"))));
            _sounds.Add("start", s);

            s = new SoundNative();
            s.Create(new Common.IO.File(Path.Combine(PathManager.GetWritePath(), ResourceManager.Instance.GetString("FolderSound"), ResourceManager.Instance.GetString("SoundType"))));
            _sounds.Add("type", s);

            Started = false;
            Synched = false;

            // A fresh, unread History is created here. Until ReadHistory succeeds, WriteHistory
            // will not save.
            WordHistory = new List<string>();
            _history = new History();
            Initialized = true;

            // Single and CPU have no case, so in those modes this method navigates nowhere.
            switch (_gamemode)
            {
                case GameMode.None:
                    Navigate(PageTitle.Instance());
                    break;

                case GameMode.BattleHost:
                    Navigate(PageEditRule.Instance());
                    break;

                case GameMode.BattleClient:
                    Navigate(PageEditRule.Instance());
                    break;

                // Builds the rule page from the "replay" launch parameter. If that yields no page,
                // the title page is shown instead.
                case GameMode.Replay:
                    PageEditRule page = await PageEditRule.Instance(((App)Application.Current).Parameters["replay"], null);
                    if (page == null)
                        Navigate(PageTitle.Instance());
                    else
                        Navigate(page);
                    break;
            }
        }

        /// <summary>
        /// 終了
        /// </summary>
        protected override void OnDestroyApp(EndCallback callback)
        {
            LogWriter.Instance.Out("WeatherTypingApplication:OnDestroyApp start", LogWriter.LogLevel.DEBUG);

            // The client list is snapshotted under the lock, because DestroyP2P removes entries
            // while the loop runs.
            List<P2PClient> clients = new List<P2PClient>();
            lock (this)
            {
                clients.AddRange(_p2pclient);
            };

            foreach (P2PClient client in clients)
            {
                //P2P通信切断
                this.EndP2P(client);
                this.DestroyP2P(client);
                // The callback runs once per client, so with no clients it is never called.
                if (callback != null)
                    callback();
            }
            Initialized = false;
            LogWriter.Instance.Out("WeatherTypingApplication:OnDestroyApp end", LogWriter.LogLevel.DEBUG);
        }

        /// <summary>
        /// ゲームスタート
        /// </summary>
        protected override void OnStartApp()
        {
        LogWriter.Instance.Out("WeatherTypingApplication:OnStartApp start", LogWriter.LogLevel.DEBUG);
            try
            {
                // _lastframe of -1 makes frame 0 send its action message. An FPSRate of 1 leaves
                // replay time unscaled.
                _lastframe = -1;
                _frame = 0;
                FPSRate = 1;
                Started = true;

                // The local player and its PrePlayer get the same input method, key custom, input
                // custom and keyboard, so the look-ahead interprets keys the same way. In a
                // replay, OnAddPlayer does this instead.
                if (this.GetGameMode() != GameMode.Replay)
                {
                    // インプットメソッドの初期化
                    _localplayer.InitInputMethod(WeatherTypingConfig.Instance.UserInputMethod, WeatherTypingConfig.Instance.UserKeyCustom[WeatherTypingConfig.Instance.UserInputMethod], WeatherTypingConfig.Instance.UserInputCustom[WeatherTypingConfig.Instance.UserInputMethod], WeatherTypingConfig.Instance.UserKeyboard[WeatherTypingConfig.Instance.UserInputMethod]);
                    _localplayer.PrePlayer.InitInputMethod(WeatherTypingConfig.Instance.UserInputMethod, WeatherTypingConfig.Instance.UserKeyCustom[WeatherTypingConfig.Instance.UserInputMethod], WeatherTypingConfig.Instance.UserInputCustom[WeatherTypingConfig.Instance.UserInputMethod], WeatherTypingConfig.Instance.UserKeyboard[WeatherTypingConfig.Instance.UserInputMethod]);
                }

                // CPU初期化
                if (this.GetGameMode() == GameMode.CPU)
                {
                    // The CPU joins through a normal AddPlayer message. It then reaches
                    // OnAddPlayer through OnReceive like any peer and is recorded for replay. This
                    // assumes the local player already exists, since _localplayer is dereferenced
                    // above and below.
                    SendMessage(new P2PMessageAddPlayer()
                    {
                        PlayerID = PlayerCPU.CPUID,
                        PlayerName = "CPU" + WeatherTypingConfig.Instance.CPUSpeed,
                        PlayerColor = PlayerCPU.CPUColor,
                        Version = ApplicationVersion.Instance.GetVersion()
                    });
                }
                // Any exception is shown as a non-blocking error and the start sequence stops
                // there. Started has already been set to true.
                SendPlayerInfo();
            }
            catch(Exception e)
            {
                OnError(e.Message);
            }
        LogWriter.Instance.Out("WeatherTypingApplication:OnStartApp end", LogWriter.LogLevel.DEBUG);
        }

        /// <summary>
        /// ゲームストップ
        /// </summary>
        protected override void OnStopApp()
        {
            // Ends the connection, lets the local player's current state clean up, and clears
            // Started and Synched so CanAddPlayer and P2P errors behave as before a game.
            LogWriter.Instance.Out("WeatherTypingApplication:OnStopApp start", LogWriter.LogLevel.DEBUG);
            //P2P通信切断
            this.EndP2P(WTClient);

            //状態をDestroy
            if (_localplayer != null)
                if (_localplayer.GetState() != null)
                    _localplayer.GetState().Destroy(_localplayer);
            Started = false;
            Synched = false;
            LogWriter.Instance.Out("WeatherTypingApplication:OnStopApp end", LogWriter.LogLevel.DEBUG);
        }

        /// <summary>
        /// ゲーム開始
        /// </summary>
        protected async Task GameStart()
        {
            // 設定を記録しておく
            UpdateConfig();

            // ゲームオーバーのプレイヤーの時間情報をクリアして、プレイ回数をあげる
            foreach (Player player in _players)
            {
                // Every player and the local PrePlayer drop last game's timing and scores before
                // the first word.
                player.ClearInfo();
            }
            _localplayer.PrePlayer.ClearInfo();

            // Clearing the word history here keeps the list to this game's words only.
            WordHistory.Clear();

            // 初期化
            await InitWord(true);
            // Set only after InitWord(true) has put every player into GameStateWaitWord and sent
            // this client's first word offer. Toggle goes back to normal speed.
            Synched = true;
            Toggle = 0;
        }

        /// <summary>
        /// ゲームカウント終了
        /// </summary>
        public void CountOver()
        {
            // The key layout panel appears only when the countdown ends and the config asks for
            // it. GameOver hides it again.
            if (WeatherTypingConfig.Instance.IsDisplayKeyArray)
            {
                ((MainWindow)Application.Current.MainWindow).ShowKeyArray(MainWindow.KeyArrayAction.Show);
            }
        }

        /// <summary>
        /// ゲーム終了
        /// </summary>
        public async Task GameOver(bool outputHistory)
        {
            ((MainWindow)Application.Current.MainWindow).ShowKeyArray(MainWindow.KeyArrayAction.Hide);
            // With outputHistory, the game is scored into the history and the word list is copied.
            // The replay file is written using the HistoryItem's Check code, and its file name is
            // stored in the item. Without it, an empty HistoryItem is shown instead.
            HistoryItem history;
            if (outputHistory)
            {
                history = OutputHistory();
                history.WordHistory = new List<string>(WeatherTypingApplication.Instance.WordHistory);
                history.Replay = await WriteReplay(history.Check);
            }
            else
            {
                history = new HistoryItem();
            }

            // Recorded messages are discarded after WriteReplay has used them and before the
            // history file is written.
            _messageholder.Clear();

            if (outputHistory)
            {
                await WriteHistory();
            }

            // UIの表示
            this.End(null);
            // Players are destroyed from a snapshot, because each DestroyPlayer removes from
            // _players.
            List < Player > copyPlayers = new List<Player>();
            copyPlayers.AddRange(_players);

            foreach (Player player in copyPlayers)
            {
                this.DestroyPlayer(player.ID);
            }
            // Navigating last lets the result page receive the finished HistoryItem.
            Navigate(PageResult.Instance(history));
        }

        /// <summary>
        /// のこりのフレーム分実行
        /// </summary>
        protected override void Exec(int frames)
        {
            // The whole frame runs inside UIDispatcher.UIDispatch, so player states, pages and
            // message handlers all touch this object from the dispatcher.
            UIDispatcher.UIDispatch(async delegate()
            {
                try
                {
                    // リプレイモードの場合はコマンド実行
                    if (this.GetGameMode() == GameMode.Replay)
                    {
                        // In a replay, recorded messages are fed in first. A false result means
                        // the recording is exhausted or the local player retired, and the game is
                        // finished with history.
                        if (!ProcReplayCommand())
                        {
                            await InitWord(false);
                            await GameOver(true);
                        }
                    }

                    //　準備
                    if (_localplayer != null)
                    {
                        // While the local player waits for a word, this tries to pick one. If the
                        // offers are not all in yet, the rest of the frame is skipped and the
                        // frame number does not move.
                        if ((_localplayer.GetState() == GameStateWaitWord.Instance))
                        {
                            ReceiveWord();
                            if ((_localplayer.GetState() == GameStateWaitWord.Instance))
                            {
                                return;
                            }
                        }
                    }

                    // Without a local player, whether not yet joined or already destroyed, there
                    // is nothing to drive.
                    if (_localplayer == null)
                    {
                        return;
                    }

                    // 入力処理
                    InputKey();

                    // Once a player's wait period since _wordstart has passed, its WaitTime flag
                    // is dropped.
                    foreach (Player player in _players)
                    {
                        // ウェイト時間判定
                        if (player.GetState() == GameStateGame.Instance)
                        {
                            if (!(InWaitTime(player)))
                            {
                                if (player.WaitTime)
                                    player.WaitTime = false;
                            }
                        }
                    }

                    // イベント処理
                    ProcExecCommand();

                    // IMプラグインの場合は先行プレイヤーの入力を試行
                    if (VersionWeatherTyping.InstanceApp.IMPlugin())
                    {
                        // With an input method plugin, the look-ahead runs before SendAction. Its
                        // judged results are then already queued on the local player when the
                        // action message for this frame is built.
                        PreExecLocalPlayer();
                    }

                    // Playerのアクションメッセージ送信
                    if (_lastframe < _frame)
                    {
                        // The _lastframe check means each frame number sends one action message,
                        // even when earlier passes for the same frame returned early. For example,
                        // frame 7 waiting on a remote sends once, and later passes find _lastframe
                        // equal to 7.
                        SendAction();
                        _lastframe = _frame;
                    }

                    if (_localplayer == null)
                    {
                        return;
                    }

                    // 全プレイヤーのアクションをチェック
                    bool hasallaction = true;
                    // Lockstep rule: the frame only advances when every player, local, remote and
                    // CPU, has actions queued for it.
                    foreach (Player player in _players)
                    {
                        if (!player.HasAction())
                        {
                            hasallaction = false;
                        }
                    }

                    // IMプラグインでない場合はこの位置で入力処理を試行(リプレイができなくなる)
                    if (!VersionWeatherTyping.InstanceApp.IMPlugin())
                    {
                        // Without the plugin, the raw commands already reached the local player in
                        // ProcExecCommand. Here the look-ahead only updates the display and plays
                        // sounds.
                        PreExecLocalPlayer();
                    }

                    // 全プレイヤーのアクションが揃っていない場合は、ここで終わり
                    if (!hasallaction)
                    {
                        // A missing action from any player stalls the frame. The pass ends before
                        // the update, and _frame is not incremented.
                        return;
                    }

                    // なにもしてない場合
                    if (_localplayer.GetState() == null)
                    {
                        // A null state means the game has not started. On the first frame where
                        // every player has actions, clocks are aligned, level and player info are
                        // sent, GameStart picks the first word, and then the game info goes out.
                        LogWriter.Instance.Out("Application: sync", LogWriter.LogLevel.DEBUG);
                        foreach (Player player in _players)
                        {
                            player.FrameTime = CurrentTime;
                        }

                        // プレイヤーレベルをセット
                        SetPlayerLevel();

                        // プレイヤー情報送信
                        SendPlayerInfo();

                        // ゲーム開始
                        await GameStart();

                        // ゲーム情報送信
                        SendGameInfo();

                    }

                    LogWriter.Instance.Out("Application: Frame[" + _frame.ToString() + "] start", LogWriter.LogLevel.DEBUG2);

                    // 更新
                    bool isnextword = false;
                    // End and removal flags are gathered during the loop and applied afterwards,
                    // because destroying a player while enumerating _players would break the
                    // enumeration.
                    Dictionary<Player, bool> normalend = new Dictionary<Player, bool>();
                    Dictionary<Player, bool> deleteplayer = new Dictionary<Player, bool>();
                    foreach (Player player in _players)
                    {
                        // execcommand実行
                        int pframe = player.Frame;
                        LogWriter.Instance.Out(_localplayer.Name + ":Player[" + player.Name + "] Frame[" + pframe.ToString() + "] start", LogWriter.LogLevel.DEBUG2);
                        bool nextword = false;
                        bool end = false;
                        bool remove = false;
                        this.ExecPlayer(player, ref nextword, ref end, ref remove);
                        if (nextword)
                        {
                            // In a replay with ReplayLocal set, the local player's completed word
                            // does not trigger the next word. Only the recorded players drive
                            // progress.
                            if (this.GetGameMode() != GameMode.Replay || !WeatherTypingConfig.Instance.ReplayLocal || player != _localplayer)
                            {
                                isnextword = true;
                            }
                        }
                        if (end)
                        {
                            normalend[player] = true;
                        }
                        if (remove)
                        {
                            deleteplayer[player] = true;
                        }
                    }

                    // Removal uses a snapshot, because DestroyPlayer changes the live collection.
                    foreach (Player player in new List<Player>(_players))
                    {
                        if (deleteplayer.ContainsKey(player))
                        {
                            this.DestroyPlayer(player.ID);
                        }
                    }

                    // A player that ended normally is marked retired for the rest of this word.
                    foreach (Player player in _players)
                    {
                        if (normalend.ContainsKey(player))
                        {
                            player.IsRetired = true;
                        }
                    }

                    // 全プレイヤー終了ならゲーム終了、次の単語があるなら単語選択状態へ遷移
                    bool allend = true;
                    // The game ends when every counted player is retired. In a local replay the
                    // local player is not counted. When the local player retires, every CPU player
                    // is retired too, so a CPU game ends with the human.
                    foreach (Player player in _players)
                    {
                        if (!player.IsRetired)
                        {
                            if (this.GetGameMode() != GameMode.Replay || !WeatherTypingConfig.Instance.ReplayLocal || player != _localplayer)
                            {
                                allend = false;
                            }
                        }
                        if (_localplayer.IsRetired)
                        {
                            foreach (Player p in _players)
                            {
                                if (p.Kind == Player.PlayerKind.CPU)
                                {
                                    p.IsRetired = true;
                                }
                            }
                        }
                    }

                    // Both paths call InitWord(false), which only clears pending keys, before
                    // GameOver(true) writes the history and replay.
                    if (allend)
                    {
                        await InitWord(false);
                        await GameOver(true);
                    } // 次の単語だった場合単語選択状態へ
                    else if (isnextword)
                    {
                        // The game ends once any counted player's Point reaches RuleTmp.Words. For
                        // example, with Words 10, the player completing a tenth word ends it.
                        // Every player's EndWord runs either way.
                        bool ending = false;
                        foreach (Player player in _players)
                        {
                            if (player.Point >= WeatherTypingConfig.Instance.RuleTmp.Words)
                            {
                                if (this.GetGameMode() != GameMode.Replay || !WeatherTypingConfig.Instance.ReplayLocal || player != _localplayer)
                                {
                                    ending = true;
                                }
                            }
                            player.EndWord();
                        }

                        if (ending)
                        {
                            PlaySound("ok");
                            // ゲームへ
                            await InitWord(false);
                            await GameOver(true);
                        }
                        else
                        {
                            PlaySound("ok");
                            // 次の単語ステートへ送る
                            await InitWord(true);
                        }

                        // リタイアをもどす
                        foreach (Player player in _players)
                        {
                            // Retirements only last for one word. Players who gave up this word
                            // take part again in the next.
                            if (player.IsRetired)
                            {
                                player.IsRetired = false;
                            }
                        }
                    }

                    LogWriter.Instance.Out("Application: Frame[" + _frame.ToString() + "] end", LogWriter.LogLevel.DEBUG2);
                    // Reached only when the full update ran, so a stalled frame is retried with
                    // the same number next tick.
                    _frame++;
                }
                catch (Exception e)
                {
                    // Any failure inside the frame is logged with its stack, shown, and ends the
                    // game with history output.
                    LogWriter.Instance.Out("Application: Error[" + e.Message + "]", LogWriter.LogLevel.ERROR);
                    LogWriter.Instance.StackTrace(e);

                    OnError(e.Message);
                    await GameOver(true);
                }
            });
        }


        /// <summary>
        /// イベント処理
        /// </summary>
        private void ProcExecCommand()
        {
            // Drains the queue filled by OnKey and OnTouch. Without the plugin, each command
            // reaches the local player unjudged. With the plugin, judging is left to
            // PreExecLocalPlayer. The PrePlayer always gets a copy for look-ahead.
            foreach (InputCommand ic in _actions)
            {
                if (ic.Type == InputCommand.CommandType.key)
                {
                    List<ExecCommand> execcommands = new List<ExecCommand>();
                    execcommands.Add(new ExecCommand(ic.Item, ic.Key, ic.Result));
                    if (!VersionWeatherTyping.InstanceApp.IMPlugin())
                    {
                        _localplayer.InputCommand(new ExecCommand(ic.Item, ic.Key, ic.Result));
                    }
                    _localplayer.PrePlayer.AddActions(execcommands);
                }
                else if(ic.Type == InputCommand.CommandType.click)
                {
                    // Clicks the current state ignores, or that come before any state is set, are
                    // dropped before they reach any player.
                    if (_localplayer.GetState() == null || _localplayer.GetState().OnTouch(ic.Item).Type == CommandItem.Kind.none)
                        continue;

                    List<ExecCommand> execcommands = new List<ExecCommand>();
                    execcommands.Add(new ExecCommand(ic.Item, ic.Key, ic.Result));
                    if (!VersionWeatherTyping.InstanceApp.IMPlugin())
                    {
                        _localplayer.InputCommand(new ExecCommand(ic.Item, ic.Key, ic.Result));
                    }
                    _localplayer.PrePlayer.AddActions(execcommands);
                }
            }
            // Cleared after the loop, so each queued command is handed over exactly once.
            _actions.Clear();
        }

        /// <summary>
        /// ローカルプレイヤー先行入力
        /// </summary>
        private void PreExecLocalPlayer()
        {
            // Takes every pending look-ahead command, then judges it only while the local player
            // is in GameStateGame. Commands taken in other states are dropped.
            List<ExecCommand> commands = new List<ExecCommand>();
            while (_localplayer.PrePlayer.HasAction())
            {
                _localplayer.PrePlayer.GetActions(commands);//ここで全部探査
            }
            bool duplicate = false;
            if (_localplayer.GetState() == GameStateGame.Instance)
            {
                foreach (ExecCommand command in commands)
                {
                    //キーを判定

                    CommandItem.Result result = CommandItem.Result.None;
                    // The local player's StartTime is stamped by the first command of the game. A
                    // zero value means it has not started typing.
                    if (_localplayer.StartTime == 0)
                    {
                        _localplayer.StartTime = WeatherTypingApplication.CurrentTime;
                    }
                    if (!_localplayer.IsRetired)
                    {
                        // Once the PrePlayer has accepted the whole word, later commands are
                        // ignored until the next word, so no extra Miss is produced.
                        if (!_localplayer.PrePlayer.IsAccept())
                        {
                            // Non-key commands are not judged. With the plugin they are forwarded
                            // with a None result.
                            if (command.Type != CommandItem.Kind.key)
                            {
                                if (VersionWeatherTyping.InstanceApp.IMPlugin())
                                {
                                    _localplayer.InputCommand(new ExecCommand(command.Type, 0, CommandItem.Result.None));
                                }
                                continue;
                            }
                            // Escape is not typed into the word. With the plugin it is forwarded
                            // with an End result, which the state handles.
                            if (command.Key == (int)WTKeyCode.KEY_ESCAPE)
                            {
                                if (VersionWeatherTyping.InstanceApp.IMPlugin())
                                {
                                    _localplayer.InputCommand(new ExecCommand(command.Type, command.Key, CommandItem.Result.End));
                                }
                                continue;
                            }
                            // Accept when the key completes the word, stamping EndTime; Ok for a
                            // correct key mid-word. Either way the type sound plays.
                            if (_localplayer.PrePlayer.Input(command.Key, CommandItem.Result.None))
                            {
                                if (_localplayer.PrePlayer.IsAccept())
                                {
                                    result = CommandItem.Result.Accept;
                                    _localplayer.EndTime = WeatherTypingApplication.CurrentTime;
                                }
                                else
                                {
                                    result = CommandItem.Result.Ok;
                                }
                                PlaySound("type");
                            }
                            else
                            {
                                // A rejected key plays the miss sound and is judged Miss.
                                if (command.Type != CommandItem.Kind.key)
                                {
                                    result = CommandItem.Result.None;
                                }
                                else if (command.Key == (int)WTKeyCode.KEY_ESCAPE)
                                {
                                    result = CommandItem.Result.End;
                                }
                                else if (!_localplayer.PrePlayer.IsAccept())//受け入れ時のMissを発生させないため
                                {   // ミス音を鳴らす
                                    PlaySound("miss");
                                    result = CommandItem.Result.Miss;
                                }
                            }
                            if (command.Type == CommandItem.Kind.key && command.Key != (int)WTKeyCode.KEY_ESCAPE)
                            {
                                duplicate = true;
                            }
                            _localplayer.UpdateDisplayString();

                            // With the plugin, the judged key is queued on the local player, so
                            // the result travels in the next action message to peers and into the
                            // replay.
                            if (VersionWeatherTyping.InstanceApp.IMPlugin())
                            {
                                _localplayer.InputCommand(new ExecCommand(CommandItem.Kind.key, command.Key, result));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs one player's actions for the current frame through its state. Key commands go to
        /// OnKey, which may set nextword or remove. Other commands go to OnCommand, which may set
        /// end or remove. The caller initializes end and remove; only nextword is reset here.
        /// </summary>
        private void ExecPlayer(Player player, ref bool nextword, ref bool end, ref bool remove)
        {
            nextword = false;
            List<ExecCommand> commands = new List<ExecCommand>();
            // Takes all of the player's pending actions in one call.
            player.GetActions(commands);//ここで全部探査
            foreach (ExecCommand command in commands)
            {
                if (command.Type == CommandItem.Kind.key)
                {
                    ExecCommand retcommand = player.GetState().OnKey(player, command.Key, command.Result, ref nextword, ref remove);
                    if (retcommand.Type != CommandItem.Kind.none)
                    {
                        List<ExecCommand> execcommands = new List<ExecCommand>();
                        execcommands.Add(retcommand);
                        // A follow-up command returned by the state for the local player is queued
                        // on it and on its PrePlayer. It goes out in a later action message, and
                        // the look-ahead stays in step. Follow-ups for other players are dropped.
                        if (player.Kind == Player.PlayerKind.Local)
                        {
                            _localplayer.InputCommand(retcommand);
                            _localplayer.PrePlayer.AddActions(execcommands);
                        }
                    }
                }
                else
                {
                    ExecCommand retcommand = player.GetState().OnCommand(player, command.Type, ref end, ref remove);
                    if (retcommand.Type != CommandItem.Kind.none)
                    {
                        List<ExecCommand> execcommands = new List<ExecCommand>();
                        execcommands.Add(retcommand);
                        if (player.Kind == Player.PlayerKind.Local)
                        {
                            _localplayer.InputCommand(retcommand);
                            _localplayer.PrePlayer.AddActions(execcommands);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Feeds recorded messages into OnReceive at the pace of the replay clock. Returns false
        /// when the replay should end.
        /// </summary>
        private bool ProcReplayCommand()
        {
            // リプレイ終了ならfalse
            if (_messageholder.IsEnd)
            {
                // Once the recording is exhausted, frames keep running only while the number of
                // players with pending actions equals the number of remote players. For example, 2
                // remotes both holding actions gives 2 == 2 and keeps going.
                if (_players.Count(x => x.HasAction()) == _players.Count(x => x is PlayerRemote))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

            // ローカルプレイヤー初期化
            if (_localplayer == null)
            {
                // The first call creates the local player from WTClient's ID, so InitP2P must have
                // run. It then starts the replay clock from zero with empty per-player times.
                OnAddPlayer(new P2PMessageAddPlayer()
                {
                    PlayerID = WTClient.PlayerID,
                    PlayerName = WeatherTypingConfig.Instance.PlayerName,
                    PlayerColor = WeatherTypingConfig.Instance.PlayerColor,
                    Version = ApplicationVersion.Instance.GetVersion()
                });
                _lasttime = WeatherTypingApplication.CurrentTime;
                _currenttime = 0;
                _currenttimes.Clear();
            }

            if (_localplayer != null)
            {
                // 以後リタイアしてたら終了
                if (_localplayer.IsRetired)
                {
                    // A retired local player stops the replay.
                    return false;
                }
            }

            // 時間計算
            long currenttime = WeatherTypingApplication.CurrentTime;
            // Real elapsed time is scaled by FPSRate. For example, 16 ms becomes 80 ms at rate 5,
            // and 16 ms becomes 3 ms at rate -5 (integer division). Rates 0 and 1 leave it
            // unchanged.
            long spantime = currenttime - _lasttime;
            if (FPSRate > 0)
                spantime *= FPSRate;
            else if (FPSRate < 0)
                spantime /= -FPSRate;
            _currenttime += spantime;
            _lasttime = currenttime;

            do
            {
                P2PMessage message = _messageholder.Current();
                if (message is P2PMessageAction)
                {
                    // A player's consumed time starts at 0, so that player's first action is
                    // released as soon as its frame is reached.
                    if (!_currenttimes.ContainsKey(message.PlayerID))
                    {
                        _currenttimes.Add(message.PlayerID, 0);
                    }

                    P2PMessageAction action = message as P2PMessageAction;
                    // An action waits while the replay clock is behind the time already consumed
                    // by its sender. For example, after a 50 ms delta, the next one waits until
                    // _currenttime reaches 50.
                    if (_currenttime < _currenttimes[message.PlayerID])
                        break;
                    // An action also waits until the live frame counter has reached the frame it
                    // was recorded on.
                    if (_frame < action.Frame)
                        break;

                    // The released action pushes its sender's time forward by its TimeDelta.
                    _currenttimes[message.PlayerID] += action.TimeDelta;
                }
                else if (_players.Count(x => x.HasAction()) == _players.Count)
                    break;

                // Reached for released actions and for other messages. A non-action message is
                // held while every player already has actions queued.
                this.OnReceive(message);
                _messageholder.Next();
            } while (!_messageholder.IsEnd);

            return true;
        }

        /// <summary>
        /// ステートチェンジ
        /// </summary>
        public void ChangeState(Player player, GameState gamestate)
        {
            //現在のステートのDestroy
            if (player.GetState() != null)
            {
                // The old state cleans up before the new one initializes, and the player is
                // switched only after Init.
                player.GetState().Destroy(player);
            }

            // 次のステートのInit
            if (gamestate != null)
            {
                gamestate.Init(player);
            }

            // Only the local player mirrors the change onto its PrePlayer and moves the UI to the
            // state's page. Dispatcher.Invoke blocks until navigation has run on the UI thread.
            player.ChangeMode(gamestate);
            if (player == _localplayer)
            {
				if (_localplayer.PrePlayer.GetState() != null)
                _localplayer.PrePlayer.GetState().Destroy(_localplayer.PrePlayer);
            
                if (gamestate != null)
                    gamestate.Init(_localplayer.PrePlayer);
                if (gamestate != null)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        this._navigator.Navigate(gamestate.GeneratePage());
                    });
                }
            }
            // Entering GameStateGame restarts the wait-period clock used by InWaitTime.
            if (gamestate == GameStateGame.Instance)
            {
                _wordstart = WeatherTypingApplication.CurrentTime;
            }
        }

        public void Navigate(Page page)
        {
            // Does nothing until SetNavigator has been called.
            if (_navigator != null)
                _navigator.Navigate(page);
        }

        /// <summary>
        /// 履歴読み込み
        /// </summary>
        public async Task ReadHistory()
        {
            // The history is emptied first. If reading throws an IOException, the history stays
            // empty and _readed stays false, so WriteHistory will not overwrite the file.
            _history.Clear();

            try
            {
                Common.IO.File historyfile = new Common.IO.File(Path.Combine(PathManager.GetWritePath(), ResourceManager.Instance.GetString("HistoryName")));
                if (!historyfile.IsExist())
                {
                    // A missing history file counts as read, so a first run can still save.
                    _readed = true;
                    return;
                }

                // The reader is chosen by the factory from the file itself before reading into
                // _history.
                await (new HistoryReaderFactory()).CreateHistoryReader(historyfile).Read(_history, historyfile);
                _readed = true;
            }
            catch (System.IO.IOException e)
            {
                LogWriter.Instance.Out("Application: Read history failed [" + e.Message + "]", LogWriter.LogLevel.ERROR);
            }
        }

        /// <summary>
        /// 履歴取得
        /// </summary>
        public History GetHistory()
        {
            return _history;
        }

        /// <summary>
        /// 履歴書き込み
        /// </summary>
        public async Task WriteHistory()
        {
            // Replays never change the stored history.
            if (this.GetGameMode() == GameMode.Replay)
                return;

            if(!_readed)
            {
                LogWriter.Instance.Out("Application: Not read history so cancel writing.", LogWriter.LogLevel.ERROR);
                return;
            }

            LogWriter.Instance.Out("Application: Write history begin", LogWriter.LogLevel.DEBUG);
            bool success = false;

            // Up to five attempts. IO and access errors each wait 100 ms on the calling thread
            // before retrying. Any other exception leaves the method.
            for (int i = 0; i < 5; ++i)
            {
                try
                {
                    // Writing to a .tmp file first keeps the old history intact until the new one
                    // is complete. Only then is the old file deleted and the temporary file
                    // renamed over it.
                    Common.IO.File fileTmp = Common.IO.File.Create(Path.Combine(PathManager.GetWritePath(), ResourceManager.Instance.GetString("HistoryName") + ".tmp"));
                    await (new HistoryWriterFactory()).CreateHistoryWriter(fileTmp).Write(_history, fileTmp);
                    Common.IO.File historyfile = new Common.IO.File(Path.Combine(PathManager.GetWritePath(), ResourceManager.Instance.GetString("HistoryName")));
                    if (historyfile.IsExist())
                    {
                        historyfile.Delete();
                    }
                    fileTmp.Rename(Path.Combine(PathManager.GetWritePath(), ResourceManager.Instance.GetString("HistoryName")));
                    LogWriter.Instance.Out("Application: Write history end", LogWriter.LogLevel.DEBUG);
                    success = true;
                }
                catch (System.IO.IOException e)
                {
                    LogWriter.Instance.Out("Application: Write history failed [" + e.Message + "]", LogWriter.LogLevel.ERROR);
                    System.Threading.Thread.Sleep(100);
                    continue;
                }
                catch (UnauthorizedAccessException e)
                {
                    LogWriter.Instance.Out("Application: Write history failed [" + e.Message + "]", LogWriter.LogLevel.ERROR);
                    System.Threading.Thread.Sleep(100);
                    continue;
                }

                // Reached only after a successful write, which stops the retry loop.
                break;
            }

            // After five failed attempts the user is told the score was not saved.
            if (!success)
            {
                this.OnError(ResourceManager.Instance.GetString("ErrorScoreSave"));
            }
        }

        /// <summary>
        /// 履歴最終出力
        /// </summary>
        public HistoryItem OutputHistory()
        {
            // Builds the scored record of the finished game from every player still in _players,
            // then folds it into the history.
            HistoryItem historyitem = new HistoryItem();
            historyitem.Version = VersionWeatherTyping.InstanceApp.GetVersion();
            // Word metadata is only filled in when a word pack was loaded. OnGameInfo may have
            // blanked name and author.
            if (_words != null)
            {
                historyitem.WordAuthor = _wordauthor;
                historyitem.WordLanguage = _wordlanguage;
                historyitem.WordName = _wordname;
            }
            historyitem.Date = DateTime.Now;
            historyitem.Words = WeatherTypingConfig.Instance.RuleTmp.Words;
            foreach (Player player in _players)
            {
                HistoryItem.PlayerScore playerscore = new HistoryItem.PlayerScore();
                historyitem.PlayerScores.Add(playerscore);
                playerscore.PlayerType = player.GetKindName();
                playerscore.Name = player.Name;
                playerscore.Color = player.PlayerColor;
                double speed = 0;
                if (player.Totaltime != 0)
                {
                    // Inputs per minute of total time, scaled by SPEED_ADJUST. For example, 300
                    // inputs over a Totaltime of 60000 gives 300 before scaling. A zero Totaltime
                    // leaves speed at 0.
                    speed = (60000.0 * player.InputType) / player.Totaltime;
                    speed *= History.SPEED_ADJUST;
                }
                playerscore.Speed = (int)speed;
                playerscore.SpeedHistory = player.SpeedHistory;

                double accuracy = 0;
                if (player.InputType + player.Miss != 0)
                {
                    // Share of correct inputs in percent, truncated. For example, 300 inputs and
                    // 20 misses give 30000/320 = 93.75, stored as 93. No inputs and no misses give
                    // 0.
                    accuracy = ((double)100 * player.InputType) / (player.InputType + player.Miss);
                }
                playerscore.Accuracy = (int)accuracy;
                playerscore.AccuracyHistory = player.AccuracyHistory;
                playerscore.Complete = player.Complete;
                playerscore.CompleteHistory = player.CompleteHistory;
                playerscore.InputMethodName = player.CurrentInputMethod.Name;
                playerscore.InputMethodAuthor = player.CurrentInputMethod.Author;
                playerscore.InputMethodVersion = player.CurrentInputMethod.Version;
                playerscore.InputMethodWeight = player.CurrentInputMethod.Weight;
                playerscore.Languages = player.WordLanguages;
            }
            try
            {
                if (this.GetGameMode() != GameMode.Replay)
                {
                    // Outside replay the item is calculated and inserted into the history unless
                    // the input method factory is in dev mode. A replay only calculates, so its
                    // result page still has figures.
                    _history.Calc(historyitem, true);
                    if (!InputMethodFactory.IsDevMode)
                        _history.Insert(historyitem, false);
                }
                else
                {
                    _history.Calc(historyitem, false);
                }
            }
            catch (System.IO.IOException e)
            {
                LogWriter.Instance.Out("Application: Write history failed [" + e.Message ?? "", LogWriter.LogLevel.ERROR);
            }
            return historyitem;
        }

        public async Task<string> ReadReplay(string filename)
        {
            try
            {
                // Replays are loaded from the replay folder. The string Read returns is passed on
                // to the caller.
                Common.IO.File file = new Common.IO.File(Path.Combine(Path.Combine(PathManager.GetWritePath(), ResourceManager.Instance.GetString("FolderReplay")), filename));
                return await (_messageholder.Read(file));
            }
            catch (Exception e)
            {
                LogWriter.Instance.Out("Application: Can't open replay[" + filename + " [" + e.Message ?? "", LogWriter.LogLevel.ERROR);
                // Any failure becomes a new exception whose message is the localized replay-open
                // error followed by the original text.
                throw new Exception(ResourceManager.Instance.GetString("ErrorReplayOpen") + e.Message);
            }
        }

        protected async Task<string> WriteReplay(string checkCode)
        {
            // Nothing is saved when watching a replay, when saving is off, or when no messages
            // were recorded.
            if (this.GetGameMode() == GameMode.Replay)
                return null;
            if (!WeatherTypingConfig.Instance.IsSaveReplay || _messageholder.Size == 0)
                return null;

            DateTime now = DateTime.Now;
            string folder = Path.Combine(PathManager.GetWritePath(), ResourceManager.Instance.GetString("FolderReplay"));
            // Timestamped name: four-digit year, then two-digit month, day, hour, minute and
            // second, three-digit milliseconds, and the replay extension.
            string filename = String.Format("{0:D4}{1:D2}{2:D2}{3:D2}{4:D2}{5:D2}{6:D3}.{7}",
                now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second, now.Millisecond, ResourceManager.Instance.GetString("ReplayExt"));

            if (!new Folder(folder).IsExist())
            {
                Folder.Create(folder);
            }

            string path = Path.Combine(folder, filename);

            try
            {
                Common.IO.File file = new Common.IO.File(path);
                await(_messageholder.Write(file, checkCode));
                // Only the file name is returned. GameOver stores it in the HistoryItem, relative
                // to the replay folder.
                return filename;
            }
            catch (System.IO.IOException e)
            {
                LogWriter.Instance.Out("Application: Can't open replay[" + path + " [" + e.Message ?? "", LogWriter.LogLevel.ERROR);
                // An IO failure only logs. The history then carries no replay name.
                return null;
            }
        }

        /// <summary>
        /// プレイヤー追加
        /// </summary>
        private Player AddPlayer(string id, string name, Color playerColor, Player.PlayerKind kind)
        {
            // Creates the player subclass for the kind. A CPU takes its speed from the config.
            Player player = null;
            if (kind == Player.PlayerKind.Local)
            {
                player = new PlayerLocal();
            }
            else if (kind == Player.PlayerKind.Remote)
            {
                player = new PlayerRemote();
            }
            else if (kind == Player.PlayerKind.CPU)
            {
                player = new PlayerCPU(WeatherTypingConfig.Instance.CPUSpeed);
            }
            player.ID = id;
            player.Name = name;
            player.PlayerColor = playerColor;
            // Inserts in ID order: the position is the count of existing IDs that compare lower.
            // For example, IDs "a" and "c" with a new "b" give position 1. The round-robin word
            // choice follows this order.
            int pos = _players.Count(x => x.ID.CompareTo(id) < 0);
            _players.Insert(pos, player);
            LogWriter.Instance.Out("Application: Player[" + name + "]:" + id + " added", LogWriter.LogLevel.DEBUG);

            // A Local kind becomes _localplayer, replacing any earlier one.
            if (kind == Player.PlayerKind.Local)
            {
                this.SetLocalPlayer((PlayerLocal)player);
            }

            // Each player gets an empty offer slot that ReceiveWord checks. The round-robin cursor
            // restarts over the new list.
            _receiveword[player] = null;
            _wordchoice = _players.GetEnumerator();

            if (ChangePlayer != null)
            {
                ChangePlayer();
            }

            return player;
        }

        /// <summary>
        /// プレイヤー削除
        /// </summary>
        public void DestroyPlayer(string id)
        {
            // Removes the first player with this exact ID. An unknown ID removes nothing but still
            // rebuilds the cursor (after the first word) and raises ChangePlayer.
            IEnumerator<Player> e = _players.GetEnumerator();
            while (e.MoveNext())
            {
                Player player = e.Current;
                if (player.ID == id)
                {
                    LogWriter.Instance.Out("Application: Player[" + player.Name + ":" + id + "] deleted", LogWriter.LogLevel.DEBUG);

                    // プレイヤーを消す
                    if (player.GetState() != null)
                    {
                        // The player's current state is destroyed before the player leaves the
                        // list.
                        player.GetState().Destroy(player);
                    }
                    // Losing the local player makes Exec return early on later frames.
                    if (player == _localplayer)
                    {
                        _localplayer = null;
                    }

                    // The offer slot is emptied but kept as a key. ReceiveWord still clears it,
                    // though it only waits on players in _players.
                    _receiveword[player] = null;
                    lock (this)
                    {
                        _players.Remove(player);
                    }

                    if (_players.Count == 0)
                    {
                        break;
                    }

                    // The loop stops right after the removal, because the enumerator cannot
                    // continue over a modified collection.
                    break;
                }
            }

            // Once word choice has started, the cursor is rebuilt, because the old enumerator over
            // _players is no longer usable.
            if (_wordchoiceInit)
                _wordchoice = _players.GetEnumerator();

            if (ChangePlayer != null)
            {
                ChangePlayer();
            }
        }

        /// <summary>
        /// プレイヤー名を取得
        /// </summary>
        public String GetPlayerName()
        {
            return _playername;
        }

        /// <summary>
        /// ローカルプレイヤー取得
        /// </summary>
        public PlayerLocal GetLocalPlayer()
        {
            return _localplayer;
        }

        /// <summary>
        /// ローカルプレイヤー設定
        /// </summary>
        public void SetLocalPlayer(PlayerLocal player)
        {
            // Called by AddPlayer for a Local kind. Nothing here adds the player to _players.
            _localplayer = player;
        }

        /// <summary>
        /// プレイヤーリスト取得
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<Player> GetPlayers()
        {
            return _players;
        }

        public void SetPlayerLevel()
        {
            // The level is derived from the stored history for the local player's current input
            // method, then set on _localplayer.
            PlayerLevel playerLevel = PlayerLevel.CalcLevel(_history, GetLocalPlayer().CurrentInputMethod);
            LogWriter.Instance.Out("Application: LocalPlayer[" + _localplayer.Name
                + " level:" + playerLevel.DisplayString + "]", LogWriter.LogLevel.DEBUG);
            if (_localplayer != null)
            {
                _localplayer.Level = playerLevel;
            }
        }

        /// <summary>
        /// ウェイト時間中かどうかを判定する
        /// </summary>
        private bool InWaitTime(Player player)
        {
            // During a sped-up replay, waiting periods are skipped entirely.
            if ((this.GetGameMode() == GameMode.Replay && this.Toggle > 0))
                return false;

            // Waiting while less time has passed since _wordstart than the player's own wait time.
            // For example, with a wait of 1000 and 400 elapsed, it returns true.
            if ((WeatherTypingApplication.CurrentTime - _wordstart) < player.CalcWaitTime())
                return true;

            return false;
        }

        /// <summary>
        /// 単語ファイルを取得します
        /// </summary>
        public String GetWordFile()
        {
            return _wordfile;
        }

        /// <summary>
        /// 単語ファイルを設定します
        /// </summary>
        public void SetWordFile(String wordfile)
        {
            // The name is resolved inside the word folder, and the word pack is rebuilt at once.
            _wordfile = Path.Combine(PathManager.GetWritePath(), ResourceManager.Instance.GetString("FolderWord"), wordfile);
            CreateWord();
        }

        /// <summary>
        /// タイミング周りの初期化
        /// </summary>
        private async Task InitWord(bool next)
        {
            // With next, every player goes to GameStateWaitWord with no word and WaitTime set, and
            // this client offers a fresh word from its pack. Without next, only pending keys are
            // cleared, which is how the game-ending paths call it.
            if (next)
            {
                // 現在保持しているのが単語なら破棄
                foreach (Player player in _players)
                {
                    ChangeState(player, GameStateWaitWord.Instance);
                }
                if (_word != null)
                {
                    _word = null;
                }
                foreach (Player player in _players)
                {
                    player.SetWord(null, "", "");
                    player.WaitTime = true;
                }

                // The PrePlayer loses its word too, so look-ahead input stops until ReceiveWord
                // sets the new one. This requires a local player.
                _localplayer.PrePlayer.SetWord(null, "", "");

                // A replay takes its words from recorded messages, so no offer is drawn or sent.
                if (this.GetGameMode() != GameMode.Replay)
                {
                    Words.Word newword = await _words.NextWord();
                    SendWord(newword);
                }
            }
            else
            {
                ClearKey();
            }
        }

        /// <summary>
        /// 単語ファイルを再構築
        /// </summary>
        public void CreateWord()
        {
            // The Words object is reused and cleared, then filled from the source. Its name,
            // author and language are copied for history and game info.
            if (_words == null)
            {
                _words = new Words();
            }
            _words.Clear();
            WordSource wordsource = new WordSourceFactory().CreateWordSource(_wordfile, false, null);

            _words.Init(wordsource);
            _wordname = _words.WordName;
            _wordauthor = _words.WordAuthor;
            _wordlanguage = _words.WordLanguage;
        }

        /// <summary>
        /// P2Pメッセージ送信
        /// </summary>
        private void SendMessage(P2PMessage message)
        {
            // Without a P2P client the message is dropped.
            if (WTClient == null)
                return;
            WTClient.Send(message);
        }

        /// <summary>
        /// アクション送信
        /// </summary>
        private void SendAction()
        {
            // Players are snapshotted under the lock, because removal elsewhere changes _players.
            // Each player builds its own action message, and players that return null send
            // nothing.
            List<Player> copyPlayers = new List<Player>();
            lock (this)
            {
                copyPlayers.AddRange(_players);
            };
            foreach (Player player in copyPlayers)
            {
                P2PMessageAction message = player.CreateActionMessage();
                if (message != null)
                {
                    LogWriter.Instance.Out("typeAction[all] message[" + _frame.ToString() + "] before send", LogWriter.LogLevel.DEBUG2);
                    this.SendMessage(message);
                    LogWriter.Instance.Out("typeAction[all] message[" + _frame.ToString() + "] after send", LogWriter.LogLevel.DEBUG2);
                }
            }
        }

        /// <summary>
        /// 単語送信
        /// </summary>
        private void SendWord(Words.Word word)
        {
            // In a replay nothing is sent. Otherwise each player may build an offer message for
            // the word, and those returning null are skipped.
            if (this.GetGameMode() == GameMode.Replay)
                return;

            foreach (Player player in _players)
            {
                P2PMessageWord message = player.CreateWordMessage(word);
                if (message != null)
                {
                    LogWriter.Instance.Out("typeWord[all] before send", LogWriter.LogLevel.DEBUG);
                    this.SendMessage(message);
                    LogWriter.Instance.Out("typeWord[all] after send", LogWriter.LogLevel.DEBUG);
                }
            }

            LogWriter.Instance.Out("-------------------------------", LogWriter.LogLevel.INFORMATION);
            LogWriter.Instance.Out("kanji[" + word.Kanji + "]", LogWriter.LogLevel.INFORMATION);
            LogWriter.Instance.Out("hira[" + word.Hira + "]", LogWriter.LogLevel.INFORMATION);
            LogWriter.Instance.Out("-------------------------------", LogWriter.LogLevel.INFORMATION);
        }

        /// <summary>
        /// ゲーム情報送信
        /// </summary>
        public void SendGameInfo()
        {
            // A replay only consumes recorded game info. It never sends its own.
            if (this.GetGameMode() == GameMode.Replay)
                return;

            LogWriter.Instance.Out("Application: GameInfo before send", LogWriter.LogLevel.DEBUG);
            P2PMessageGameInfo message = new P2PMessageGameInfo() { PlayerID = _localplayer.ID };
            message.Version = 405;
            LogWriter.Instance.Out("Application: GameInfo old version[" + message.Version + "]", LogWriter.LogLevel.DEBUG);
            message.WordAuthor = _words.WordAuthor;
            LogWriter.Instance.Out("Application: GameInfo WordAuthor[" + message.WordAuthor + "]", LogWriter.LogLevel.DEBUG);
            message.WordName = _words.WordName;
            LogWriter.Instance.Out("Application: GameInfo WordName[" + message.WordName + "]", LogWriter.LogLevel.DEBUG);

            // Host, Single and CPU games mark the message as coming from the host. Only
            // host-marked messages make receivers adopt the rule in OnGameInfo.
            if (_gamemode == GameMode.BattleHost || _gamemode == GameMode.Single || _gamemode == GameMode.CPU)
            {
                message.Host = true;
            }
            else
            {
                message.Host = false;
            }

            // The active rule is serialized into the message's Rule list, which OnGameInfo reads
            // back with FromBinary.
            WeatherTypingConfig.Instance.Rule.ToBinary(message.Rule);
            LogWriter.Instance.Out("rule[" + WeatherTypingConfig.Instance.Rule.ToString() + "]", LogWriter.LogLevel.DEBUG);
            LogWriter.Instance.Out("typeGameInfo[all] before send", LogWriter.LogLevel.DEBUG);
            SendMessage(message);
            LogWriter.Instance.Out("typeGameInfo[all] after send", LogWriter.LogLevel.DEBUG);
        }

        /// <summary>
        /// プレイヤー情報送信
        /// </summary>
        private void SendPlayerInfo()
        {
            // In a replay nothing is sent. Otherwise the local player's info goes out, and in CPU
            // mode the CPU's info follows, since it has no peer of its own to send it.
            if (this.GetGameMode() == GameMode.Replay)
                return;

            P2PMessagePlayerInfo messageLocal = _localplayer.CreatePlayerInfoMessage();

            LogWriter.Instance.Out("typePlayerInfo[all] before send", LogWriter.LogLevel.DEBUG);
            SendMessage(messageLocal);
            LogWriter.Instance.Out("typePlayerInfo[all] after send", LogWriter.LogLevel.DEBUG);

            // ついでにCPUへプレイヤー情報を送信しておく
            if (this.GetGameMode() == GameMode.CPU)
            {
                // Uses the first PlayerCPU in the list. CPU mode adds it in OnStartApp before this
                // runs.
                Player playerCPU = _players.First(x => x is PlayerCPU);
                if (playerCPU != null)
                {
                    P2PMessagePlayerInfo messageCPU = playerCPU.CreatePlayerInfoMessage();
                    LogWriter.Instance.Out("typePlayerInfo[all] before send", LogWriter.LogLevel.DEBUG);
                    SendMessage(messageCPU);
                    LogWriter.Instance.Out("typePlayerInfo[all] after send", LogWriter.LogLevel.DEBUG);
                }
            }
        }

        /// <summary>
        /// メッセージ受信
        /// </summary>
        public void OnReceive(P2PMessage message)
        {
            // Every received message is handled inside UIDispatcher.UIDispatch. Any exception
            // shows an error and ends the game without writing history.
            UIDispatcher.UIDispatch(async delegate()
            {
                bool gameover = false;
                try
                {
                    LogWriter.Instance.Out("Application: Receive", LogWriter.LogLevel.DEBUG2);
                    //エラーメッセージ
                    if (message is P2PMessageError)
                    {
                        // An error addressed to the local player, or to nobody in particular,
                        // closes the application. Errors for other players are ignored, and no
                        // error message is recorded for replay.
                        P2PMessageError p2p = message as P2PMessageError;
                        if (!String.IsNullOrEmpty(p2p.Destination))
                        {
                            if (p2p.Destination == _localplayer.ID)
                            {
                                OnErrorAndExit(p2p.Message);
                            }
                        }
                        else
                        {
                            OnErrorAndExit(p2p.Message);
                        }
                        return;
                    }

                    // Every other message, including player joins and leaves, is recorded when
                    // replay saving is on. A replay rebuilds the whole session from them.
                    if ((this.GetGameMode() != GameMode.Replay) && WeatherTypingConfig.Instance.IsSaveReplay)
                    {
                        _messageholder.Add(message);
                    }

                    //プレイヤーの追加/消去
                    if (message is P2PMessageAddPlayer)
                    {
                        // Joins and leaves are handled before the sender lookup, because the
                        // sender may not be a player yet.
                        OnAddPlayer(message as P2PMessageAddPlayer);
                        return;
                    }
                    else if (message is P2PMessageRemovePlayer)
                    {
                        OnRemovePlayer(message as P2PMessageRemovePlayer);
                        return;
                    }

                    // The sender is matched case-insensitively by ID. A message whose ID matches
                    // no player, or more than one, is dropped.
                    IEnumerable<Player> target = (from player in _players
                                                  where player.ID.Equals(message.PlayerID, StringComparison.InvariantCultureIgnoreCase)
                                                  select player);
                    if (target.Count() != 1)
                        return;

                    Player recvplayer = target.First();

                    if (message is P2PMessageAction)
                    {
                        // Only the local player's own action deltas count towards Playtime. In a
                        // local replay none are counted.
                        if (this.GetGameMode() != GameMode.Replay || !WeatherTypingConfig.Instance.ReplayLocal)
                        {
                            if (recvplayer == _localplayer)
                            {
                                Playtime += (message as P2PMessageAction).TimeDelta;
                            }
                        }
                        // Before GameStart has run, any player sending actions is marked as
                        // waiting.
                        if(!Synched)
                        {
                            if (!recvplayer.IsWaiting)
                                recvplayer.IsWaiting = true;
                        }
                        OnAction(recvplayer, message as P2PMessageAction);
                        return;
                    }

                    if (message is P2PMessageWord)
                    {
                        OnWord(recvplayer, message as P2PMessageWord);
                        return;
                    }

                    if (message is P2PMessageGameInfo)
                    {
                        OnGameInfo(recvplayer, message as P2PMessageGameInfo);
                        return;
                    }

                    //PlayerInfo
                    if (message is P2PMessagePlayerInfo)
                    {
                        OnPlayerInfo(recvplayer, message as P2PMessagePlayerInfo);
                        return;
                    }
                }
                catch (Exception e)
                {
                    LogWriter.Instance.Out("Application: Error[" + e.Message + "]", LogWriter.LogLevel.ERROR);
                    LogWriter.Instance.StackTrace(e);

                    OnError(e.Message);
                    gameover = true;
                }
                // The game is ended after the catch, outside the failed handler, and without
                // history.
                if (gameover)
                {
                    await GameOver(false);
                }
            });
        }

        /// <summary>
        /// プレイヤー追加可否
        /// </summary>
        public string CanAddPlayer()
        {
            // Returns null to accept a joining peer, or a localized reason to refuse. Refused once
            // the game has started or the player limit is reached.
            if (this.Started)
            {
                return ResourceManager.Instance.GetString("ErrorAlreadyStarted");
            }

            int maxPlayer = WeatherTypingConfig.Instance.MaxPlayer;
            // A replay gets one extra slot, because ProcReplayCommand adds the viewing local
            // player on top of the recorded ones.
            if (this.GetGameMode() == GameMode.Replay)
                ++maxPlayer;

            if (this.GetPlayers().Count() >= maxPlayer)
            {
                return ResourceManager.Instance.GetString("ErrorPlayerLimit");
            }
            return null;
        }

        /// <summary>
        /// プレイヤー追加Handler
        /// </summary>
        public void OnAddPlayer(P2PMessageAddPlayer message)
        {
            // The message for this client's own ID creates the local player. Its color is then
            // taken from the config rather than the message.
            if (message.PlayerID.Equals(WTClient.PlayerID, StringComparison.InvariantCultureIgnoreCase))
            {
                AddPlayer(message.PlayerID, message.PlayerName, message.PlayerColor, Player.PlayerKind.Local);
                 _localplayer.PlayerColor = WeatherTypingConfig.Instance.PlayerColor;
                // リプレイモードの場合はインプットメソッドを初期化
                if (this.GetGameMode() == GameMode.Replay)
                {
                    // In a replay, OnStartApp skips input method setup, so it happens here from
                    // the viewer's own config.
                    _localplayer.InitInputMethod(WeatherTypingConfig.Instance.UserInputMethod, WeatherTypingConfig.Instance.UserKeyCustom[WeatherTypingConfig.Instance.UserInputMethod], WeatherTypingConfig.Instance.UserInputCustom[WeatherTypingConfig.Instance.UserInputMethod], WeatherTypingConfig.Instance.UserKeyboard[WeatherTypingConfig.Instance.UserInputMethod]);
                    _localplayer.PrePlayer.InitInputMethod(WeatherTypingConfig.Instance.UserInputMethod, WeatherTypingConfig.Instance.UserKeyCustom[WeatherTypingConfig.Instance.UserInputMethod], WeatherTypingConfig.Instance.UserInputCustom[WeatherTypingConfig.Instance.UserInputMethod], WeatherTypingConfig.Instance.UserKeyboard[WeatherTypingConfig.Instance.UserInputMethod]);
                }
            }
            else if (message.PlayerID.Equals(PlayerCPU.CPUID, StringComparison.InvariantCultureIgnoreCase) && this.GetGameMode() != GameMode.Replay)
            {
                // The CPU ID becomes a CPU player with the CPU input settings only outside replay.
                // In a replay the recorded CPU falls through and plays back as a remote player.
                Player player = AddPlayer(message.PlayerID, message.PlayerName, message.PlayerColor, Player.PlayerKind.CPU);
                player.InitInputMethod(WeatherTypingConfig.Instance.CPUInputMethod, WeatherTypingConfig.Instance.CPUKeyCustom[WeatherTypingConfig.Instance.CPUInputMethod], WeatherTypingConfig.Instance.CPUInputCustom[WeatherTypingConfig.Instance.CPUInputMethod], WeatherTypingConfig.Instance.CPUKeyboard[WeatherTypingConfig.Instance.CPUInputMethod]);
            }
            else
            {
                // The remote's version narrows the shared version. A message carrying no version
                // (zero) falls back to a fixed value.
                if (message.Version != 0)
                    ApplicationVersion.Instance.AdjustVersion(message.Version);
                else
                    ApplicationVersion.Instance.AdjustVersion(404);
                AddPlayer(message.PlayerID, message.PlayerName, message.PlayerColor, Player.PlayerKind.Remote);
            }
        }

        /// <summary>
        /// プレイヤー削除Handler
        /// </summary>
        public void OnRemovePlayer(P2PMessageRemovePlayer message)
        {
            DestroyPlayer(message.PlayerID);
        }

        /// <summary>
        /// アクションHandler
        /// </summary>
        public void OnAction(Player player, P2PMessageAction message)
        {
            LogWriter.Instance.Out("typeAction[" + player.Name + "] frame[" + message.Frame.ToString() + "] time[" + message.Time.ToString() + "] delta[" + message.TimeDelta.ToString() +  "] arrived", LogWriter.LogLevel.DEBUG2);
            List<ExecCommand> actions = new List<ExecCommand>();
            for (int i = 0; i < message.Input.Count(); ++i)
            {
                // Each packed input holds the result in bits 24-31, the kind in bits 16-23 and the
                // key in the low 16 bits. For example, 0x02010041 unpacks to result 2, kind 1, key
                // 0x41.
                actions.Add(new ExecCommand((CommandItem.Kind)(0xFF & message.Input[i] >> 16), 0xFFFF & message.Input[i], (CommandItem.Result)(0xFF & message.Input[i] >> 24)));
            }
            player.AddActions(actions);
            // The time carried by the message is added to the player's total, which later feeds
            // the speed in OutputHistory.
            player.AddTotalTime(message.Time);
            // A message carrying only an input string or caret position, with no inputs, still
            // refreshes the display, as long as the player then has both values.
            if(message.InputString != null || message.Position.HasValue)
            {
                if (message.InputString != null)
                    player.InputString = message.InputString;
                if (message.Position.HasValue)
                    player.Position = message.Position;
                if((message.Input.Count() == 0))
                {
                    if(player.InputString != null)
                    {
                        if (player.Position.HasValue)
                        {
                            player.UpdateDisplayString();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 単語Handler
        /// </summary>
        public void OnWord(Player player, P2PMessageWord message)
        {
            LogWriter.Instance.Out("typeWord[" + player.Name + "] arrived", LogWriter.LogLevel.INFORMATION);
            // The first word offer starts the round-robin cursor. From then on DestroyPlayer keeps
            // rebuilding it.
            if (!_wordchoiceInit)
            {
                _wordchoice = _players.GetEnumerator();
                _wordchoiceInit = true;
            }

            Words.Word word = new Words.Word();
            word.Language = message.Language;
            word.Kanji = message.Kanji;
            word.Hira = message.Hira;

            LogWriter.Instance.Out("Application: Word arrived", LogWriter.LogLevel.INFORMATION);
            LogWriter.Instance.Out("-------------------------------", LogWriter.LogLevel.INFORMATION);
            LogWriter.Instance.Out("kanji[" + word.Kanji + "]", LogWriter.LogLevel.INFORMATION);
            LogWriter.Instance.Out("hira[" + word.Hira + "]", LogWriter.LogLevel.INFORMATION);
            LogWriter.Instance.Out("-------------------------------", LogWriter.LogLevel.INFORMATION);

            // The sender's offer replaces any earlier one. ReceiveWord waits until every player
            // has one.
            _receiveword[player] = word;
        }

        /// <summary>
        /// ゲーム情報Handler
        /// </summary>
        public void OnGameInfo(Player player, P2PMessageGameInfo message)
        {
            LogWriter.Instance.Out("typeGameInfo[" + player.Name + "] arrived", LogWriter.LogLevel.DEBUG);
            int clientVersion = message.Version;
            LogWriter.Instance.Out("Application: version" + clientVersion, LogWriter.LogLevel.DEBUG);

            // パックの同期チェック
            String author = message.WordAuthor;
            LogWriter.Instance.Out("Application: WordAuthor[" + author + "]", LogWriter.LogLevel.DEBUG);
            String name = message.WordName;
            LogWriter.Instance.Out("Application: WordName[" + name + "]", LogWriter.LogLevel.DEBUG);
            // A peer on a different pack blanks name and author, so the history does not credit
            // either pack.
            if (name != _wordname || author != _wordauthor)
            {
                LogWriter.Instance.Out("Application: Word differ", LogWriter.LogLevel.DEBUG);
                _wordname = "";
                _wordauthor = "";
            }

            if (message.Host)
            {
                int ruleCount = message.Rule.Count();
                // The first Rule entry gives the count to copy, capped by the list length. For
                // example, Rule[0] 5 on a 7-entry list copies entries 0-4, and on a 3-entry list
                // copies all three. An empty list copies nothing.
                int copyCount = ruleCount > 0 ? Math.Min(message.Rule[0], ruleCount) : 0;
                List<int> table = new List<int>();
                for (int i = 0; i < copyCount; ++i)
                {
                    table.Add(message.Rule[i]);
                }
                // The host's rule is loaded into RuleTmp. That is what OutputHistory and the
                // word-count end check in Exec read.
                WeatherTypingConfig.Instance.RuleTmp.FromBinary(table);
                LogWriter.Instance.Out("Rule[" + WeatherTypingConfig.Instance.Rule.ToString() + "]", LogWriter.LogLevel.DEBUG);
            }

            // クライアント時バージョン見て切断
            if (this.GetGameMode() != GameMode.Single && this.GetGameMode() != GameMode.Replay && !VersionWeatherTyping.InstanceApp.EnableConnect(message.Version))
            {
                string error = String.Format(ResourceManager.Instance.GetString("ErrorInvalidVersion"), player.Name);
                // In a networked game, an incompatible peer is sent an error addressed to it. Its
                // OnReceive then closes that peer's application.
                this.SendMessage(new P2PMessageError() { PlayerID = _localplayer.ID, Message = error, Destination = player.ID });
                LogWriter.Instance.Out("Application: Version check error. local[" + VersionWeatherTyping.InstanceApp.GetVersion() + "] remote[" + clientVersion + "]", LogWriter.LogLevel.ERROR);
            }

            // リプレイファイルバージョン見て例外発生
            if (this.GetGameMode() == GameMode.Replay && !VersionWeatherTyping.InstanceApp.EnableReplay(message.Version))
            {
                LogWriter.Instance.Out("Application: Replay version check error. local[" + VersionWeatherTyping.InstanceApp.GetVersion() + "] replay[" + clientVersion + "]", LogWriter.LogLevel.ERROR);
                // An incompatible replay throws. OnReceive catches it and ends the game without
                // history.
                throw new Exception(ResourceManager.Instance.GetString("ErrorInvalidReplay"));
            }

            // リプレイファイルバージョンをセット
            VersionWeatherTyping.InstanceApp.AdjustVersion(clientVersion);
        }

        /// <summary>
        /// プレイヤー情報Handler
        /// </summary>
        public void OnPlayerInfo(Player player, P2PMessagePlayerInfo message)
        {
            LogWriter.Instance.Out("typePlayerInfo[" + player.Name + "] arrived", LogWriter.LogLevel.DEBUG);

            // The name is only taken from player info when the negotiated version carries it.
            if (VersionWeatherTyping.InstanceApp.NameInPlayerInfo())
                player.Name = message.PlayerName;

            player.PlayerColor = message.PlayerColor;

            int handicap = message.Handicap;
            player.Handicap = handicap;
            LogWriter.Instance.Out("Application: Player[" + player.Name + "] handicap:" + handicap, LogWriter.LogLevel.DEBUG);
            // Handicap arrives in tenths. For example, 15 becomes 1.5.
            player.Handicap = ((double)handicap) / 10;

            int level = message.Level;
            // The level is restored from its raw integer form.
            player.Level.FromRaw(level);
            LogWriter.Instance.Out("Application: Player[" + player.Name + "] level:" + level, LogWriter.LogLevel.DEBUG);

            // Only the first player info sets up an input method. Later ones only update name,
            // color, handicap and level.
            if (player.IsInitInputMethod)
            {
                return;
            }

            // With the plugin, only the method's identity is kept. No key or input custom is
            // built, because judged results arrive inside the action messages.
            if (VersionWeatherTyping.InstanceApp.IMPlugin())
            {
                player.InitInputMethod(new InputMethodLocal()
                {
                    Author = message.InputMethodAuthor,
                    Name = message.InputMethodName,
                    Version = message.InputMethodVersion,
                    Weight = message.InputMethodWeight
                }, null, null, null);
                return;
            }

            // Currentインプットメソッドの取得
            InputMethod currentinputmethod = InputMethodFactory.Find(message.InputMethodAuthor, message.InputMethodName, message.InputMethodVersion);
            // An input method this installation lacks is fatal for the game. The exception ends it
            // through OnReceive.
            if (currentinputmethod == null)
            {
                LogWriter.Instance.Out("Application: No InputMethod[" + message.InputMethodAuthor + "," + message.InputMethodName + "," + message.InputMethodVersion + "]", LogWriter.LogLevel.ERROR);
                throw new Exception(String.Format(ResourceManager.Instance.GetString("ErrorNoInputMethod"), player.Name, message.InputMethodName));
            }
            else
            {
                LogWriter.Instance.Out("Application: Player[" + player.Name + "] InputMethod[" + currentinputmethod.ID + "]", LogWriter.LogLevel.DEBUG);
            }

            // The peer's customization is rebuilt with this installation's own filters, then
            // filled from the message's key and input custom data.
            IKeyCustom keycustom = currentinputmethod.KeyFilter.CreateKeyCustom();
            IInputCustom inputcustom = currentinputmethod.InputFilter.CreateInputCustom();

            // Both customizations must derive from MarshalByRefObject, otherwise the game is
            // aborted with a plugin security error.
            if (!(keycustom is MarshalByRefObject && inputcustom is MarshalByRefObject))
            {
                LogWriter.Instance.Out("Application: Plugin custom is not MarshalByRefObject[" + message.InputMethodAuthor + "," + message.InputMethodName + "," + message.InputMethodVersion + "]", LogWriter.LogLevel.ERROR);
                throw new Exception(String.Format(ResourceManager.Instance.GetString("ErrorPluginSecurity"), message.InputMethodName));
            }

            (new KeyCustomReader()).Read(currentinputmethod.KeyFilter, keycustom, message.KeyCustom);
            (new InputCustomReader()).Read(inputcustom, message.InputCustom);

            // キーボード情報
            InputKeyboardImpl currentkeyboard = InputKeyboardFactory.Find(message.InputKeyboardAuthor, message.InputKeyboardName, message.InputKeyboardVersion);

            // Input customs created for peers are kept in _inputCustoms.
            _inputCustoms.Add(inputcustom);
            player.InitInputMethod(currentinputmethod, keycustom, inputcustom, currentkeyboard);
            LogWriter.Instance.Out("InputMethod Config", LogWriter.LogLevel.DEBUG);

            // インプットキーボード取得
            player.CurrentKeyboard = InputKeyboardFactory.Find(message.InputKeyboardAuthor, message.InputKeyboardName, message.InputKeyboardVersion);
            // A missing keyboard throws only after InitInputMethod has run, so the player keeps
            // the method but the game still ends.
            if (player.CurrentKeyboard == null)
            {
                LogWriter.Instance.Out("Application: No Keyboard[" + message.InputKeyboardAuthor + ":" + message.InputKeyboardName + ":" + message.InputKeyboardVersion + "]", LogWriter.LogLevel.ERROR);
                throw new Exception(String.Format(ResourceManager.Instance.GetString("ErrorNoInputKeyboard"), player.Name, message.InputKeyboardName));
            }
            else
            {
                LogWriter.Instance.Out("Application: Player[" + player.Name + "] InputKeyboard[" + player.CurrentKeyboard.ID + "]", LogWriter.LogLevel.DEBUG);
            }
        }

        /// <summary>
        /// 単語Handler
        /// </summary>
        public void ReceiveWord()
        {
            // Proceeds only when every player has an offered word. In a replay the viewing local
            // player is exempt, since it never offers one.
            bool validword = true;
            foreach (Player player in _players)
            {
                if (!_receiveword.ContainsKey(player) || _receiveword[player] == null)
                {
                    if (this.GetGameMode() != GameMode.Replay || player != _localplayer)
                    {
                        validword = false;
                    }
                }
            }
            if (!validword)
                return;

            // 次のプレイヤーを取得して選ぶ
            if (!_wordchoice.MoveNext())
            {
                // Advancing past the end wraps to the first player. With players A, B and C,
                // rounds pick A, B, C, A, and so on.
                _wordchoice.Reset();
                _wordchoice.MoveNext();
            }
            // In a replay the viewer never supplies the word, so the cursor skips the local player
            // once more, wrapping if needed.
            if (this.GetGameMode() == GameMode.Replay && _wordchoice.Current == _localplayer)
            {
                if (!_wordchoice.MoveNext())
                {
                    _wordchoice.Reset();
                    _wordchoice.MoveNext();
                }
            }

            Player choice = (Player)_wordchoice.Current;

            // The chosen player's offer becomes the word, and every slot is emptied for the next
            // round.
            foreach (Player player in new List<Player>(_receiveword.Keys))
            {
                if (player == choice)
                {
                    if (_word != null)
                    {
                        _word = null;
                    }
                    _word = _receiveword[player];
                    _receiveword[player] = null;
                }
                else
                {
                    _receiveword[player] = null;
                }
            }

            LogWriter.Instance.Out("A word chosen", LogWriter.LogLevel.DEBUG);
            LogWriter.Instance.Out("language[" + _word.Language + "]", LogWriter.LogLevel.INFORMATION);
            LogWriter.Instance.Out("kanji[" + _word.Kanji + "]", LogWriter.LogLevel.INFORMATION);
            LogWriter.Instance.Out("hira[" + _word.Hira + "]", LogWriter.LogLevel.INFORMATION);

            // Clears the shared input automaton before any player sets the new word.
            InputAutomaton.Clear();

            // Every player and the local PrePlayer get the same language, kanji and reading, and
            // each starts a new wait period.
            foreach (Player player in _players)
            {
                player.SetWord(_word.Language, _word.Kanji, _word.Hira);
                player.WaitTime = true;
            }

            _localplayer.PrePlayer.SetWord(_word.Language, _word.Kanji, _word.Hira);
            
            foreach (Player player in _players)
            {
                // カウント開始
                if (!player.IsStarted)
                {
                    // A player that has not started yet goes through the countdown first. A
                    // started player goes straight into play with the wait clock restarted.
                    ChangeState(player, GameStateCount.Instance);
                }
                else
                {
                    _wordstart = WeatherTypingApplication.CurrentTime;
                    ChangeState(player, GameStateGame.Instance);
                }
            }
            // Recorded after the state change. Keys left from the previous word are then dropped.
            WordHistory.Add(_word.Kanji);
            ClearKey();
        }

        /// <summary>
        /// 単語取得
        /// </summary>
        public Words GetWords()
        {
            return _words;
        }

        /// <summary>
        /// 単語取得
        /// </summary>
        public Words.Word GetWord()
        {
            return _word;
        }

        /// <summary>
        /// ゲームモードをセット
        /// </summary>
        /// <param name="mode"></param>
        public void SetGameMode(GameMode mode)
        {
            // Must be set before OnInitApp and InitP2P, which branch on it.
            _gamemode = mode;
        }

        /// <summary>
        /// ゲームモードを取得
        /// </summary>
        /// <returns>ゲームモード</returns>
        public GameMode GetGameMode()
        {
            return _gamemode;
        }

        /// <summary>
        /// キー入力Handler
        /// </summary>
        public bool OnKey(int key)
        {
            // Without the plugin, numeric keypad codes are mapped to their main-keyboard
            // equivalents before queueing.
            if (!VersionWeatherTyping.InstanceApp.IMPlugin())
            {
                if (KeyCodeHelper.TenkeyMap.ContainsKey(key))
                    key = KeyCodeHelper.TenkeyMap[key];
            }
            InputCommand ic = new InputCommand(InputCommand.CommandType.key, CommandItem.Kind.key, key, CommandItem.Result.None);
            // Input is only queued under the lock. Exec applies it on its next pass, and the
            // method always reports the key as handled.
            lock (this)
            {
                _actions.Add(ic);
            }
            return true;
        }

        /// <summary>
        /// キー入力実行
        /// </summary>
        public void InputKey()
        {
            // Does nothing until the local player has an input method. This also requires a local
            // player.
            if (_localplayer.CurrentInputMethod == null)
                return;

            IntPtr pBuffer = IntPtr.Zero;
            int PollNum = 0;
            // Fetches the buffered native keyboard events as a pointer to PollNum consecutive
            // DIDEVICEOBJECTDATA records.
            Common.CommonNative.Instance.Functions.getKeyboard(ref pBuffer, ref PollNum);
            for (int i = 0; i < PollNum; ++i)
            {
                Common.CommonNative.DIDEVICEOBJECTDATA data = (Common.CommonNative.DIDEVICEOBJECTDATA)System.Runtime.InteropServices.Marshal.PtrToStructure(pBuffer, typeof(Common.CommonNative.DIDEVICEOBJECTDATA));
                // Each record is copied out, then the pointer steps by the struct size to the next
                // record.
                pBuffer = IntPtr.Add(pBuffer, System.Runtime.InteropServices.Marshal.SizeOf(typeof(Common.CommonNative.DIDEVICEOBJECTDATA)));

                // Offsets missing from NativeKeyMap are skipped.
                if(Common.CommonNative.Instance.NativeKeyMap.ContainsKey(data.dwOfs))
                {
                    int key = Common.CommonNative.Instance.NativeKeyMap[data.dwOfs];
                    // Bit 0x80 of dwData marks a press. A clear bit marks a release.
                    bool keydown = (data.dwData & 0x80) != 0;

                    // 制御キー（どれも下の Ctrl の判定とキーフィルタに渡す）
                    switch (key)
                    {
                        case KeyCodeHelper.DIK_LALT:
                        case KeyCodeHelper.DIK_RALT:
                        case KeyCodeHelper.DIK_LCONTROL:
                        case KeyCodeHelper.DIK_RCONTROL:
                        case KeyCodeHelper.DIK_LSHIFT:
                        case KeyCodeHelper.DIK_RSHIFT:
                        case KeyCodeHelper.DIK_SPACE:
                            break;
                    }

                    // CTRLキー
                    if (keydown && key == KeyCodeHelper.DIK_LCONTROL)
                    {
                        // Left Ctrl sets the Ctrl flag on press and clears it on release. Either
                        // Alt key clears it, so Ctrl+Alt combinations never zoom.
                        this._ctrl = true;
                    }
                    else if (!keydown && key == KeyCodeHelper.DIK_LCONTROL)
                    {
                        this._ctrl = false;
                    }
                    // CTRLキー
                    else if (keydown && (key == KeyCodeHelper.DIK_LALT || key == KeyCodeHelper.DIK_RALT))
                    {
                        this._ctrl = false;
                    }
                    // CTRLキー
                    else if (!keydown && (key == KeyCodeHelper.DIK_LALT || key == KeyCodeHelper.DIK_RALT))
                    {
                        this._ctrl = false;
                    }
                    // ズームアップ
                    else if (this._ctrl && keydown && key == KeyCodeHelper.DIK_EQUALS)
                    {
                        // With Ctrl held, = calls ZoomUp and - calls ZoomDown. The branches act on
                        // press and on release alike, and the key goes no further.
                        WeatherTypingConfig.Instance.ZoomUp();
                    }// ズームダウン
                    else if (this._ctrl && !keydown && key == KeyCodeHelper.DIK_EQUALS)
                    {
                        WeatherTypingConfig.Instance.ZoomUp();
                    }// ズームダウン
                    else if (this._ctrl && keydown && key == KeyCodeHelper.DIK_MINUS)
                    {
                        WeatherTypingConfig.Instance.ZoomDown();
                    }// ズームダウン
                    else if (this._ctrl && !keydown && key == KeyCodeHelper.DIK_MINUS)
                    {
                        WeatherTypingConfig.Instance.ZoomDown();
                    }// 加速/減速ボタン
                    else
                    {
                        // When watching someone else's replay, Left speeds up, Right slows down
                        // and Space is swallowed before reaching the key filter.
                        if (this.GetGameMode() == GameMode.Replay && !WeatherTypingConfig.Instance.ReplayLocal)
                        {
                            if (keydown && key == KeyCodeHelper.DIK_LEFT)
                            {
                                Speedup();
                                continue;
                            }
                            if (keydown && key == KeyCodeHelper.DIK_RIGHT)
                            {
                                Speeddown();
                                continue;
                            }
                            if (keydown && key == KeyCodeHelper.DIK_SPACE)
                                continue;
                        }

                        // The input method's key filter turns one physical event into zero or more
                        // logical keys, using the event time and the local key custom.
                        List<int> keys = _localplayer.CurrentInputMethod.KeyFilter.Convert(key, keydown, WeatherTypingApplication.CurrentTime, _localplayer.CurrentKeyCustom);
                        if (keys.Count > 0)
                        {
                            // Keys are dropped during the player's wait period in play and during
                            // the countdown. Everything else is queued through OnKey.
                            if (_localplayer.GetState() != GameStateGame.Instance || !InWaitTime(_localplayer))
                            {
                                if (_localplayer.GetState() != GameStateCount.Instance)
                                {
                                    foreach (int convertedKey in keys)
                                    {
                                        OnKey(convertedKey);
                                        LogWriter.Instance.Out(_localplayer.Name + ": event[" + convertedKey.ToString() + "] occured", LogWriter.LogLevel.DEBUG2);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 高速化
        /// </summary>
        public void Speedup()
        {
            // Speed cannot change during the countdown. Toggle stops at 1, so FPSRate reaches at
            // most 5. The running game state is told to update.
            if (_localplayer.GetState() == GameStateCount.Instance)
                return;

            if (Toggle < 1)
            {
                Toggle++;
            }
            FPSRate = Toggle * 5;
            if (_localplayer.GetState() == GameStateGame.Instance)
            {
                GameStateGame state = _localplayer.GetState() as GameStateGame;
                state.Update();
            }
        }

        /// <summary>
        /// 低速化
        /// </summary>
        public void Speeddown()
        {
            // Toggle stops at -1. From 1, one step gives rate 0, which ProcReplayCommand leaves
            // unscaled, and the next step gives -5, dividing elapsed time by 5.
            if (_localplayer.GetState() == GameStateCount.Instance)
                return;

            if (Toggle > -1)
            {
                Toggle--;
            }
            FPSRate = Toggle * 5;
            if (_localplayer.GetState() == GameStateGame.Instance)
            {
                GameStateGame state = _localplayer.GetState() as GameStateGame;
                state.Update();
            }
        }

        /// <summary>
        /// キーをリセットする
        /// </summary>
        public void ResetKey()
        {
            // Forgets a held Ctrl, so zoom shortcuts need a fresh press.
            _ctrl = false;
        }

        /// <summary>
        /// キーをクリアする
        /// </summary>

        private void ClearKey()
        {
            // Cancels every player's current word input, then drains and discards the local
            // look-ahead queue. Keystrokes from the last word cannot leak into the next.
            foreach (Player player in _players)
            {
                player.CancelWord();
            }

            if (_localplayer != null)
            {
                List<ExecCommand> commands = new List<ExecCommand>();
                while (_localplayer.PrePlayer.HasAction())
                {
                    _localplayer.PrePlayer.GetActions(commands);
                }
            }
        }

        /// <summary>
        /// タッチ入力Handler
        /// </summary>
        public bool OnTouch(CommandItem.Kind item)
        {
            // Touches are queued like keys. ProcExecCommand drops those the current state does not
            // handle.
            InputCommand ic = new InputCommand(InputCommand.CommandType.click, item, 0, CommandItem.Result.None);
            lock (this)
            {
                _actions.Add(ic);
            }
            return true;
        }

        private void UpdateConfig()
        {
            // Saves the config, so the settings a game started with are persisted.
            WeatherTypingConfig.Instance.WriteConfig();
        }

        public void PlaySound(string name)
        {
            // Silent when sound is off. Otherwise the named effect plays through
            // Dispatcher.Invoke, which blocks until it has been started on the UI thread.
            if (!WeatherTypingConfig.Instance.IsSound)
                return;
            if (_sounds[name] != null)
                Application.Current.Dispatcher.Invoke(() =>
                {
                    _sounds[name].Play();
                });
        }
    }
}
