/*
 * Builds the page where the player sets the rules before a game starts: replay saving, player,
 * input method, keyboard, word list, CPU speed and CPU input method, word count and win condition.
 * The constructor starts Init. Init reads history, builds one menu item per setting in a fixed
 * order that the index constants mirror, and loads the word list. OnPageLoaded awaits that task,
 * then filters the items by the current game mode and starts peer-to-peer. Each item's Tag holds
 * the set of game modes that show it, and Check and Save test the same set, so only visible
 * settings are validated and stored. Combo and text handlers raise IsOKEnabled so the OK button
 * re-runs Check, and OnCommand either saves and starts the game or navigates back.
 */
using com.garvilin.Common.IO;
using com.garvilin.Common.Log;
using com.garvilin.Common.Net;
using com.garvilin.Common.UI;
using com.garvilin.Common.Resource;
using com.garvilin.WeatherTyping.control;
using com.garvilin.WeatherTyping.game;
using com.garvilin.WeatherTyping.model;
using com.garvilin.WeatherTyping.model.input;
using com.garvilin.WeatherTyping.model.player;
using com.garvilin.WeatherTyping.model.word;
using com.garvilin.WeatherTyping.plugin.input;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Data;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Linq;
using System.Threading.Tasks;

namespace com.garvilin.WeatherTyping.view
{
    /// <summary>
    /// ルール編集の結果を返すメニューページ
    /// </summary>
    public partial class PageEditRule : PageBase, INotifyPropertyChanged, IKeyboardListener
    {
        #region private
        private P2PClient _client = null;
        /// <summary>
        /// Positions of each setting inside Items. They must match the order in which Init adds the
        /// items, because Check, Save and the handlers index Items directly with them. If the list
        /// in Init were reordered without these, casts such as "as MenuItemComboBox" would yield
        /// null or read the wrong setting.
        /// </summary>
        private const int ReplayLocalIndex = 0;
        private const int PlayerIndex = 1;
        private const int InputMethodIndex = 2;
        private const int InputKeyboardIndex = 3;
        private const int WordNameIndex = 4;
        private const int CPUSpeedIndex = 5;
        private const int CPUInputMethodIndex = 6;
        private const int WordCountIndex = 7;
        private const int WinAllIndex = 8;
        /// <summary>
        /// Page cached by the parameterless Instance. Reconstruct clears it, and the replay
        /// overload replaces it outright.
        /// </summary>
        private static PageEditRule _instance;
        #endregion
        #region property
        /// <summary>
        /// Setting Client raises a change for Members, not Client, so bindings on the player list
        /// read the application's players again.
        /// </summary>
        public P2PClient Client
        {
            get { return _client; }
            set
            {
                _client = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Members"));
            }
        }

        /// <summary>
        /// Init sets this after an await, so the change is announced for the list to show it.
        /// </summary>
        public ObservableCollection<MenuItemBase> Items
        {
            get { return _items; }
            set
            {
                _items = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Items"));
            }
        }
        public string Description
        {
            get { return _description; }
            set
            {
                _description = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Description"));
            }
        }

        /// <summary>
        /// Read from the application on every get and never cached, so a Members change
        /// notification is enough to refresh bound views.
        /// </summary>
        public IEnumerable<Player> Members
        {
            get
            {
                return WeatherTypingApplication.Instance.GetPlayers();
            }
        }

        public Uri TitleImage
        {
            get
            {
                // Picks the header image by game mode, and both battle modes share one image. The
                // file name comes from the resource strings and is appended to a pack URI under
                // resource/Image/. Any other mode, including None, yields null.
                switch (WeatherTypingApplication.Instance.GetGameMode())
                {
                    case WeatherTypingApplication.GameMode.Single:
                        return new Uri("pack://application:,,,/" + "resource/Image/" + ResourceManager.Instance.GetString("ImageSingle"));
                    case WeatherTypingApplication.GameMode.BattleHost:
                        return new Uri("pack://application:,,,/" + "resource/Image/" + ResourceManager.Instance.GetString("ImageBattle"));
                    case WeatherTypingApplication.GameMode.BattleClient:
                        return new Uri("pack://application:,,,/" + "resource/Image/" + ResourceManager.Instance.GetString("ImageBattle"));
                    case WeatherTypingApplication.GameMode.CPU:
                        return new Uri("pack://application:,,,/" + "resource/Image/" + ResourceManager.Instance.GetString("ImageCPU"));
                    case WeatherTypingApplication.GameMode.Replay:
                        return new Uri("pack://application:,,,/" + "resource/Image/" + ResourceManager.Instance.GetString("ImageReplay"));
                }
                return null;
            }
        }

        public bool IsOKEnabled
        {
            get
            {
                // Rules are checked in order. A started game disables OK. Replay enables it
                // without validation. Otherwise OK needs at least one player and a passing Check.
                // Check writes Error and Info, so every read of this property also refreshes those
                // messages.
                if(WeatherTypingApplication.Instance.Started)
                {
                    return false;
                }
                if (WeatherTypingApplication.Instance.GetGameMode() == WeatherTypingApplication.GameMode.Replay)
                {
                    return true;
                }
                // Count() walks the player sequence. With zero players, for example before anyone
                // has joined, OK stays disabled.
                if (WeatherTypingApplication.Instance.GetPlayers().Count() == 0)
                {
                    return false;
                }
                if (Check() == false)
                {
                    return false;
                }
                return true;
            }
            set
            {
                _isOKEnabled = value;
                // Raising IsOKEnabled makes bindings call the getter again, which recomputes the
                // state from the application and Check.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsOKEnabled"));
            }
        }

