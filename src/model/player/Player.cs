/*
 * Tracks one player's typing during a game and exposes it to the UI through PropertyChanged.
 * SetWord builds an InputAutomaton for the word, Input advances it per key or counts a miss,
 * AddTotalTime adds time while the word is unfinished, and CompleteWord/EndWord store per-word
 * statistics. Speed, Accuracy and TotalPoint are computed from these counters, with TotalPoint
 * using History.CalcTotalPoint. In plugin mode only PrePlayer and CPU players run the automaton
 * themselves; other kinds take their results and display text from Input's result argument and
 * InputString/Position. PlayerLevel turns stored results into a level, and PlayerRemote marks a
 * player as remote.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows.Media;
using com.garvilin.Common.Primitive;
using com.garvilin.Common.Resource;
using com.garvilin.WeatherTyping.game;
using com.garvilin.WeatherTyping.model;
using com.garvilin.WeatherTyping.model.history;
using com.garvilin.WeatherTyping.model.input;
using com.garvilin.WeatherTyping.model.word;
using com.garvilin.WeatherTyping.plugin.helper;
using com.garvilin.WeatherTyping.plugin.input;
using com.garvilin.WeatherTyping.viewmodel;
using Color = com.garvilin.Common.Primitive.Color;

namespace com.garvilin.WeatherTyping.model.player
{
    public abstract class Player : INotifyPropertyChanged
    {
        /// <summary>
        /// Base value and per-character handicap factor used by CalcWaitTime.
        /// </summary>
        private static readonly int WAIT_TIME = 500;
        private static readonly int HANDICAP_TIME = 20;

        public PlayerLevel _level = new PlayerLevel();

        private string _name;

        public Color _playerColor;

        private int _point;
        private double handicap;

        private bool _isWaiting;
        private bool _isStarted;
        private bool _isRetired;

        public event PropertyChangedEventHandler PropertyChanged;
        public int _miss;
        private int _currentMiss;
        public int _words;
        public int _complete;

        ///<summary>勝</summary>
        public int _win;

        ///<summary>負</summary>
        public int _lose;

        /// <summary>
        /// The three per-word lists run in parallel, with one entry appended by each EndWord, so
        /// their length equals InputWords.
        /// </summary>
        private List<int> _missHistory = new List<int>();
        private bool _waitTime;
        private List<int> _totalTimeHistory = new List<int>();
        public int _totaltime;

        /// <summary>
        /// Counts Totaltime writes so that its change notification fires only now and then.
        /// </summary>
        private int _interval;
        private int _currentTotalTime;
        private List<int> _inputTypeHistory = new List<int>();
        private int _inputType;
        private int _currentInputType;
        private int _wordLength;
        /// <summary>
        /// When true, GetString rebuilds the display string; otherwise it returns the cached
        /// _inputString/_inputPos. SetWord, Input and ClearInfo set it.
        /// </summary>
        private bool _changeString = true;
        private string _inputString;
        private int _inputPos;

        protected GameState _state;
        protected InputAutomaton _word;

        protected InputAutomaton _current;

        /// <summary>
        /// FIFO queue of action batches; GetActions consumes it from the front.
        /// </summary>
        private List<List<ExecCommand>> _actions = new List<List<ExecCommand>>();

        //アクション拡張
        private BitFlag _defaultCustom = new BitFlag(0);
        /// <summary>
        /// Set when the word's language is not supported by the input method; the reading stored in
        /// _hira is shown instead and the word can never be accepted.
        /// </summary>
        protected bool _invalidLang;
        private string _hira;

        /// <summary>
        /// WordLanguages and CompleteHistory are created here because ClearInfo only clears them
        /// and never recreates them.
        /// </summary>
        public Player()
        {
            ID = "";
            Name = string.Empty;
            Kind = PlayerKind.Local;

            PlayerColor = new Color(0, 0, 0);
            Point = 0;
            IsStarted = false;
            IsRetired = false;
            IsWaiting = false;

            CurrentInputMethod = null;
            CurrentInputCustom = null;

            IsMiss = false;

            Miss = 0;
            Words = 0;
            Complete = 0;

            Win = 0;
            Lose = 0;

            IsNoMiss = false;

            Start = false;
            Frame = 0;
            Totaltime = 0;
            InputType = 0;

            StartTime = 0;
            EndTime = 0;
            FrameTime = 0;

            IsInitInputMethod = false;

            CompleteHistory = new List<int>();
            WordLanguages = new List<string>();
            InputWords = 0;

            InputString = null;
            Position = null;
        }

        /// <summary>名前</summary>
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("Name"));
            }
        }

        public abstract String GetKindName();

        /// <summary>プレイヤーの種類</summary>
        public PlayerKind Kind { get; set; }

        // 色
        public Color PlayerColor
        {
            get { return _playerColor; }
            set
            {
                _playerColor = value;

                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("PersonBrush"));
            }
        }

        /// <summary>色</summary>
        public Brush PersonBrush
        {
            // A new opaque brush is built on each read from the RGB of PlayerColor.
            get { return new SolidColorBrush(new System.Windows.Media.Color {R = PlayerColor.R, G = PlayerColor.G, B = PlayerColor.B, A = 255}); }
        }

        /// <summary>色</summary>
        public Brush TypeBrush
        {
            get
            {
                // Gray while waiting or retired; the WaitTime and IsRetired setters raise
                // TypeBrush so the view refreshes it.
                if (WaitTime || IsRetired)
                    return new SolidColorBrush(System.Windows.Media.Colors.Gray);
                return PersonBrush;
            }
        }

        /// <summary>得点</summary>
        public int Point
        {
            get { return _point; }
            set
            {
                _point = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("Point"));
            }
        }

        public double Handicap
        {
            get { return handicap; }
            set
            {
                // Truncates toward zero to one decimal: 1.27 becomes 1.2, and -1.27 becomes
                // (int)(-12.7) / 10.0 = -1.2.
                handicap = (int) (value*10)/10.0;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("Handicap"));
            }
        }

        public PlayerLevel Level
        {
            get { return _level; }
            set
            {
                _level = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("Level"));
            }
        }

        public bool IsWaiting
        {
            get { return _isWaiting; }
            set
            {
                _isWaiting = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("StatusDisplay"));
            }
        }

        public bool IsStarted
        {
            get { return _isStarted; }
            set
            {
                _isStarted = value;
                // Starting clears waiting, and that setter also raises StatusDisplay.
                if (IsWaiting) IsWaiting = false;

                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("StatusDisplay"));
            }
        }

        public bool IsRetired
        {
            get { return _isRetired; }
            set
            {
                _isRetired = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("TypeBrush"));
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("StatusDisplay"));
            }
        }

        public string StatusDisplay
        {
            get
            {
                // Priority is waiting, then started, then retired; with none of these set the
                // suffix is empty.
                if (IsWaiting)
                    return string.Format(" ({0})", ResourceManager.Instance.GetString("StatusWaiting"));
                if (IsStarted)
                    return string.Format(" ({0})", ResourceManager.Instance.GetString("StatusGame"));
                if (IsRetired)
                    return string.Format(" ({0})", ResourceManager.Instance.GetString("StatusRetired"));

                return "";
            }
        }

        /// <summary>入力方式</summary>
        public InputMethod CurrentInputMethod { get; set; }

        /// <summary>入力方式ごとに異なるカスタム(Player_KeyCustom)の突っ込み用</summary>
        public IKeyCustom CurrentKeyCustom { get; set; }

        /// <summary>入力方式ごとに異なるカスタム(Player_InputCustom)の突っ込み用</summary>
        public IInputCustom CurrentInputCustom { get; set; }

        /// <summary>入力の文字集合</summary>
        public InputKeyboardImpl CurrentKeyboard { get; set; }

        /// <summary>ミスしている状態か(Missされても継続なら)</summary>
        public virtual bool IsMiss { get; set; }

        public int Miss
        {
            get { return _miss; }
            private set
            {
                _miss = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("Miss"));
            }
        }

        public int Words
        {
            get { return _words; }
            set
            {
                _words = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("Words"));
            }
        }

        public int WordCount
        {
            // Comes from the shared rule configuration, not from this player.
            get { return WeatherTypingConfig.Instance.RuleTmp.Words; }
        }

        /// <summary>単語幅(入力単語数、フラッシュによるカウントアップを除く)</summary>
        public int InputWords { get; set; }

        /// <summary>クリアした単語数</summary>
        public int Complete
        {
            get { return _complete; }
            set
            {
                // Raises no notification here; EndWord raises Complete.
                _complete = value;
            }
        }

        /// <summary>語の言語</summary>
        public List<string> WordLanguages { get; set; }

        public List<int> CompleteHistory { get; set; }

        public int Win
        {
            get { return _win; }
            set
            {
                _win = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("Win"));
            }
        }

        public int Lose
        {
            get { return _lose; }
            set
            {
                _lose = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("Lose"));
            }
        }

        public bool IsNoMiss { get; set; }
        public bool Start { get; set; }
        public int Frame { get; set; }

        public bool WaitTime
        {
            get { return _waitTime; }
            set
            {
                _waitTime = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("TypeBrush"));
            }
        }

        public int Totaltime
        {
            get { return _totaltime; }
            private set
            {
                _totaltime = value;
                // Notifies once every 121 writes. With _interval starting at 0, the 121st write
                // takes it to 121, which fires the event and resets it. Values in between reach
                // the view only through other notifications.
                _interval++;
                if (_interval > 120)
                {
                    if (PropertyChanged != null)
                        PropertyChanged(this, new PropertyChangedEventArgs("Totaltime"));
                    _interval = 0;
                }
            }
        }

        public int InputType
        {
            get { return _inputType; }
            private set
            {
                _inputType = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("InputType"));
            }
        }

        public long StartTime { get; set; }
        public long EndTime { get; set; }
        public long FrameTime { get; set; }
        public bool IsInitInputMethod { get; set; }

        public int Speed
        {
            get
            {
                int speed = 0;
                if (Totaltime != 0)
                {
                    // Keystrokes per minute, treating Totaltime as milliseconds, then scaled by
                    // SPEED_ADJUST. For example, 150 keys in 30000 gives 300 per minute and a
                    // Speed of 30000. Zero time gives 0.
                    double sp = 60000.0*InputType/Totaltime;
                    speed = (int) (History.SPEED_ADJUST*sp);
                }
                return speed;
            }
        }

        public int SpeedDisplay
        {
            // Removes the scaling, so a Speed of 30000 shows as 300.
            get { return Speed/History.SPEED_ADJUST; }
        }

        public List<int?> SpeedHistory
        {
            get
            {
                List<int?> value = new List<int?>();
                // Reads one entry per ended word. A word with no counted keystrokes yields null;
                // EndWord zeroes the count when the word's time is 0, so this division never sees
                // zero time.
                for (int i = 0; i < InputWords; i++)
                {
                    if (_inputTypeHistory[i] == 0)
                    {
                        value.Add(null);
                    }
                    else
                    {
                        double sp = 60000.0*_inputTypeHistory[i]/_totalTimeHistory[i];
                        value.Add((int) (History.SPEED_ADJUST*sp));
                    }
                }
                return value;
            }
        }

        public int Accuracy
        {
            get
            {
                int acc = 0;
                if ((InputType + Miss) != 0)
                {
                    // Truncated percentage of correct keys: 95 correct and 5 misses give 95. With
                    // no keys at all the result is 0.
                    acc = (int) (100.0*InputType/(InputType + Miss));
                }
                return acc;
            }
        }

        public List<int?> AccuracyHistory
        {
            get
            {
                List<int?> value = new List<int?>();
                for (int i = 0; i < InputWords; i++)
                {
                    if (_inputTypeHistory[i] == 0)
                    {
                        value.Add(null);
                    }
                    else
                    {
                        value.Add((int) (100.0*_inputTypeHistory[i]/(_inputTypeHistory[i] + _missHistory[i])));
                    }
                }
                return value;
            }
        }

        /// <summary>総合得点。計算が外部から可能であるように History クラスの static メソッドとしておく</summary>
        public int TotalPoint
        {
            get
            {
                // CurrentInputMethod must be set, for example through InitInputMethod, before
                // reading this.
                return History.CalcTotalPoint(Speed, Accuracy, Complete, CurrentInputMethod.Author, CurrentInputMethod.Name, CurrentInputMethod.Version, CurrentInputMethod.Weight, WordLanguages);
            }
        }

        /// <summary>入力済み+正しい入力 の文字列を設定する</summary>
        public virtual string TypedString { get; set; }

        /// <summary>ミスを設定する</summary>
        public virtual string MissedString { get; set; }

        /// <summary>入力する文字列を設定する</summary>
        public virtual string ToTypeString { get; set; }

        public virtual string InputString { get; set; }

        public virtual int? Position { get; set; }

        /// <summary>ID……個体識別番号</summary>
        public string ID { get; set; }

        /// <summary>Order ……入っているリストでのインデックス</summary>
        public virtual string Order { get; set; }

        /// <summary>
        /// Resets per-game counters and histories, but keeps Win/Lose, Handicap, Level, the input
        /// method and the action queue.
        /// </summary>
        public virtual void ClearInfo()
        {
            Point = 0;
            InputType = 0;
            Miss = 0;
            Words = 0;
            Complete = 0;
            Totaltime = 0;
            IsMiss = false;
            IsRetired = false;
            IsStarted = false;
            IsWaiting = false;

            _changeString = true;

            _totalTimeHistory.Clear();
            _inputTypeHistory.Clear();
            _missHistory.Clear();
            CompleteHistory.Clear();
            WordLanguages.Clear();
            InputWords = 0;
        }

        /// <summary>初期化</summary>
        /// <param name="inputmethod"></param>
        public void InitInputMethod(InputMethod inputmethod, IKeyCustom keyCustom, IInputCustom inputCustom, InputKeyboardImpl inputKeyboard)
        {
            CurrentInputMethod = inputmethod;
            CurrentKeyCustom = keyCustom;
            CurrentInputCustom = inputCustom;
            CurrentKeyboard = inputKeyboard;

            IsInitInputMethod = true;
        }

        public void AddActions(List<ExecCommand> actions)
        {
            _actions.Add(actions);
        }

        /// <summary>
        /// Appends the oldest queued batch to the caller's list and removes it; Frame counts the
        /// batches taken this way. An empty queue leaves everything unchanged.
        /// </summary>
        public void GetActions(List<ExecCommand> actions)
        {
            if (_actions.Count != 0)
            {
                actions.AddRange(_actions[0]);
                _actions.RemoveAt(0);
                Frame++;
            }
        }

        public void ClearActions()
        {
            _actions.Clear();
        }

        public bool HasAction()
        {
            return _actions.Count != 0;
        }

        public double GetPercent()
        {
            // Win percentage: 3 wins and 1 loss give 75.0. With no games the result is 0.
            if ((Lose + Win) != 0)
                return (double) (100*Win)/(Lose + Win);
            else
                return 0;
        }

        public int CalcWaitTime()
        {
            // For example, handicap 1.5 and word length 10 give 500 + 1.5 * 20 * 10 = 800.
            // Handicap -5 gives 500 - 1000, which is clamped to 0. _wordLength comes from the most
            // recent SetWord that computed it.
            int wait = (int) (WAIT_TIME + Handicap*HANDICAP_TIME*_wordLength);
            if (wait < 0) return 0;
            return wait;
        }

        public virtual void SetWord(String language, string kanji, string hira)
        {
            InputAutomaton word = null;

            // 入力メソッドが不適合
            if (VersionWeatherTyping.InstanceApp.IMPlugin() && language != null && CurrentInputMethod.IsLoaded && !CurrentInputMethod.Language.Contains(language))
            {
                _invalidLang = true;
                _hira = hira;
            }
            else
            {
                _invalidLang = false;
                _hira = null;
            }

            // An empty kanji leaves word null, so Words is not incremented and GetString returns
            // an empty string.
            if (kanji != String.Empty)
            {
                // In legacy mode the automaton is always built from the reading. In plugin mode an
                // unsupported language gets an empty automaton, PrePlayer and CPU build their own,
                // and other kinds get a stub whose progress comes through Input's result and
                // InputString/Position.
                if (!VersionWeatherTyping.InstanceApp.IMPlugin())
                {
                    //バージョン3.0.2以前
                    word = CurrentInputMethod.InputFilter.ToAutomaton(hira, CurrentKeyboard);
                }
                else 
                {
                    //バージョン3.1.x以降
                    if (_invalidLang)
                    {
                        // 読めない文字列なので、打てないように空のオートマトンにする
                        word = new InputAutomaton();
                    }
                    else if (Kind == PlayerKind.PrePlayer || Kind == PlayerKind.CPU)
                    {
                        word = CurrentInputMethod.InputFilter.ToAutomaton(hira, CurrentKeyboard);
                    }
                    else
                    {
                        //リモートは不可
                        word = new InputAutomaton();

                        //すぐに終了する
                        word.SetConnect(0, new InputAutomaton.Connect());
                    }
                }
            }

            // _word keeps the word's start state and _current tracks progress; both begin at the
            // same automaton.
            _changeString = true;
            IsMiss = false;
            IsNoMiss = true;
            _word = word;
            _current = word;

            if (word != null)
            {
                ++Words;

                // _wordLength is updated only on this path, so other kinds keep the previous value
                // for CalcWaitTime.
                if (!VersionWeatherTyping.InstanceApp.IMPlugin() || Kind == PlayerKind.PrePlayer || Kind == PlayerKind.CPU)
                {
                    //バージョン3.0.2以前 or クライアント以外
                    _wordLength = CurrentInputMethod.CountAutomaton(word, CurrentInputCustom);
                }
            }

            // Position resets for every word; GetString reads Position.Value for kinds that don't
            // run the automaton.
            Position = 0;

            UpdateDisplayString();

            if (language != null)
            {
                // One entry per word that has a language, so CalcTotalPoint averages weights per
                // word and repeated languages count each time.
                WordLanguages.Add(language);
            }
        }

        public bool Input(int key, CommandItem.Result result)
        {
            _changeString = true;

            // Without a word, or once it is accepted, input is ignored and no miss is counted.
            if (_current == null || IsAccept())
            {
                return false;
            }

            bool input = false;

            if (!VersionWeatherTyping.InstanceApp.IMPlugin() || Kind == PlayerKind.PrePlayer || Kind == PlayerKind.CPU)
            {
                //バージョン3.0.2以前 か クライアント以外 なら 自力で入力
                //バージョン3.1.x以降 は ローカル外(クライアント/リモートプレイヤー)なら 入力結果を取得
                _current = _current.Input(key, ref input, CurrentInputCustom);
            }
            else
            {
                // Here the key itself is ignored. Ok and Accept count as correct, Accept also
                // replaces the current state, and any other result counts as a miss.
                if (result == CommandItem.Result.Ok)
                {
                    input = true;
                }
                if (result == CommandItem.Result.Accept)
                {
                    input = true;
                    _current = new InputAutomaton();
                }
            }

            // Game totals and per-word counters move together, and EndWord moves the per-word
            // counters into the histories.
            if (input)
            {
                InputType++;
                _currentInputType++;
                IsMiss = false;
            }
            else
            {
                Miss++;
                _currentMiss++;
                IsMiss = true;
                IsNoMiss = false;
            }

            UpdateDisplayString();

            return input;
        }

        public void UpdateDisplayString()
        {
            string str = "";
            int pos = 0;
            GetString(ref str, ref pos);

            // Splits the string at pos. For example, "sakura" with pos 2 during a miss gives "sa"
            // typed, "k" missed and "ura" remaining.
            TypedString = str.Substring(0, pos);
            if (IsMiss && pos < str.Length)
            {
                MissedString = str.Substring(pos, 1);
                ToTypeString = str.Substring(pos + 1);
            }
            else
            {
                MissedString = "";
                ToTypeString = str.Substring(pos);
            }

            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs("TypedString"));
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs("MissedString"));
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs("ToTypeString"));
        }

        public void GetString(ref string s, ref int pos)
        {
            // Returns the cached values when nothing has changed since the last rebuild.
            if (!_changeString)
            {
                s = _inputString;
                pos = _inputPos;
                return;
            }

            if (_word == null)
            {
                s = string.Empty;
                pos = 0;

                return;
            }

            if (!VersionWeatherTyping.InstanceApp.IMPlugin() || Kind == PlayerKind.PrePlayer || Kind == PlayerKind.CPU)
            {
                //バージョン3.0.2以前 or クライアント以外
                int nextKey = -1;
                s = CurrentInputMethod.InputFilter.FromAutomaton(_word, _current, CurrentInputCustom, ref pos, ref nextKey);
            }
            else
            {
                // Text and position are set from outside for these kinds, so Position must be
                // non-null here.
                s = InputString;
                pos = Position.Value;
            }

            // An unsupported language always shows the reading, while pos keeps the value computed
            // above.
            if (_invalidLang)
            {
                s = _hira;
            }

            _inputString = s;
            _inputPos = pos;
        }

        public bool IsAccept()
        {
            if (_current == null)
                return false;

            // A word in an unsupported language never counts as accepted.
            if (_invalidLang)
                return false;

            return _current.IsAccept();
        }

        public void AddTotalTime(int time)
        {
            // Time accumulates only while a word exists, is unfinished and the player has not
            // retired.
            if (_current != null)
            {
                //入力終了
                if (IsAccept() || IsRetired)
                    return;

                Totaltime = Totaltime + time;
                _currentTotalTime += time;
            }
        }

        public void CompleteWord()
        {
            ++Complete;
            // Stores the current InputWords count so the completed word can be matched to a slot
            // in the per-word histories.
            CompleteHistory.Add(InputWords);
        }

        public void EndWord()
        {
            // A word with no elapsed time, or with exactly one correct key, records zero
            // keystrokes, so SpeedHistory and AccuracyHistory report null for it.
            if (_currentTotalTime == 0)
            {
                _currentInputType = 0;
                _currentMiss = 0;
            }
            else if (_currentInputType == 1)
                _currentInputType = 0;

            _inputTypeHistory.Add(_currentInputType);
            _missHistory.Add(_currentMiss);
            _totalTimeHistory.Add(_currentTotalTime);

            _currentInputType = 0;
            _currentMiss = 0;
            _currentTotalTime = 0;

            // Incremented after the appends, which keeps the history lengths equal to InputWords.
            ++InputWords;

            // Raises the derived values here because the Complete setter and most Totaltime writes
            // raise nothing.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs("Complete"));

            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs("TotalPoint"));
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs("SpeedDisplay"));
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs("Accuracy"));
        }

        public virtual void ChangeMode(GameState newmode)
        {
            _state = newmode;
        }

        public GameState GetState()
        {
            return _state;
        }

        /// <summary>
        /// These defaults return null, so only overriding subclasses produce network messages.
        /// </summary>
        public virtual P2PMessageAction CreateActionMessage()
        {
            return null;
        }

        public virtual P2PMessageWord CreateWordMessage(Words.Word word)
        {
            return null;
        }

        public virtual P2PMessagePlayerInfo CreatePlayerInfoMessage()
        {
            return null;
        }

        public virtual void CancelWord()
        {
        }

        #region Nested type: PlayerKind

        /// <summary>
        /// Local, PrePlayer, Remote and CPU, with the same meanings as their item comments.
        /// </summary>
        public enum PlayerKind
        {
            /// <summary>ローカルプレイヤー</summary>
            Local,

            /// <summary>ローカルプレイヤー(ローカルのイベントですぐに打てる)</summary>
            PrePlayer,

            /// <summary>遠隔プレイヤー　※通信対戦で打つプレイヤー</summary>
            Remote,

            /// <summary>CPUプレイヤー</summary>
            CPU,
        }

        #endregion
    }

    /// <summary>
    /// Level stored as an integer in tenths and shown as a decimal string.
    /// </summary>
    public class PlayerLevel
    {
        private int _level = 0;

        public PlayerLevel()
        {
        }

        public void FromTotalPoint(int totalPoint)
        {
            // Integer division. For example, 14250 gives 14, which DisplayString shows as "1.4".
            _level = totalPoint/1000;
        }

        public string DisplayString
        {
            get { return string.Format("{0}.{1}", _level/10, _level%10); }
        }

        public int ToRaw()
        {
            return _level;
        }

        public void FromRaw(int raw)
        {
            _level = raw;
        }

        ///<summary>レベルを算出</summary>
        static public PlayerLevel CalcLevel(History history, InputMethod inputMethod)
        {
            PlayerLevel level = new PlayerLevel();

            // Keeps results that are entered in network ranking and have a local score whose input
            // method name and author match without regard to case (the version is not compared),
            // then takes the highest total point.
            var scores = history.Results.Cast<HistoryItem>()
              .Where(result => History.IsEntryNetworkRanking(result.WordAuthor, result.WordName) && result.LocalScore != null && result.LocalScore.InputMethodName.Equals(inputMethod.Name, StringComparison.InvariantCultureIgnoreCase) && result.LocalScore.InputMethodAuthor.Equals(inputMethod.Author, StringComparison.InvariantCultureIgnoreCase))
              .OrderByDescending(result => result.LocalScore.TotalPoint)
              .Select(result => result.LocalScore.TotalPoint);

            // With no matching result the level stays 0.
            if (scores.Count() > 0)
            {
                level.FromTotalPoint(scores.First());
            }

            return level;
        }
    }

    /// <summary>
    /// 遠隔プレイヤー
    /// </summary>
    public class PlayerRemote : Player
    {
        /// <summary>
        /// Marks the player as Remote, which in plugin mode makes it use the externally fed input
        /// path.
        /// </summary>
        public PlayerRemote()
        {
            Kind = PlayerKind.Remote;
        }

        /// <summary>
        /// Order always equals ID, and assignments to it are ignored.
        /// </summary>
        public override string Order
        {
            get { return ID; }
            set { }
        }

        public override String GetKindName()
        {
            return "Remote Player";
        }
    }
}
