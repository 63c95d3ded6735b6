/*
 * Defines the game state contract: each state supplies a page and receives per-player Init/Destroy
 * calls. It also handles keys, touches and commands, each returning an ExecCommand; OnKey and
 * OnCommand also set ref flags the caller reads afterwards. Every concrete state is a lazily
 * created singleton. The wait-word and count states ignore all input and return a "none" command.
 * GameStateGame also serves as the binding source for PageGame, reading the current word and
 * players from the application. Its OnKey drives typing: escape goes back, retired players are
 * ignored, and a completed word adds a point and requests the next word.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows;
using System.ComponentModel;
using System.Collections.ObjectModel;
using com.garvilin.WeatherTyping.view;
using com.garvilin.WeatherTyping.model.word;
using com.garvilin.WeatherTyping.game;
using com.garvilin.WeatherTyping.model.player;
using com.garvilin.Common;
using System.Windows.Data;
using System.Globalization;
using com.garvilin.Common.Primitive;
using System.Windows.Media.Imaging;
using com.garvilin.Common.Log;
using com.garvilin.WeatherTyping.plugin.input;

namespace com.garvilin.WeatherTyping.viewmodel
{
    public abstract class GameState
    {
        public abstract Page GeneratePage();
        public abstract void Init(Player player);
        public abstract void Destroy(Player player);
        /// <summary>
        /// result is passed in from the caller. nextword and remove are out-style flags, and of the
        /// shown states only GameStateGame sets nextword; none set remove.
        /// </summary>
        public abstract ExecCommand OnKey(Player player, int key, CommandItem.Result result, ref bool nextword, ref bool remove);
        public abstract ExecCommand OnTouch(CommandItem.Kind command);
        /// <summary>
        /// end is set to true by GameStateGame when it handles a back command; callers read it
        /// after the call returns.
        /// </summary>
        public abstract ExecCommand OnCommand(Player player, CommandItem.Kind command, ref bool end, ref bool remove);
    }

    public class GameStateWaitWord:GameState
    {
        static GameStateWaitWord instance;
        public static GameStateWaitWord Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new GameStateWaitWord();
                }
                return instance;
            }
        }
        private GameStateWaitWord()
        {
        }
        /// <summary>
        /// Returns the shared page with no per-call setup, unlike GameStateCount.
        /// </summary>
        public override Page GeneratePage()
        {
            return PageWaitWord.Instance();
        }
        public override void Init(Player player)
        {
        }
        public override void Destroy(Player player)
        {
        }
        /// <summary>
        /// All three handlers return Kind.none, key 0 and Result.None, so input in this state has
        /// no effect.
        /// </summary>
        public override ExecCommand OnKey(Player player, int key, CommandItem.Result result, ref bool nextword, ref bool remove)
        {
            return new ExecCommand(CommandItem.Kind.none, 0, CommandItem.Result.None);
        }
        public override ExecCommand OnTouch(CommandItem.Kind command)
        {
            return new ExecCommand(CommandItem.Kind.none, 0, CommandItem.Result.None);
        }

        public override ExecCommand OnCommand(Player player, CommandItem.Kind command, ref bool end, ref bool remove)
        {
            return new ExecCommand(CommandItem.Kind.none, 0, CommandItem.Result.None);
        }
    }
    public class GameStateCount:GameState
    {
        static GameStateCount instance;
        public static GameStateCount Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new GameStateCount();
                }
                return instance;
            }
        }
        private GameStateCount()
        {
        }
        /// <summary>
        /// Calls Init on the shared count page each time this state generates its page, so every
        /// entry starts from the page's initial setup.
        /// </summary>
        public override Page GeneratePage()
        {
            PageCount.Instance().Init();
            return PageCount.Instance();
        }
        public override void Init(Player player)
        {
        }
        public override void Destroy(Player player)
        {
        }
        public override ExecCommand OnKey(Player player, int key, CommandItem.Result result, ref bool nextword, ref bool remove)
        {
            return new ExecCommand(CommandItem.Kind.none, 0, CommandItem.Result.None);
        }
        public override ExecCommand OnTouch(CommandItem.Kind command)
        {
            return new ExecCommand(CommandItem.Kind.none, 0, CommandItem.Result.None);
        }
        public override ExecCommand OnCommand(Player player, CommandItem.Kind command, ref bool end, ref bool remove)
        {
            return new ExecCommand(CommandItem.Kind.none, 0, CommandItem.Result.None);
        }
    }

    [ValueConversion(typeof(Color), typeof(System.Drawing.Color))]
    public class PlayerBorderConverter : IValueConverter
    {
        /// <summary>
        /// Returns a uniform 1-pixel Thickness only for PlayerKind.CPU. Any other kind, null, or a
        /// non-PlayerKind value gives 0. Example: PlayerKind.CPU gives Thickness(1) on all four
        /// sides.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var kind = value as Player.PlayerKind?;
            if (kind.HasValue)
            {
                if (kind == Player.PlayerKind.CPU)
                {
                    return new Thickness(1);
                }
            }
            return new Thickness(0);
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The converter is one-way; any attempt to write back through the binding throws.
            throw new InvalidOperationException();
        }
    }

    public class GameStateGame : GameState, INotifyPropertyChanged
    {
        static GameStateGame instance;
        /// <summary>
        /// Shared page created by the first GeneratePage call with this state as its view model;
        /// PageBack reads from it.
        /// </summary>
        static PageGame _page;
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// True only when the application is in Replay mode and the config's ReplayLocal flag is
        /// false.
        /// </summary>
        public bool IsVisibleSpeed
        {
            get
            {
                return WeatherTypingApplication.Instance.GetGameMode() == WeatherTypingApplication.GameMode.Replay && !WeatherTypingConfig.Instance.ReplayLocal;
            }
        }
        /// <summary>
        /// CanSpeedUp is false when Toggle is positive and CanSpeedDown is false when it is
        /// negative. For Toggle 1, only speed-down is enabled; for Toggle 0, both are.
        /// </summary>
        public bool CanSpeedUp
        {
            get
            {
                if (WeatherTypingApplication.Instance.Toggle > 0)
                {
                    return false;
                }
                return true;
            }
        }
        public bool CanSpeedDown
        {
            get
            {
                if (WeatherTypingApplication.Instance.Toggle < 0)
                {
                    return false;
                }
                return true;
            }
        }
        public static GameStateGame Instance
        {
            get
            {
                if(instance == null)
                {
                    instance = new GameStateGame();
                }
                return instance;
            }
        }
        /// <summary>
        /// Kanji and Hira read the application's current word on every get. Bound controls see a
        /// new word only after Init raises PropertyChanged for them.
        /// </summary>
        public string Kanji { 
            get {
                return WeatherTypingApplication.Instance.GetWord().Kanji;
            } 
        }

        public string Hira { 
            get {
                return WeatherTypingApplication.Instance.GetWord().Hira;
            } 
        }

        public ObservableCollection<Player> Players{
            get
            {
                return WeatherTypingApplication.Instance.GetPlayers();
            }
        }
        public bool ShowHira
        {
            get
            {
                // Always true; Init still raises a notification for it.
                return true; // for 1 rule
            }
        }
        private GameStateGame()
        {
        }
        /// <summary>
        /// Builds the page once with this instance, but calls its Init on every call.
        /// </summary>
        public override Page GeneratePage()
        {
            if (_page == null)
            {
                _page = new PageGame(this);
            }
            _page.Init();
            return _page;
        }

        /// <summary>
        /// Depends on GeneratePage having run, since _page is null before the first call.
        /// </summary>
        public BitmapSource PageBack{
            get{
                return _page.PageBack;
            }
        }

        public override void Init(Player player)
        {
            // Only PlayerLocal instances refresh bindings; Init does nothing for other player
            // types.
            if (player is PlayerLocal)
            {
                // word
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Kanji"));
                    PropertyChanged(this, new PropertyChangedEventArgs("Hira"));
                    PropertyChanged(this, new PropertyChangedEventArgs("IsVisibleSpeed"));
                    PropertyChanged(this, new PropertyChangedEventArgs("CanSpeedUp"));
                    PropertyChanged(this, new PropertyChangedEventArgs("CanSpeedDown"));
                    PropertyChanged(this, new PropertyChangedEventArgs("ShowHira"));
                }
                // The display string is refreshed when the IM plugin check returns false, or for
                // PrePlayer or CPU kinds regardless of the plugin.
                if (!VersionWeatherTyping.InstanceApp.IMPlugin() || player.Kind==Player.PlayerKind.PrePlayer || player.Kind == Player.PlayerKind.CPU)
                {
                    player.UpdateDisplayString();
                }
            }
        }
        public override void Destroy(Player player)
        {
        }
        public override ExecCommand OnKey(Player player, int key, CommandItem.Result result, ref bool nextword, ref bool remove)
        {
            LogWriter.Instance.Out(player.Name + ":input[" + key + "]", LogWriter.LogLevel.DEBUG);
            // Escape is tested before the retired check, so even a retired player can leave with
            // back/End.
            if (key == (int)WTKeyCode.KEY_ESCAPE)
            {
                return new ExecCommand(CommandItem.Kind.back, 0, CommandItem.Result.End);
            }
            if (player.IsRetired)
            {
                return new ExecCommand(CommandItem.Kind.none, 0, CommandItem.Result.None);
            }
            // A key that Input accepts may finish the word. If IsAccept then holds, the word is
            // completed, Point rises by one (3 becomes 4), and nextword tells the caller to
            // advance.
            if (player.Input(key, result))
            {
                LogWriter.Instance.Out("player[" + player.Name + "] accept 1 char", LogWriter.LogLevel.DEBUG);
                if (player.IsAccept())
                {
                    player.CompleteWord();
                    player.Point += 1;
                    nextword = true;
                }
            }
            else
            {
                // A rejected key is only logged, and only while the word is not already accepted;
                // no miss counter changes here.
                if (!player.IsAccept())
                {
                    LogWriter.Instance.Out("player[" + player.Name + "] 1 miss " + key, LogWriter.LogLevel.INFORMATION);
                }
            }
            // Every path except escape returns none, 0, None; the outcome reaches the caller
            // through player state and nextword.
            return new ExecCommand(CommandItem.Kind.none, 0, CommandItem.Result.None);
        }

        /// <summary>
        /// Only a back touch produces back/End; any other kind yields none.
        /// </summary>
        public override ExecCommand OnTouch(CommandItem.Kind command)
        {
            if (command == CommandItem.Kind.back)
            {
                return new ExecCommand(CommandItem.Kind.back, 0, CommandItem.Result.End);
            }
            return new ExecCommand(CommandItem.Kind.none, 0, CommandItem.Result.None);
        }
        /// <summary>
        /// A back command plays the click sound, logs the player, and sets end. The returned
        /// command is none either way.
        /// </summary>
        public override ExecCommand OnCommand(Player player, CommandItem.Kind command, ref bool end, ref bool remove)
        {
            if (command == CommandItem.Kind.back)
            {
                WeatherTypingApplication.Instance.PlaySound("click");
                LogWriter.Instance.Out("player[" + player.Name + "] end", LogWriter.LogLevel.INFORMATION);
                end = true;
            }
            return new ExecCommand(CommandItem.Kind.none, 0, CommandItem.Result.None);
        }
        /// <summary>
        /// Re-raises only the two speed-availability properties so bound controls re-read Toggle;
        /// the word and other properties are not refreshed.
        /// </summary>
        public void Update()
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs("CanSpeedUp"));
                PropertyChanged(this, new PropertyChangedEventArgs("CanSpeedDown"));
            }
        }
    }

    /// <summary>
    /// Return value of every state handler: the command kind, a key code and a result. The shown
    /// states always pass key 0.
    /// </summary>
    public class ExecCommand
    {
        public CommandItem.Kind Type { get; set; }
        public int Key { get; set; }
        public CommandItem.Result Result { get; set; }

        public ExecCommand(CommandItem.Kind type, int key, CommandItem.Result result)
        {
            Type = type;
            Key = key;
            Result = result;
        }
    }
}