        //キャンセル可能か
        public bool IsCancelEnabled
        {
            get
            {
                //リプレイを直接開いた場合はキャンセルはありえない
                var param = ((App)Application.Current).Parameters;
                if (param.ContainsKey("replay"))
                {
                    return false;
                }
                //対戦の場合もキャンセルはありえない
                if (WeatherTypingApplication.Instance.GetGameMode() == WeatherTypingApplication.GameMode.BattleHost
                    || WeatherTypingApplication.Instance.GetGameMode() == WeatherTypingApplication.GameMode.BattleClient)
                {
                    return false;
                }
                return true;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Starts empty so the description pane shows nothing until a setting is selected.
        /// </summary>
        private string _description = "";

        private ObservableCollection<MenuItemBase> _items;

        /// <summary>
        /// Init in progress; OnPageLoaded waits for it, because the filter needs Items and StartP2P
        /// needs the client that Init creates.
        /// </summary>
        private Task _init;

        //単語
        private ObservableCollection<MenuItemComboBox.Item> _words = new ObservableCollection<MenuItemComboBox.Item>();

        #endregion

        #region singleton
        public static void Reconstruct()
        {
            // The next parameterless Instance call then builds a new page, which runs Init again
            // and rebuilds every item from the current configuration.
            _instance = null;
        }

        public static async Task<PageEditRule> Instance(string replay, string check)
        {
            // Always builds a fresh page, so its Init is already running when ReadReplay is
            // awaited.
            _instance = new PageEditRule();
            try
            {
                string result = await WeatherTypingApplication.Instance.ReadReplay(replay);
                // The check is skipped when check is null. Otherwise the replay read's result must
                // equal check ignoring case, so "ABC" matches "abc". A mismatch throws with the
                // localized open-error text.
                if (check != null && !result.Equals(check, StringComparison.InvariantCultureIgnoreCase))
                {
                    LogWriter.Instance.Out("PageRankingItem: OnReplay: Wrong Replay Data", LogWriter.LogLevel.ERROR);
                    throw new Exception(ResourceManager.Instance.GetString("ErrorReplayOpen"));
                }
            }
            catch (Exception ex)
            {
                // A failed read and a mismatch end the same way: the message goes to OnError and
                // the caller gets null. _instance has already been replaced by the new page.
                WeatherTypingApplication.Instance.OnError(ex.Message);
                return null;
            }
            return _instance;
        }

        public static PageEditRule Instance()
        {
            // Reuses the cached page only while the game mode is the same as on the last call.
            // _lastmode starts at None, so the first call in any other mode builds a new page. The
            // replay overload does not update _lastmode.
            if (WeatherTypingApplication.Instance.GetGameMode() != _lastmode)
            {
                Reconstruct();
                _lastmode = WeatherTypingApplication.Instance.GetGameMode();
            }
            if(_instance == null)
            {
                _instance = new PageEditRule();
            }
            return _instance;
        }

        private PageEditRule()
        {
            // DataContext is the page itself, so bindings resolve against this page's properties.
            InitializeComponent();
            DataContext = this;
            // Init is started, not awaited, and its task is kept so OnPageLoaded can wait for it.
            // An exception Init does not catch faults that task and is rethrown where it is
            // awaited.
            _init = Init();
        }

        private async Task Init()
        {
            // Items is assigned only after this await; OnPageLoaded awaits _init before it uses them.
            await WeatherTypingApplication.Instance.ReadHistory();

            //座席
            List<InputMethod> methods = InputMethodFactory.InputMethods.ToList();
            // Sorts by name, and for equal names by descending Version. With versions 3 and 5,
            // y.Version - x.Version is 2, so version 5 comes first. The de-duplicating loop below
            // then keeps the first usable entry per author and name.
            methods.Sort((x, y) =>
            {
                int value = string.Compare(x.Name, y.Name);
                if (value == 0)
                {
                    value = y.Version - x.Version;
                }
                return value;
            });

            //リプレイをローカルファイル化する？
            ObservableCollection<MenuItemComboBox.Item> replayLocal = new ObservableCollection<MenuItemComboBox.Item>();
            // Index 0 is Yes and 1 is No. Save and OnReplayLocalChanged compare the selection by
            // its resource text, not by index.
            replayLocal.Add(new MenuItemComboBox.Item { Name = ResourceManager.Instance.GetString("RuleReplayLocalYes") });
            replayLocal.Add(new MenuItemComboBox.Item { Name = ResourceManager.Instance.GetString("RuleReplayLocalNo") });
            MenuItemComboBox.Item replaySelected = null;
            if (WeatherTypingConfig.Instance.ReplayLocal == true)
            {
                replaySelected = replayLocal[0];
            }
            else
            {
                replaySelected = replayLocal[1];
            }

            //入力方式
            ObservableCollection<MenuItemInputMethod.InputMethodDisplay> inputMethods = new ObservableCollection<MenuItemInputMethod.InputMethodDisplay>();
            MenuItemInputMethod.InputMethodDisplay choicedMethod = null;
            foreach (InputMethod im in methods)
            {
                // An entry is added only if no earlier entry has the same author and name, the
                // plugin is loaded, and its own check passes. If the newest version fails either
                // test, an older version of the same plugin can still be added.
                if (inputMethods.Where(x => (x.InputMethod.Author == im.Author && x.InputMethod.Name == im.Name)).Count() <= 0
                    && im.IsLoaded == true
                    && im.CheckInputMethod() == true)
                {
                    MenuItemInputMethod.InputMethodDisplay item = new MenuItemInputMethod.InputMethodDisplay(im);
                    inputMethods.Add(item);
                    // Compares by reference with the configured method. If that method was skipped
                    // or fails its checks, nothing matches and the first entry is used below.
                    if (im == WeatherTypingConfig.Instance.UserInputMethod)
                    {
                        choicedMethod = item;
                    }
                }
            }

            // With no usable methods choicedMethod stays null, and Check reports ErrorInputMethod
            // in every mode that shows this item.
            if (choicedMethod == null && inputMethods.Count > 0)
            {
                choicedMethod = inputMethods.First();
            }
            //キーボード
            List<InputKeyboardImpl> keyboards = InputKeyboardFactory.InputKeyboards.ToList();
            // Same ordering as for input methods: by name, then newest version first.
            keyboards.Sort((x, y) =>
            {
                int value = string.Compare(x.Name, y.Name);
                if (value == 0)
                {
                    value = y.Version - x.Version;
                }
                return value;
            });

            ObservableCollection<InputKeyboard> inputKeyboards = new ObservableCollection<InputKeyboard>();
            InputKeyboard choicedKeyboard = null;
            foreach (InputKeyboardImpl im in keyboards)
            {
                if (inputKeyboards.Where(x => (x.Author == im.Author && x.Name == im.Name)).Count() <= 0
                    && im.IsLoaded == true
                    && im.CheckInputKeyboard() == true)
                {
                    inputKeyboards.Add(im);
                    // The configured keyboard is looked up under the user's input method as stored
                    // in configuration, not under choicedMethod chosen above.
                    if (im == WeatherTypingConfig.Instance.UserKeyboard[WeatherTypingConfig.Instance.UserInputMethod])
                    {
                        choicedKeyboard = im;
                    }
                }
            }
            if(choicedKeyboard == null && inputKeyboards.Count > 0)
            {
                choicedKeyboard = inputKeyboards.First();
            }
            //文字数
            ObservableCollection<MenuItemComboBox.Item> cpuSpeeds = new ObservableCollection<MenuItemComboBox.Item>();
            // Thirty choices from 50 to 1500 in steps of 50: (1500 - 50) / 50 + 1 = 30.
            for (int i = 50; i <= 1500; i += 50)
            {
                cpuSpeeds.Add(new MenuItemComboBox.Item { Name = i.ToString() });
            }
            MenuItemComboBox.Item defaultCPUSpeed = null;

            //デフォルトの文字数
            List<MenuItemComboBox.Item> savedSpeeds = cpuSpeeds.Where(x => x.Name == WeatherTypingConfig.Instance.CPUSpeed.ToString()).ToList();
            // The saved CPUSpeed is matched by its text. A saved 125, which is not a multiple of
            // 50, finds nothing and falls back to the first entry, 50.
            if (savedSpeeds.Count() == 1)
            {
                defaultCPUSpeed = savedSpeeds.First();
            }
            else
            {
                defaultCPUSpeed = cpuSpeeds.First();
            }

            //CPU用の座席
            ObservableCollection<MenuItemInputMethod.InputMethodDisplay> cpuInputMethods = new ObservableCollection<MenuItemInputMethod.InputMethodDisplay>();
            MenuItemInputMethod.InputMethodDisplay choicedCPUMethod = null;
            foreach (InputMethod im in methods)
            {
                if (cpuInputMethods.Where(x => (x.InputMethod.Author == im.Author && x.InputMethod.Name == im.Name)).Count() <= 0
                    && im.IsLoaded == true
                    && im.CheckInputMethod() == true)
                {
                    MenuItemInputMethod.InputMethodDisplay item = new MenuItemInputMethod.InputMethodDisplay(im);
                    cpuInputMethods.Add(item);
                    if (im == WeatherTypingConfig.Instance.CPUInputMethod)
                    {
                        choicedCPUMethod = item;
                    }
                }
            }
            // The Auto entry wraps a local input method that carries only the resource name. It is
            // added after the loaded methods, so it is always last. Save recognizes it by that
            // name.
            MenuItemInputMethod.InputMethodDisplay cpuAutoItem = new MenuItemInputMethod.InputMethodDisplay(new InputMethodLocal { Name = ResourceManager.Instance.GetString("RuleCPUInputMethodAuto") }); 
            cpuInputMethods.Add(cpuAutoItem);
            // CPUSameInputMethod overrides any matched method. Otherwise the fallback is the first
            // entry, which is the Auto entry itself when no plugin passed the filter.
            if (WeatherTypingConfig.Instance.CPUSameInputMethod == true)
            {
                choicedCPUMethod = cpuAutoItem;
            }
            else if(choicedCPUMethod == null)
            {
                choicedCPUMethod = cpuInputMethods.First();
            }

            ObservableCollection<MenuItemComboBox.Item> wordCounts = new ObservableCollection<MenuItemComboBox.Item>();
            MenuItemComboBox.Item choicedWordCount = null;
            for (int i = 10; i <= 100; i += 10)
            {
                MenuItemComboBox.Item entry = new MenuItemComboBox.Item { Name = i.ToString() };
                // Ten presets from 10 to 100. A saved count outside them, such as 25, leaves no
                // item selected, but the editable Text set from the same count still shows 25.
                if (i == WeatherTypingConfig.Instance.Rule.Words)
                {
                    choicedWordCount = entry;
                }
                wordCounts.Add(entry);
            }
            ObservableCollection<MenuItemComboBox.Item> winAll = new ObservableCollection<MenuItemComboBox.Item>();
            MenuItemComboBox.Item choicedWinAll = null;
            var totalPointItem = new MenuItemComboBox.Item { Name = ResourceManager.Instance.GetString("RuleWinAllTotalPoint"), Description = ResourceManager.Instance.GetString("RuleWinAllTotalPointDescription") };
            if (WeatherTypingConfig.Instance.Rule.WinAll == model.Rule.WinAllType.TotalPoint)
            {
                choicedWinAll = totalPointItem;
            }
            winAll.Add(totalPointItem);
            var wordsItem = new MenuItemComboBox.Item { Name = ResourceManager.Instance.GetString("RuleWinAllWords"), Description = ResourceManager.Instance.GetString("RuleWinAllWordsDescription") };
            if (WeatherTypingConfig.Instance.Rule.WinAll == model.Rule.WinAllType.Word)
            {
                choicedWinAll = wordsItem;
            }
            winAll.Add(wordsItem);
            // A saved win condition matching neither type falls back to total points.
            if (choicedWinAll == null)
            {
                choicedWinAll = totalPointItem;
            }
            // The order of this initializer defines the index constants, ReplayLocal at 0 through
            // WinAll at 8. Each Tag lists the modes in which that item is shown, checked and
            // saved.
            Items = new ObservableCollection<MenuItemBase>
            {
                new MenuItemComboBox()
                {
                    // InitEdit finds items by ID, and only WordCount and WinAll are looked up that
                    // way.
                    ID = "ReplayLocal",
                    Name = ResourceManager.Instance.GetString("RuleReplayLocal"),
                    Description = ResourceManager.Instance.GetString("RuleReplayLocalDescription"),
                    Items = replayLocal,
                    Selected = replaySelected,
                    Tag = new HashSet<WeatherTypingApplication.GameMode>() { WeatherTypingApplication.GameMode.Replay },
                    ComboChanged = OnReplayLocalChanged,
                    Text = replaySelected.Name
                },
                //キャラクター
                new MenuItemPlayer()
                {
                    ID = "Player",
                    Name = ResourceManager.Instance.GetString("RulePlayer"),
                    Description = ResourceManager.Instance.GetString("RulePlayerDescription"),
                    PlayerName = WeatherTypingConfig.Instance.PlayerName,
                    PlayerNameWatermark = ResourceManager.Instance.GetString("RulePlayerNameWatermark"),
                    PickedColor = WeatherTypingConfig.Instance.PlayerColor,
                    Tag = new HashSet<WeatherTypingApplication.GameMode>()
                    {
                        WeatherTypingApplication.GameMode.Single,
                        WeatherTypingApplication.GameMode.BattleHost,
                        WeatherTypingApplication.GameMode.BattleClient,
                        WeatherTypingApplication.GameMode.CPU,
                        WeatherTypingApplication.GameMode.Replay
                    },
                    TextChanged = OnTextChanged //OKボタンの有効判定を変更させるためのイベントハンドラ
                },
                //入力方式
                new MenuItemInputMethod()
                {
                    ID = "InputMethod",
                    Name = ResourceManager.Instance.GetString("RuleInputMethod"),
                    Description = ResourceManager.Instance.GetString("RuleInputMethodDescription"),
                    InputMethods = inputMethods,
                    SelectedInputMethod = choicedMethod,
                    Tag = new HashSet<WeatherTypingApplication.GameMode>()
                    {
                        WeatherTypingApplication.GameMode.Single,
                        WeatherTypingApplication.GameMode.BattleHost,
                        WeatherTypingApplication.GameMode.BattleClient,
                        WeatherTypingApplication.GameMode.CPU,
                        WeatherTypingApplication.GameMode.Replay
                    },
                    InputMethodChanged = OnInputMethodChanged
                },
                //キーボード
                new MenuItemInputKeyboard()
                {
                    ID = "InputKeyboard",
                    Name = ResourceManager.Instance.GetString("RuleInputKeyboard"),
                    Description = ResourceManager.Instance.GetString("RuleInputKeyboardDescription"),
                    InputKeyboards = inputKeyboards,
                    SelectedInputKeyboard = choicedKeyboard,
                    Tag = new HashSet<WeatherTypingApplication.GameMode>()
                    {
                        WeatherTypingApplication.GameMode.Single,
                        WeatherTypingApplication.GameMode.BattleHost,
                        WeatherTypingApplication.GameMode.BattleClient,
                        WeatherTypingApplication.GameMode.CPU,
                        WeatherTypingApplication.GameMode.Replay
                    },
                    InputKeyboardChanged = OnInputKeyboardChanged
                },
                //単語
                new MenuItemComboBox()
                {
                    ID = "Word",
                    Name = ResourceManager.Instance.GetString("RuleWord"),
                    Description = ResourceManager.Instance.GetString("RuleWordDescription"),
                    Items = _words,
                    Selected = null,
                    Tag = new HashSet<WeatherTypingApplication.GameMode>()
                    {
                        WeatherTypingApplication.GameMode.Single,
                        WeatherTypingApplication.GameMode.BattleHost,
                        WeatherTypingApplication.GameMode.BattleClient,
                        WeatherTypingApplication.GameMode.CPU
                    },
                    ComboChanged = OnWordChanged,
                    Text = ""
                },
                //1秒あたりの文字数
                new MenuItemComboBox()
                {
                    ID = "CPUSpeed",
                    Name = ResourceManager.Instance.GetString("RuleCPUSpeed"),
                    Description = ResourceManager.Instance.GetString("RuleCPUSpeedDescription"),
                    Items = cpuSpeeds,
                    Selected = defaultCPUSpeed,
                    Tag = new HashSet<WeatherTypingApplication.GameMode>()
                    {
                        WeatherTypingApplication.GameMode.CPU
                    },
                    ComboChanged = OnCPUSpeedChanged,
                    Text = defaultCPUSpeed.Name
                },
                //CPUの入力方式
                new MenuItemInputMethod()
                {
                    ID = "CPUInputMethod",
                    Name = ResourceManager.Instance.GetString("RuleCPUInputMethod"),
                    Description = ResourceManager.Instance.GetString("RuleCPUInputMethodDescription"),
                    InputMethods = cpuInputMethods,
                    SelectedInputMethod = choicedCPUMethod,
                    Tag = new HashSet<WeatherTypingApplication.GameMode>()
                    {
                        WeatherTypingApplication.GameMode.CPU,
                    },
                    InputMethodChanged = OnCPUInputMethodChanged
                },
                //文字数
                new MenuItemComboBox()
                {
                    ID = "WordCount",
                    Name = ResourceManager.Instance.GetString("RuleWordCount"),
                    Description = ResourceManager.Instance.GetString("RuleWordCountDescription"),
                    Items = wordCounts,
                    Selected = choicedWordCount,
                    Tag = new HashSet<WeatherTypingApplication.GameMode>()
                    {
                        WeatherTypingApplication.GameMode.Single,
                        WeatherTypingApplication.GameMode.BattleHost,
                        WeatherTypingApplication.GameMode.CPU
                    },
                    ComboChanged = OnWordCountSelectionChanged,
                    TextChanged = OnWordCountTextChanged,
                    IsEditable = true,
                    Text = WeatherTypingConfig.Instance.Rule.Words.ToString()
                },
                //勝利条件
                new MenuItemComboBox()
                {
                    ID = "WinAll",
                    Name = ResourceManager.Instance.GetString("RuleWinAll"),
                    Description = ResourceManager.Instance.GetString("RuleWinAllDescription"),
                    Items = winAll,
                    Selected = choicedWinAll,
                    Tag = new HashSet<WeatherTypingApplication.GameMode>()
                    {
                        WeatherTypingApplication.GameMode.BattleHost,
                        WeatherTypingApplication.GameMode.CPU,
                    },
                    ComboChanged = OnWinAllChanged,
                    Text = choicedWinAll.Name
                }
            };
            // Runs after Items is assigned, because InitEdit loops over Items and InitWord writes
            // into Items[WordNameIndex].
            InitEdit();
            // With no readable word list the page still opens; Save asks InitWord again on Start.
            try
            {
                // InitWord throws ErrorNoWord when no word file loads. The Word item then keeps a
                // null selection until Save calls InitWord again.
                InitWord();
            }
            catch (Exception ex)
            {
                WeatherTypingApplication.Instance.OnError(ex.Message);
            }
            // The last step of Init. StartP2P is called only from OnPageLoaded, after this task
            // has completed.
            WeatherTypingApplication.Instance.InitP2P();
        }

        public async void OnPageLoaded(object sender, RoutedEventArgs e)
        {
            // Waits for Init so Items exists before filtering. An exception from Init is rethrown
            // here, and because this is an async void handler it is not caught by a caller.
            await _init;
            UpdateFilter();
            //対戦
            WeatherTypingApplication.Instance.ChangePlayer += () =>
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsOKEnabled"));
            };
            WeatherTypingApplication.Instance.StartP2P();
        }

        private void UpdateFilter()
        {
            // The filter is set only when the list's ItemsSource is a ListCollectionView;
            // otherwise no item is hidden.
            ListCollectionView view = _ruleItems.ItemsSource as ListCollectionView;
            if (view != null)
            {
                // Shows an item only if its Tag set contains the game mode read at the time the
                // filter runs. For example, CPUSpeed is visible only in CPU mode.
                view.Filter = (x) => (
                    ((HashSet<WeatherTypingApplication.GameMode>)((MenuItemBase)x).Tag).Contains(WeatherTypingApplication.Instance.GetGameMode()
                ));
            }
        }

        /// <summary>
        /// Resets the pane splitter size, then decides whether WordCount and WinAll can be edited.
        /// They stay editable when there is no network client or this side is the battle host. In
        /// every other case they are locked. For example, BattleClient with a client gives false,
        /// and Single with no client gives true.
        /// </summary>
        public void InitEdit()
        {
            //ペインのサイズ初期化
            WeatherTypingConfig.Instance.SizeManager.SplitterInit(Rule);

            //対戦相手がまだ決まっていないか、CPUか、リプレイなら文字数と勝利条件は編集可能にする（勝利条件はホストのみ、文字数はホストとCPUのみ）
            bool isEditable = true;
            if(WeatherTypingApplication.Instance.WTClient == null)
            {
                isEditable = true;
            }
            else if (WeatherTypingApplication.Instance.GetGameMode() == WeatherTypingApplication.GameMode.BattleHost)
            {
                isEditable = true;
            }
            else
            {
                isEditable = false;
            }
            foreach (var item in Items)
            {
                if (item.ID == "WordCount" || item.ID == "WinAll")
                {
                    item.Editable = isEditable;
                }
            }
        }

        /// <summary>
        /// Refills the word list, then selects the configured word file, else the default file,
        /// else the first loaded file.
        /// </summary>
        private void InitWord()
        {
            List<string> filenames = new List<string>();
            List<int> indexMap = new List<int>();
            // indexMap holds indexes into filenames; only those files are loaded.
            WordSourceLocal.GetWordList(filenames, indexMap);
            // _words is the same collection the Word combo uses as its Items, so clearing and
            // refilling it updates that combo in place.
            _words.Clear();

            foreach (int i in indexMap)
            {
                // A file that throws IOException while being read is skipped, and the loop goes on
                // with the next index.
                try
                {
                    string path = System.IO.Path.Combine(PathManager.GetWritePath(), ResourceManager.Instance.GetString("FolderWord"), filenames[i]);
                    // Only the source's name, author, language and memo are copied into the
                    // display item. The WordSource object itself is not kept.
                    WordSource ws = new WordSourceFactory().CreateWordSource(path, true, null);
                    _words.Add(new WordDisplay()
                    {
                        FileName = filenames[i],
                        WordName = ws.Name,
                        Author = ws.Author,
                        Language = ws.Language,
                        Memo = ws.Memo,
                    });
                }
                catch(IOException)
                {

                }
            }

            WordDisplay selected = null;
            // WordName and DefaultWord from configuration are matched against file names, not
            // display names.
            IEnumerable<WordDisplay> words = _words.Cast<WordDisplay>().Where(x => (x.FileName == WeatherTypingConfig.Instance.WordName));
            if (words.Count() == 0)
            {
                words = _words.Cast<WordDisplay>().Where(x => (x.FileName == WeatherTypingConfig.Instance.DefaultWord));
            }
            // Needs exactly one match. Any other count falls through to the first loaded word.
            if(words.Count() == 1)
            {
                selected = words.First();
            }
            else if(_words.Count() > 0)
            {
                selected = _words.First() as WordDisplay;
            }
            else
            {
                // Thrown before the selection is touched, so the Word item keeps whatever it held
                // before.
                throw new Exception(ResourceManager.Instance.GetString("ErrorNoWord"));
            }
            MenuItemComboBox item = Items[WordNameIndex] as MenuItemComboBox;
            item.Selected = selected;
            // Text gets the display name through WordDisplay.Name, which returns WordName.
            item.Text = selected.Name;
        }
        #endregion

        #region inputCheck
        //エラー検出
        public virtual string Info
        {
            get { return _info; }
            set
            {
                _info = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Info"));
            }
        }

        public virtual string Error
        {
            get { return _error; }
            set
            {
                _error = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Error"));
            }
        }
        
        private bool _isOKEnabled = true;

        /// <summary>
        /// Backing fields for Info and Error. Check writes the first failed rule's text to Error
        /// and clears Info on every failure.
        /// </summary>
        private string _info;
        private string _error;

        /// <summary>
        /// Validates in a fixed order and stops at the first failure: player name, input method,
        /// keyboard, word count, then language. The method, keyboard and word-count rules apply
        /// only when the current mode is in that item's Tag. On success Error is cleared; in battle
        /// modes Info gets the battle help text, and in other modes Info keeps its earlier value.
        /// </summary>
        public bool Check()
        {
            //プレイヤー名がブランクの場合
            MenuItemPlayer player = Items[PlayerIndex] as MenuItemPlayer;
            // Runs in every mode and rejects only an empty string. A null name passes, and so does
            // a player item that fails the cast.
            if (player != null && player.PlayerName == "")
            {
                Error = ResourceManager.Instance.GetString("ErrorPlayerName");
                Info = "";
                return false;
            }

            //座席が選択されていない場合
            if(((HashSet<WeatherTypingApplication.GameMode>)Items[InputMethodIndex].Tag).Contains(WeatherTypingApplication.Instance.GetGameMode()))
            {
                if ((Items[InputMethodIndex] as MenuItemInputMethod).SelectedInputMethod == null)
                {
                    Error = ResourceManager.Instance.GetString("ErrorInputMethod");
                    Info = "";
                    return false;
                }
            }

            //キーボードが選択されていない場合
            if (((HashSet<WeatherTypingApplication.GameMode>)Items[InputKeyboardIndex].Tag).Contains(WeatherTypingApplication.Instance.GetGameMode()))
            {
                if ((Items[InputKeyboardIndex] as MenuItemInputKeyboard).SelectedInputKeyboard == null)
                {
                    Error = ResourceManager.Instance.GetString("ErrorInputKeyboard");
                    Info = "";
                    return false;
                }
            }

            if (((HashSet<WeatherTypingApplication.GameMode>)Items[WordCountIndex].Tag).Contains(WeatherTypingApplication.Instance.GetGameMode()))
            {
                int result = 0;
                // Validates the typed Text, not the selected preset. For a range of 10 to 100,
                // "25" passes, "150" gives ErrorWordCountRange, and "abc" or an empty box gives
                // ErrorWordCount.
                if (int.TryParse((Items[WordCountIndex] as MenuItemComboBox).Text, out result))
                {
                    if (result < WeatherTypingConfig.Instance.WordsMin || result > WeatherTypingConfig.Instance.WordsMax)
                    {
                        // The range message is formatted with the minimum as the first argument
                        // and the maximum as the second.
                        Error = string.Format(ResourceManager.Instance.GetString("ErrorWordCountRange"), WeatherTypingConfig.Instance.WordsMin, WeatherTypingConfig.Instance.WordsMax);
                        Info = "";
                        return false;
                    }
                }
                else
                {
                    //文字数の入力が間違っている
                    Error = ResourceManager.Instance.GetString("ErrorWordCount");
                    Info = "";
                    return false;
                }
            }

            //単語が対応する言語に含まれていない場合
            if (CheckLanguage() == false)
            {
                Error = ResourceManager.Instance.GetString("ErrorLanguage");
                Info = "";
                return false;
            }

            //問題なければこちらに到達
            Error = "";
            // Battle help is shown only once every rule has passed.
            if (WeatherTypingApplication.Instance.GetGameMode() == WeatherTypingApplication.GameMode.BattleHost
                || WeatherTypingApplication.Instance.GetGameMode() == WeatherTypingApplication.GameMode.BattleClient)
            {
                Info = ResourceManager.Instance.GetString("BattleHelp");
            }
            return true;
        }
        #endregion

        #region save
        /// <summary>
        /// Copies each visible setting into configuration, using the same Tag test as Check. The
        /// order matters: the keyboard and key mappings are stored under UserInputMethod, which the
        /// input-method step sets just before. The Auto CPU choice also copies that same value.
        /// </summary>
        public void Save(bool commit)
        {
            //リプレイ保存モード反映
            if (((HashSet<WeatherTypingApplication.GameMode>)Items[ReplayLocalIndex].Tag).Contains(WeatherTypingApplication.Instance.GetGameMode()))
            {
                MenuItemComboBox item = Items[ReplayLocalIndex] as MenuItemComboBox;
                // Matched by resource text. A selection matching neither text leaves ReplayLocal
                // unchanged.
                if (item.Selected.Name == ResourceManager.Instance.GetString("RuleReplayLocalYes"))
                {
                    WeatherTypingConfig.Instance.ReplayLocal = true;
                }
                else if (item.Selected.Name == ResourceManager.Instance.GetString("RuleReplayLocalNo"))
                {
                    WeatherTypingConfig.Instance.ReplayLocal = false;
                }
            }

            //プレイヤー反映
            if (((HashSet<WeatherTypingApplication.GameMode>)Items[PlayerIndex].Tag).Contains(WeatherTypingApplication.Instance.GetGameMode()))
            {
                MenuItemPlayer mip = Items[PlayerIndex] as MenuItemPlayer;
                WeatherTypingConfig.Instance.PlayerName = mip.PlayerName;
                WeatherTypingConfig.Instance.PlayerColor = mip.PickedColor;
            }

            //入力方式反映
            if (((HashSet<WeatherTypingApplication.GameMode>)Items[InputMethodIndex].Tag).Contains(WeatherTypingApplication.Instance.GetGameMode()))
            {
                MenuItemInputMethod mi = Items[InputMethodIndex] as MenuItemInputMethod;
                // Must run before the keyboard and CPU steps, because both read UserInputMethod.
                WeatherTypingConfig.Instance.UserInputMethod = mi.SelectedInputMethod.InputMethod;
            }
            //キーボード反映
            if (((HashSet<WeatherTypingApplication.GameMode>)Items[InputKeyboardIndex].Tag).Contains(WeatherTypingApplication.Instance.GetGameMode()))
            {
                MenuItemInputKeyboard mii = Items[InputKeyboardIndex] as MenuItemInputKeyboard;
                // Stored under the input method assigned just above, so the user's keyboard choice
                // is kept separately for each input method.
                WeatherTypingConfig.Instance.UserKeyboard[WeatherTypingConfig.Instance.UserInputMethod] = mii.SelectedInputKeyboard as InputKeyboardImpl;
                //キー再設定
                IKeyCustom keyCustom = WeatherTypingConfig.Instance.UserKeyCustom[WeatherTypingConfig.Instance.UserInputMethod];
                foreach (MenuItemInputKeyboard.KeyCustom key in mii.KeyCustoms)
                {
                    // When the current input method has no key customizer, every mapping from the
                    // keyboard item is skipped.
                    if (keyCustom != null)
                    {
                        keyCustom.SetMappedKey(key.Label, key.Key);
                    }
                }
            }

            //単語反映
            if (((HashSet<WeatherTypingApplication.GameMode>)Items[WordNameIndex].Tag).Contains(WeatherTypingApplication.Instance.GetGameMode()))
            {
                MenuItemComboBox mi = Items[WordNameIndex] as MenuItemComboBox;
                // With no word selected, InitWord reloads the list and selects one. If nothing
                // loads it throws, and OnCommand reports the error instead of starting the game.
                if (mi.Selected == null)
                {
                    InitWord();
                }

                WeatherTypingConfig.Instance.WordName = (mi.Selected as WordDisplay).FileName;
                // The file name, not the display name, is both saved and passed to the application
                // as the word file to use.
                WeatherTypingApplication.Instance.SetWordFile(WeatherTypingConfig.Instance.WordName);
            }


            //1秒当たりの文字数
            if (((HashSet<WeatherTypingApplication.GameMode>)Items[CPUSpeedIndex].Tag).Contains(WeatherTypingApplication.Instance.GetGameMode()))
            {
                MenuItemComboBox mi = Items[CPUSpeedIndex] as MenuItemComboBox;
                // Parses the selected preset's text. Init built these from the numbers 50 to 1500,
                // so the text parses.
                WeatherTypingConfig.Instance.CPUSpeed = int.Parse(mi.Selected.Name);
            }

            //CPUの入力方式
            if (((HashSet<WeatherTypingApplication.GameMode>)Items[CPUInputMethodIndex].Tag).Contains(WeatherTypingApplication.Instance.GetGameMode()))
            {
                MenuItemInputMethod mi = Items[CPUInputMethodIndex] as MenuItemInputMethod;
                // The Auto entry is recognized by its resource name. Choosing it makes the CPU
                // copy the user's input method saved above.
                if (mi.SelectedInputMethod.InputMethod.Name == ResourceManager.Instance.GetString("RuleCPUInputMethodAuto"))
                {
                    WeatherTypingConfig.Instance.CPUSameInputMethod = true;
                    WeatherTypingConfig.Instance.CPUInputMethod = WeatherTypingConfig.Instance.UserInputMethod;
                }
                else
                {
                    WeatherTypingConfig.Instance.CPUSameInputMethod = false;
                    WeatherTypingConfig.Instance.CPUInputMethod = mi.SelectedInputMethod.InputMethod;
                }
            }

            //文字数
            if (((HashSet<WeatherTypingApplication.GameMode>)Items[WordCountIndex].Tag).Contains(WeatherTypingApplication.Instance.GetGameMode()))
            {
                MenuItemComboBox mi = Items[WordCountIndex] as MenuItemComboBox;
                int count;
                // Clamps the typed count into WordsMin..WordsMax and writes any clamped value back
                // to Text. For a range of 10 to 100, "5" becomes 10 and "500" becomes 100.
                // Unparsable text is reset to the saved count, which stays unchanged.
                if (int.TryParse(mi.Text, out count))
                {
                    if (count < WeatherTypingConfig.Instance.WordsMin)
                    {
                        count = WeatherTypingConfig.Instance.WordsMin;
                        mi.Text = WeatherTypingConfig.Instance.WordsMin.ToString();
                    }

                    if (count > WeatherTypingConfig.Instance.WordsMax)
                    {
                        count = WeatherTypingConfig.Instance.WordsMax;
                        mi.Text = WeatherTypingConfig.Instance.WordsMax.ToString();
                    }
                    WeatherTypingConfig.Instance.Rule.Words = count;
                }
                else
                {
                    mi.Text = WeatherTypingConfig.Instance.Rule.Words.ToString();
                }
            }

            //勝利条件
            if (((HashSet<WeatherTypingApplication.GameMode>)Items[WinAllIndex].Tag).Contains(WeatherTypingApplication.Instance.GetGameMode()))
            {
                MenuItemComboBox mi = Items[WinAllIndex] as MenuItemComboBox;
                // Matched by resource text. An unmatched selection leaves the win condition
                // unchanged.
                if (mi.Selected.Name == ResourceManager.Instance.GetString("RuleWinAllTotalPoint"))
                {
                    WeatherTypingConfig.Instance.Rule.WinAll = model.Rule.WinAllType.TotalPoint;
                }
                else if (mi.Selected.Name == ResourceManager.Instance.GetString("RuleWinAllWords"))
                {
                    WeatherTypingConfig.Instance.Rule.WinAll = model.Rule.WinAllType.Word;
                }
            }
            // When a local player exists, its name and color are copied to the network client and
            // to the player object. WTClient is dereferenced here, so a local player must come
            // with a client.
            if (WeatherTypingApplication.Instance.GetLocalPlayer() != null)
            {
                WeatherTypingApplication.Instance.WTClient.PlayerName = WeatherTypingConfig.Instance.PlayerName;
                WeatherTypingApplication.Instance.WTClient.PlayerColor = WeatherTypingConfig.Instance.PlayerColor;
                WeatherTypingApplication.Instance.GetLocalPlayer().Name = WeatherTypingConfig.Instance.PlayerName;
                WeatherTypingApplication.Instance.GetLocalPlayer().PlayerColor = WeatherTypingConfig.Instance.PlayerColor;
            }
        }
        #endregion

        #region ActionHandler

        //設定リスト選択時
        private void OnRuleSelected(object sender, SelectionChangedEventArgs e)
        {
            //設定
            MenuItemBase item = _ruleItems.SelectedItem as MenuItemBase;
            if (item != null)
            {
                Description = item.Description;
                // Appends the chosen entry's own description on a new line, such as a win
                // condition's explanation or a word list's summary from WordDisplay.
                if(item is MenuItemComboBox && (item as MenuItemComboBox).Selected != null)
                {
                    Description += System.Environment.NewLine + (item as MenuItemComboBox).Selected.Description;
                }
            }
        }

        //コンボボックスが選択された、MenuItemComboBoxを使っていれば、自動的にイベントハンドラを仕掛ける
        private void OnComboChanged(object sender, SelectionChangedEventArgs e)
        {
            // Changes that remove nothing are ignored, such as a combo receiving its first value.
            if (e.RemovedItems.Count == 0)
            {
                return;
            }

            //ItemがMenuItemComboBoxUIだったら親のDataContextを取り出す
            MenuItemComboBoxUI comboBoxUI = VisualHelper.FindVisualParent<MenuItemComboBoxUI>(sender as ComboBox);
            if (comboBoxUI != null)
            {
                _ruleItems.SelectedItem = comboBoxUI.DataContext;
            }

            //MenuItemInputMethodUIだったら親のDataContextを取り出す
            MenuItemInputMethodUI inputMethodUI = VisualHelper.FindVisualParent<MenuItemInputMethodUI>(sender as ComboBox);
            if (inputMethodUI != null)
            {
                _ruleItems.SelectedItem = inputMethodUI.DataContext;
            }

            //MenuItemInputKeyboardUIだったら親のDataContextを取り出す
            MenuItemInputKeyboardUI inputKeyboardUI = VisualHelper.FindVisualParent<MenuItemInputKeyboardUI>(sender as ComboBox);
            if (inputKeyboardUI != null)
            {
                _ruleItems.SelectedItem = inputKeyboardUI.DataContext;
            }
            // Every real combo change re-evaluates OK, since any setting can affect Check.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsOKEnabled"));
        }

        private void OnReplayLocalChanged(object sender, SelectionChangedEventArgs e)
        {
            if(WeatherTypingApplication.Instance.GetGameMode() == WeatherTypingApplication.GameMode.Replay)
            {
                // In Replay mode, choosing No locks the player, input method and keyboard items,
                // and Yes unlocks them. In other modes only the shared combo handling runs.
                if((Items[ReplayLocalIndex] as MenuItemComboBox).Selected.Name == ResourceManager.Instance.GetString("RuleReplayLocalNo"))
                {
                    Items[PlayerIndex].Editable = false;
                    Items[InputMethodIndex].Editable = false;
                    Items[InputKeyboardIndex].Editable = false;
                }
                else
                {
                    Items[PlayerIndex].Editable = true;
                    Items[InputMethodIndex].Editable = true;
                    Items[InputKeyboardIndex].Editable = true;
                }
            }
            OnComboChanged(sender, e);
        }

        //テキストボックスが編集された、MenuItemComboBoxを使っていれば、自動的にイベントハンドラを仕掛ける
        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // Text edits change nothing here; they only make bindings re-run the IsOKEnabled
            // getter and so Check.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsOKEnabled"));
        }

