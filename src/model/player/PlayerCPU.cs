/*
 * Simulated opponent that types the current word at a fixed speed and reports its keystrokes in
 * the same packed action-message format as the local player. Once the game state begins it waits
 * CalcWaitTime, then each CreateActionMessage call adds the elapsed time to a running total,
 * converts that total into a count of keys owed, and lets the input filter choose each next key
 * for the input automaton. StartTime, EndTime and FrameTime from the base class carry timing
 * between calls; CancelWord clears the first two and ChangeMode restarts the wait.
 */
using System;
using System.Collections.Generic;
using com.garvilin.Common;
using com.garvilin.Common.Primitive;
using com.garvilin.WeatherTyping.game;
using com.garvilin.WeatherTyping.model.input;
using com.garvilin.WeatherTyping.model.word;
using com.garvilin.WeatherTyping.plugin.input;
using com.garvilin.WeatherTyping.viewmodel;
namespace com.garvilin.WeatherTyping.model.player
{
 public class PlayerCPU : Player
 {
  public static string CPUID = "ffffffff-ffff-fffffffff-ffffffffffff";
  /// <summary>
  /// Always CPUID; assigned values are ignored.
  /// </summary>
  override public string Order
  {
   get
   {
    return CPUID;
   }
   set
   {
   }
  }
  private int _typed;
  private bool _inwaittime;
  private long _word_time;
  private int _cpuspeed;
  private int _times;
  private bool _sendRetire;
  public static Color CPUColor = new Color(130, 130, 230);
  public override string InputString
  {
   get
   {
    return TypedString + MissedString + ToTypeString;
   }
   set
   {
   }
  }
  public override int? Position
  {
   get
   {
    return TypedString != null ? TypedString.Length : (int?)null;
   }
   set
   {
   }
  }
  /// <summary>
  /// A negative speed becomes 1; a speed of 0 is kept, so this player never types.
  /// </summary>
  public PlayerCPU(int cpuspeed)
   : base()
  {
   Kind = Player.PlayerKind.CPU;
   _cpuspeed = cpuspeed;
   if (_cpuspeed < 0)
   {
    _cpuspeed = 1;
   }
   PlayerColor = CPUColor;
  }
  /// <summary>
  /// Reset so that a later retirement sends the escape command again.
  /// </summary>
  public override void ClearInfo()
  {
   _sendRetire = false;
   base.ClearInfo();
  }
  public override string GetKindName()
  {
   return "CPU";
  }
  public override void ChangeMode(GameState mode)
  {
   base.ChangeMode(mode);
   // Entering the game state zeroes the time total and starts the wait before typing from now.
   if (mode == GameStateGame.Instance)
   {
    _times = 0;
    _word_time = Common.App.ApplicationBase.CurrentTime;
    _inwaittime = true;
   }
   else
   {
    _word_time = 0;
   }
  }
  public override void CancelWord()
  {
   base.CancelWord();
   StartTime = 0;
   EndTime = 0;
  }
  public override P2PMessagePlayerInfo CreatePlayerInfoMessage()
  {
   var message = new P2PMessagePlayerInfo
   {
    PlayerID = CPUID,
    PlayerName = Name,
    PlayerColor = CPUColor,
    Handicap = (int)(Handicap * 10),
    Level = Level.ToRaw(),
    InputMethodName = CurrentInputMethod.Name,
    InputMethodAuthor = CurrentInputMethod.Author,
    InputMethodWeight = CurrentInputMethod.Weight
   };
   message.KeyCustom = new input.KeyCustomWriter().Write(CurrentInputMethod.KeyFilter, CurrentKeyCustom);
   message.InputCustom = new input.InputCustomWriter().Write(CurrentInputCustom);

   message.InputKeyboardName = CurrentKeyboard.Name;
   message.InputKeyboardAuthor = CurrentKeyboard.Author;
   message.InputKeyboardVersion = CurrentKeyboard.Version;
   return message;
  }
  public string InputStringOld
  {
   get;
   set;
  }
  public int? PositionOld
  {
   get;
   set;
  }
  override public P2PMessageAction CreateActionMessage()
  {
   var mode = WeatherTypingApplication.Instance.GetGameMode();
   // During replay this player sends nothing and callers receive null.
   if (mode == WeatherTypingApplication.GameMode.Replay)
   {
    return null;
   }
   var message = new P2PMessageAction
   {
    PlayerID = CPUID
   };
   message.Input = new List<int>();
   if (IsRetired && !_sendRetire)
   {
    // Escape key with result End, packed as result<<24 plus kind<<16 plus key; sent once per
    // retirement.
    message.Input.Add(((int)CommandItem.Result.End << 24) + ((int)CommandItem.Kind.key << 16) + (int)WTKeyCode.KEY_ESCAPE);
    _sendRetire = true;
   }
   long curtime = Common.App.ApplicationBase.CurrentTime;
   if (_inwaittime)
   {
    // Typing starts only after more than CalcWaitTime has passed since _word_time; StartTime then
    // anchors the elapsed time.
    if (curtime - _word_time > CalcWaitTime())
    {
     _inwaittime = false;
     StartTime = curtime;
    }
   }
   long time = 0;

   // Elapsed time since the previous call, with StartTime moved forward so each interval counts
   // once; while StartTime is 0 nothing accrues.
   if (StartTime != 0)
   {
    time = curtime - StartTime;
    StartTime = curtime;
   }
   if (EndTime != 0)
   {
    time -= curtime - EndTime;
   }
   _times += (int)time;
   // Speed is keys per minute: keys owed are _times*_cpuspeed/60000 minus those already typed.
   // Speed 300 after 1000 ms owes 5; with 3 already typed, 2 are sent now.
   int newTyped = _times * _cpuspeed / 60000 - _typed;
   _typed += newTyped;
   int key;
   string dummy = "";
   InputAutomaton current = _current;
   for (int i = 0; i < newTyped; i++)
   {
    if (current != null)
    {
     // Stops typing once the player or the automaton has accepted the word.
     if (!IsAccept() && !current.IsAccept())
     {
      CommandItem.Result result = CommandItem.Result.Ok;
      if ((current = InputOneKey(current, CurrentInputCustom, ref dummy, out key)).IsAccept())
      {
       EndTime = Common.App.ApplicationBase.CurrentTime;
       result = CommandItem.Result.Accept;
      }
      int command = ((int)CommandItem.Kind.key << 16) + key;
      if (VersionWeatherTyping.InstanceApp.IMPlugin())
      {
       command += ((int)result) << 24;
      }
      message.Input.Add(command);
     }
    }
   }
   message.InputString = null;
   message.Position = null;
   if (VersionWeatherTyping.InstanceApp.IMPlugin())
   {
    // Input string and position are sent only when they differ from the last sent values; SetWord
    // clears those, so the first message for a new word carries them.
    if (InputStringOld != InputString)
    {
     message.InputString = InputString;
     if (InputString != null)
     {
      InputStringOld = InputString;
     }
    }
    if (PositionOld != Position)
    {
     message.Position = Position;
     if (Position.HasValue)
     {
      PositionOld = Position;
     }
    }
   }
   long deltatime = 0;
   if (FrameTime != 0)
   {
    deltatime = curtime - FrameTime;
    FrameTime = curtime;
   }
   message.Frame = Frame;
   message.Time = (int)time;
   message.TimeDelta = (int)deltatime;
   message.Composite = 0;
   return message;
  }
  public override P2PMessageWord CreateWordMessage(Words.Word word)
  {
   return new P2PMessageWord
   {
    PlayerID = CPUID,
    Language = word.Language,
    Kanji = word.Kanji,
    Hira = word.Hira
   };
  }
  /// <summary>
  /// Asks the input filter for the key to press next from this automaton state, then feeds that key
  /// in unless the state already accepts.
  /// </summary>
  private InputAutomaton InputOneKey(InputAutomaton current, IInputCustom custom, ref string s, out int nextKey)
  {
   int pos = 0;
   nextKey = 0;
   s = CurrentInputMethod.InputFilter.FromAutomaton(current, current, CurrentInputCustom, ref pos, ref nextKey);
   if (!current.IsAccept())
   {
    bool accepted = false;
    current = current.Input(nextKey, ref accepted, null);
   }
   return current;
  }
  public override void SetWord(string language, string kanji, string hira)
  {
   base.SetWord(language, kanji, hira);
   InputStringOld = null;
   PositionOld = null;
  }
 }
}
