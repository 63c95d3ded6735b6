/*
 * Player driven by the local user: keystrokes queued through InputCommand are packed into the next
 * action message and then cleared, while the typed, missed and remaining strings and the miss flag
 * live on a PlayerPrePlayer created in the constructor. Timing uses the base StartTime, EndTime
 * and FrameTime as the CPU player does, and info and word messages carry this player's own ID,
 * color, input method and keyboard.
 */
using System.Collections.Generic;
using com.garvilin.Common;
using com.garvilin.WeatherTyping.game;
using com.garvilin.WeatherTyping.viewmodel;
using com.garvilin.Common.Log;
using com.garvilin.WeatherTyping.model.word;
namespace com.garvilin.WeatherTyping.model.player
{
 public class PlayerLocal : Player
 {
  /// <summary>
  /// Always the empty string; assignments are ignored.
  /// </summary>
  override public string Order
  {
   get
   {
    return "";
   }
   set
   {
   }
  }
  public PlayerPrePlayer PrePlayer
  {
   get;
   private set;
  }
  /// <summary>
  /// Forwarded to PrePlayer.
  /// </summary>
  public override string TypedString
  {
   get
   {
    return PrePlayer.TypedString;
   }
   set
   {
    PrePlayer.TypedString = value;
   }
  }
  public override string MissedString
  {
   get
   {
    return PrePlayer.MissedString;
   }
   set
   {
    PrePlayer.MissedString = value;
   }
  }
  public override string ToTypeString
  {
   get
   {
    return PrePlayer.ToTypeString;
   }
   set
   {
    PrePlayer.ToTypeString = value;
   }
  }
  public override string InputString
  {
   get
   {
    return
        TypedString + MissedString + ToTypeString;
   }
   set
   {
   }
  }
  /// <summary>
  /// Unlike the string properties, this guards against a null PrePlayer: it reads false and drops
  /// writes.
  /// </summary>
  public override bool IsMiss
  {
   get
   {
    return PrePlayer != null && PrePlayer.IsMiss;
   }
   set
   {
    if (PrePlayer != null)
    {
     PrePlayer.IsMiss = value;
    }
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
  /// Commands queued since the last action message; drained by CreateActionMessage and discarded by
  /// CancelWord.
  /// </summary>
  private List<ExecCommand> _inputdata = new List<ExecCommand>();
  public PlayerLocal()
   : base()
  {
   Kind = Player.PlayerKind.Local;
   PrePlayer = new PlayerPrePlayer();
  }
  public override string GetKindName()
  {
   return "Local Player";
  }
  public void InputCommand(ExecCommand command)
  {
   _inputdata.Add(command);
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
   var message = new P2PMessageAction
   {
    PlayerID = ID
   };
   message.Frame = Frame;
   long time = 0;
   long curtime = Common.App.ApplicationBase.CurrentTime;
   // Time since the previous message, with StartTime advanced; after acceptance the time past
   // EndTime is subtracted.
   if (StartTime != 0)
   {
    time = curtime - StartTime;
    StartTime = curtime;
   }
   if (EndTime != 0)
   {
    time -= curtime - EndTime;
   }
   message.Time = (int)time;
   time = 0;
   if (FrameTime != 0)
   {
    time = curtime - FrameTime;
    FrameTime = curtime;
   }
   message.TimeDelta = (short)time;
   message.Composite = 0;
   // input
   message.Input = new List<int>();
   for (int i = 0; i < _inputdata.Count; i++)
   {
    // Packed as kind<<16 plus key, with the result in the top byte only when IMPlugin() is true; a
    // kind value of 1 with key 65 gives 65601.
    int command = ((int)_inputdata[i].Type << 16) + _inputdata[i].Key;
    if (VersionWeatherTyping.InstanceApp.IMPlugin())
    {
     command += ((int)_inputdata[i].Result) << 24;
    }
    message.Input.Add(command);
   }
   message.InputString = null;
   message.Position = null;
   if (VersionWeatherTyping.InstanceApp.IMPlugin())
   {
    // Sent only on change; a null value is never stored as the last sent one.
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
   // Clearing here means each queued command goes out in exactly one message.
   _inputdata.Clear();
   return message;
  }
  public override void CancelWord()
  {
   base.CancelWord();
   LogWriter.Instance.Out("m_inputdata [" + _inputdata.Count + "] discarded", LogWriter.LogLevel.DEBUG);
   _inputdata.Clear();
   StartTime = 0;
   EndTime = 0;
  }
  public override P2PMessageWord CreateWordMessage(Words.Word word)
  {
   return new P2PMessageWord
   {
    PlayerID = ID,
    Language = word.Language,
    Kanji = word.Kanji,
    Hira = word.Hira
   };
  }
  public override P2PMessagePlayerInfo CreatePlayerInfoMessage()
  {
   var message = new P2PMessagePlayerInfo
   {
    PlayerID = ID,
    PlayerName = Name,
    PlayerColor = PlayerColor,
    Handicap = (int)(Handicap * 10),
    Level = Level.ToRaw(),
    InputMethodName = CurrentInputMethod.Name,
    InputMethodAuthor = CurrentInputMethod.Author,
    InputMethodVersion = CurrentInputMethod.Version,
    InputMethodWeight = CurrentInputMethod.Weight
   };
   message.KeyCustom = new input.KeyCustomWriter().Write(CurrentInputMethod.KeyFilter, CurrentKeyCustom);
   message.InputCustom = new input.InputCustomWriter().Write(CurrentInputCustom);

   message.InputKeyboardName = CurrentKeyboard.Name;
   message.InputKeyboardAuthor = CurrentKeyboard.Author;
   message.InputKeyboardVersion = CurrentKeyboard.Version;
   return message;
  }
  /// <summary>
  /// Clears the last sent string and position so the next message resends them for the new word.
  /// </summary>
  public override void SetWord(string language, string kanji, string hira)
  {
   base.SetWord(language, kanji, hira);
   InputStringOld = null;
   PositionOld = null;
  }
 }
}