        private void OnInputMethodChanged(object sender, SelectionChangedEventArgs e)
        {
            OnComboChanged(sender, e);
            MenuItemInputKeyboard containerKeyboard = Items[InputKeyboardIndex] as MenuItemInputKeyboard;
            MenuItemInputMethod containerInputMethod = Items[InputMethodIndex] as MenuItemInputMethod;
            // Gives the keyboard item the newly selected input method as CurrentInputMethod, after
            // the shared combo handling has run.
            containerKeyboard.CurrentInputMethod = containerInputMethod.SelectedInputMethod.InputMethod;
        }

        /// <summary>
        /// This handler and the ones after it are the ComboChanged callbacks assigned in Init, and
        /// each passes straight to the shared OnComboChanged.
        /// </summary>
        private void OnInputKeyboardChanged(object sender, SelectionChangedEventArgs e)
        {
            OnComboChanged(sender, e);
        }

        private void OnWordChanged(object sender, SelectionChangedEventArgs e)
        {
            OnComboChanged(sender, e);
        }

        private void OnCPUSpeedChanged(object sender, SelectionChangedEventArgs e)
        {
            OnComboChanged(sender, e);
        }

        private void OnCPUInputMethodChanged(object sender, SelectionChangedEventArgs e)
        {
            OnComboChanged(sender, e);
        }

        private void OnWordCountSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            OnComboChanged(sender, e);
        }

        private void OnWordCountTextChanged(object sender, TextChangedEventArgs e)
        {
            // Typing a word count only re-evaluates OK. Check and Save read the value from Text
            // later.
            OnTextChanged(sender, e);
        }

        private void OnWinAllChanged(object sender, SelectionChangedEventArgs e)
        {
            OnComboChanged(sender, e);
        }

        /// <summary>
        /// Passes when no method or word is chosen, when the word list declares no language, when
        /// the method lists no languages, or when the method's list contains the word's language.
        /// For example, a method listing only "ja" with an "en" word list fails, and a word list
        /// with an empty language passes.
        /// </summary>
        private bool CheckLanguage()
        {
            MenuItemInputMethod im = Items[InputMethodIndex] as MenuItemInputMethod;
            if(im.SelectedInputMethod == null)
            {
                return true;
            }
            InputMethod method = im.SelectedInputMethod.InputMethod;
            MenuItemComboBox wordItem = Items[WordNameIndex] as MenuItemComboBox;
            if (wordItem.Selected == null)
            {
                return true;
            }
            WordDisplay word = wordItem.Selected as WordDisplay;
            if (word.Language == "" || method.Language.Count() == 0 || method.Language.Contains(word.Language))
            {
                return true;
            }
            return false;
        }
        #endregion

        #region splitter
        //ペインのサイズが変更された
        private void OnSplitterUpdate(object sender, SizeChangedEventArgs e)
        {
            // Records the pane size on every resize, so the splitter state in configuration stays
            // current.
            WeatherTypingConfig.Instance.SizeManager.SplitterUpdate(Rule);
        }
        #endregion

        #region keyboard
        /// <summary>
        /// Mode seen by the last parameterless Instance call. Starting at None makes the first call
        /// in any real mode build a new page.
        /// </summary>
        private static WeatherTypingApplication.GameMode _lastmode = WeatherTypingApplication.GameMode.None;

        public bool OnKey(int key)
        {
            // Ok maps to Start and Back to Back. Every key, handled or not, returns true.
            switch (key)
            {
                case (int)KeyboardInput.Key.Ok:
                    OnCommand(Command.Start);
                    break;
                case (int)KeyboardInput.Key.Back:
                    OnCommand(Command.Back);
                    break;
            }
            return true;
        }
        #endregion

        #region command
        private void OnClickEnter(object sender, RoutedEventArgs e)
        {
            OnCommand(Command.Start);
        }

        private void OnClickBack(object sender, RoutedEventArgs e)
        {
            OnCommand(Command.Back);
        }

        public void OnCommand(Command command)
        {
            switch (command)
            {
                case Command.Start:
                    // Save runs before Start so the game reads the updated configuration. If Save
                    // throws, Start is skipped and the message goes to OnError.
                    try
                    {
                        Save(true);
                        WeatherTypingApplication.Instance.PlaySound("click");
                        WeatherTypingApplication.Instance.Start();
                        // Raised so OK re-evaluates; the getter returns false while the
                        // application's Started flag is true.
                        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsOKEnabled"));
                    }
                    catch (Exception ex)
                    {
                        WeatherTypingApplication.Instance.OnError(ex.Message);
                    }
                    break;
                case Command.Back:
                    // Blocked for a replay opened directly and in both battle modes.
                    if (IsCancelEnabled)
                    {
                        WeatherTypingApplication.Instance.PlaySound("click");
                        WeatherTypingApplication.Instance.CancelP2P();
                        //リプレイならランキングへ、それ以外はタイトルへ戻る
                        Page page = null;
                        // The destination is chosen before the mode is reset, because resetting to
                        // None first would always lead back to the title page.
                        if (WeatherTypingApplication.Instance.GetGameMode() == WeatherTypingApplication.GameMode.Replay)
                        {
                            page = PageRanking.Instance();
                        }
                        else
                        {
                            page = PageTitle.Instance();
                        }
                        WeatherTypingApplication.Instance.SetGameMode(WeatherTypingApplication.GameMode.None);
                        WeatherTypingApplication.Instance.Navigate(page);
                    }
                    break;
            }
        }

        public enum Command
        {
            Start,  //start
            Back     //back
        }

        /// <summary>
        /// Combo entry for one word file. Name maps to WordName so the combo shows the list's name,
        /// while FileName is the value configuration stores.
        /// </summary>
        public class WordDisplay : MenuItemComboBox.Item
        {
            public override string Name
            {
                get
                {
                    return WordName;
                }
                set
                {
                    WordName = value;
                }
            }

            public override string Description
            {
                get
                {
                    // Empty only when memo, author and language are all empty strings. Otherwise
                    // the name comes first, then each non-null, non-empty field with its resource
                    // label, each line ending in CRLF. With only an author set, the result is the
                    // name line plus the author line.
                    if (Memo == "" && Author == "" && Language == "")
                    {
                        return "";
                    }
                    string result = WordName + "\r\n";
                    if (Memo != null && Memo != "")
                    {
                        result += ResourceManager.Instance.GetString("PluginDisplayFormat1");
                        result += Memo + "\r\n";
                    }
                    if (Author != null && Author != "")
                    {
                        result += ResourceManager.Instance.GetString("PluginDisplayFormat2");
                        result += Author + "\r\n";
                    }
                    if (Language != null && Language != "")
                    {
                        result += ResourceManager.Instance.GetString("PluginDisplayFormat3");
                        result += Language + "\r\n";
                    }
                    return result;
                }
                // Assigned values are discarded; the text is always built from the fields.
                set
                {

                }
            }


            public string FileName { get; set; }
            public string WordName { get; set; }
            public string Author { get; set; }
            public string Language { get; set; }
            public string Memo { get; set; }

            public override string ToString()
            {
                // Returns Name, so any text shown for this item is the word list's name.
                return Name;
            }
        }

        public class CPUInputMethodDisplay : MenuItemComboBox.Item
        {
            public InputMethod InputMethod { get; set; }
        }
        #endregion
    }
}
