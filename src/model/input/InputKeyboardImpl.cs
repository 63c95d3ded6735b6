/*
 * Defines the abstract keyboard layout model: a layout is identified by author, name and version,
 * is made of rows (KeyLine) holding keys (KeyTop), and can be signed and verified over the bytes a
 * subclass returns from GetBinary. The layout's Name, Author, Version and Memo setters, and the
 * key size and home setters, raise PropertyChanged so listeners see each change.
 * CheckInputKeyboard and CheckSignature log through LogWriter and return false to reject a layout.
 * KeyLine implements IGroup so keys can be moved by removing them from one row and inserting them
 * into another, and each key reports through IsFree whether its row is the stock row.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using com.garvilin.Common;
using com.garvilin.Common.Log;
using com.garvilin.Common.Primitive;
using com.garvilin.Common.Security;
using com.garvilin.Common.UI;
using com.garvilin.WeatherTyping.plugin.input;
using System.Collections.Generic;
namespace com.garvilin.WeatherTyping.model.input
{
 public abstract class InputKeyboardImpl : InputKeyboard, INotifyPropertyChanged
 {
  public event PropertyChangedEventHandler PropertyChanged;
  public string Path { get; set; }
  public bool IsLoaded { get; set; }

  private string _memo = "";
  public InputKeyboardImpl()
   : base()
  {
   IsLoaded = false;
  }
  /// <summary>
  /// Composite key joined with colons, recomputed on each read: Author "a", Name "JIS" and Version
  /// 2 give "a:JIS:2".
  /// </summary>
  public string ID
  {
   get
   {
    return Author + ":" + Name + ":" + Version;
   }
  }
  private int _version;
  override public int Version
  {
   get
   {
    return _version;
   }
   set
   {
    // Each setter stores the value first, then raises the event only if a handler is attached; it
    // fires even when the value did not change.
    _version = value;
    if(PropertyChanged!=null)
    {
     PropertyChanged(this, new PropertyChangedEventArgs("Version"));
    }
   }
  }
  private string _name = "";
  override public string Name
  {
   get
   {
    return _name;
   }
   set
   {
    _name = value;
    if(PropertyChanged!=null)
    {
     PropertyChanged(this, new PropertyChangedEventArgs("Name"));
    }
   }
  }
  private string _author = "";
  override public string Author
  {
   get
   {
    return _author;
   }
   set
   {
    _author = value;
    if(PropertyChanged!=null)
    {
     PropertyChanged(this, new PropertyChangedEventArgs("Author"));
    }
   }
  }
  public string Memo
  {
   get
   {
    return _memo;
   }
   set
   {
    _memo = value;
    if(PropertyChanged!=null)
    {
     PropertyChanged(this, new PropertyChangedEventArgs("Memo"));
    }
   }
  }
  public string Signature { get; set; }
  abstract public byte[] GetBinary();
  /// <summary>
  /// Signs exactly the bytes GetBinary returns, so a signature matches only while the subclass
  /// produces the same bytes for the layout.
  /// </summary>
  public string Sign(Signature key)
  {
   return key.Sign(GetBinary());
  }
  /// <summary>
  /// Rejects a null or empty Name or Author, or a negative Version; Version 0 passes. Name is
  /// checked first because the later log messages include it.
  /// </summary>
  public bool CheckInputKeyboard()
  {
   if (string.IsNullOrEmpty(Name))
   {
    LogWriter.Instance.Out("Loading InputKeyboard error. No Name.", LogWriter.LogLevel.ERROR);
    return false;
   }
   if (string.IsNullOrEmpty(Author))
   {
    LogWriter.Instance.Out("Loading InputKeyboard error. " + Name + ":No Author.", LogWriter.LogLevel.ERROR);
    return false;
   }
   if (Version < 0)
   {
    LogWriter.Instance.Out("Loading InputKeyboard error. " + Name + ":No Version.", LogWriter.LogLevel.ERROR);
    return false;
   }
   return true;
  }
  /// <summary>
  /// Looks up the public key registered for Author; when a key exists and dev mode is off, the
  /// stored Signature must verify against GetBinary's bytes, while in dev mode verification is
  /// skipped.
  /// </summary>
  public bool CheckSignature()
  {
   var key = KnownSignature.GetPublicKey(Author);
   if (key == null)
   {
    LogWriter.Instance.Out("Loading InputKeyboard: Unknown Author:" + Author, LogWriter.LogLevel.ERROR);
    return true;
   }
   if (InputKeyboardFactory.IsDevMode == false)
   {   
    if (!key.Verify(GetBinary(), Signature))
    {
     LogWriter.Instance.Out("Loading InputKeyboard error. Invalid signature", LogWriter.LogLevel.ERROR);
     return false;
    }
   }
   return true;
  }
  public ObservableCollection<KeyLine> KeyLines { get; set; }
  /// <summary>
  /// A single key: margin and size values, key code, home flag, and the IItem flags used by the
  /// IGroup reordering.
  /// </summary>
  public class KeyTop : IItem, IData, INotifyPropertyChanged
  {
   public event PropertyChangedEventHandler PropertyChanged;
   /// <summary>
   /// Display text per key code, shared by every key; Label reads from it.
   /// </summary>
   private static Dictionary<WTKeyCode, string> _labels = new Dictionary<WTKeyCode, string>()
    {
     {WTKeyCode.Nop,""},
     {WTKeyCode.NUM0,"0"},
     {WTKeyCode.NUM1,"1"},
     {WTKeyCode.NUM2,"2"},
     {WTKeyCode.NUM3,"3"},
     {WTKeyCode.NUM4,"4"},
     {WTKeyCode.NUM5,"5"},
     {WTKeyCode.NUM6,"6"},
     {WTKeyCode.NUM7,"7"},
     {WTKeyCode.NUM8,"8"},
     {WTKeyCode.NUM9,"9"},
     {WTKeyCode.ALPHABET_A,"A"},
     {WTKeyCode.ALPHABET_B,"B"},
     {WTKeyCode.ALPHABET_C,"C"},
     {WTKeyCode.ALPHABET_D,"D"},
     {WTKeyCode.ALPHABET_E,"E"},
     {WTKeyCode.ALPHABET_F,"F"},
     {WTKeyCode.ALPHABET_G,"G"},
     {WTKeyCode.ALPHABET_H,"H"},
     {WTKeyCode.ALPHABET_I,"I"},
     {WTKeyCode.ALPHABET_J,"J"},
     {WTKeyCode.ALPHABET_K,"K"},
     {WTKeyCode.ALPHABET_L,"L"},
     {WTKeyCode.ALPHABET_M,"M"},
     {WTKeyCode.ALPHABET_N,"N"},
     {WTKeyCode.ALPHABET_O,"O"},
     {WTKeyCode.ALPHABET_P,"P"},
     {WTKeyCode.ALPHABET_Q,"Q"},
     {WTKeyCode.ALPHABET_R,"R"},
     {WTKeyCode.ALPHABET_S,"S"},
     {WTKeyCode.ALPHABET_T,"T"},
     {WTKeyCode.ALPHABET_U,"U"},
     {WTKeyCode.ALPHABET_V,"V"},
     {WTKeyCode.ALPHABET_W,"W"},
     {WTKeyCode.ALPHABET_X,"X"},
     {WTKeyCode.ALPHABET_Y,"Y"},
     {WTKeyCode.ALPHABET_Z,"Z"},
     {WTKeyCode.KEY_SPACE," "},
     {WTKeyCode.KEY_MINUS,"-"},
     {WTKeyCode.KEY_EQUALSIGN,"^"},
     {WTKeyCode.KEY_YEN,"￥"},
     {WTKeyCode.KEY_AT,"@"},
     {WTKeyCode.KEY_SQUAREBRACKETOPEN,"["},
     {WTKeyCode.KEY_SEMICOLON,";"},
     {WTKeyCode.KEY_COLON,":"},
     {WTKeyCode.KEY_SQUAREBRACKETCLOSE,"]"},
     {WTKeyCode.KEY_COMMA,","},
     {WTKeyCode.KEY_PERIOD,"."},
     {WTKeyCode.KEY_SLASH,"/"},
     {WTKeyCode.KEY_JISXX,"\\"},
     {WTKeyCode.KEY_GAZE,"="},
     {WTKeyCode.KEY_CURLYBRACKETOPEN,"'"},
     {WTKeyCode.KEY_CURLYBRACKETCLOSE,"`"},
     {WTKeyCode.KEY_EXTRA,"102"},
     {WTKeyCode.KEY_AISU,"AB1"},
     {WTKeyCode.KEY_EISU,"AB2"},
     {WTKeyCode.TENKEY_NUM0,"T0"},
     {WTKeyCode.TENKEY_NUM1,"T1"},
     {WTKeyCode.TENKEY_NUM2,"T2"},
     {WTKeyCode.TENKEY_NUM3,"T3"},
     {WTKeyCode.TENKEY_NUM4,"T4"},
     {WTKeyCode.TENKEY_NUM5,"T5"},
     {WTKeyCode.TENKEY_NUM6,"T6"},
     {WTKeyCode.TENKEY_NUM7,"T7"},
     {WTKeyCode.TENKEY_NUM8,"T8"},
     {WTKeyCode.TENKEY_NUM9,"T9"},
     {WTKeyCode.TENKEY_ASTRISC,"T*"},
     {WTKeyCode.TENKEY_PLUS,"T+"},
     {WTKeyCode.TENKEY_MINUS,"T-"},
     {WTKeyCode.TENKEY_SLASH,"T/"},
     {WTKeyCode.TENKEY_PERIOD,"T."},
     {WTKeyCode.TENKEY_GAZE,"T="},
    };
   private double _margin;
   public double Margin
   {
    get
    {
     return _margin;
    }
    set
    {
     _margin = value;
     if(PropertyChanged!=null)
     {
      PropertyChanged(this, new PropertyChangedEventArgs("Margin"));
     }
    }
   }
   private double _width;
   public double Width
   {
    get
    {
     return _width;
    }
    set
    {
     _width = value;
     if(PropertyChanged!=null)
     {
      PropertyChanged(this, new PropertyChangedEventArgs("Width"));
     }
    }
   }
   private double _height;
   public double Height
   {
    get
    {
     return _height;
    }
    set
    {
     _height = value;
     if(PropertyChanged!=null)
     {
      PropertyChanged(this, new PropertyChangedEventArgs("Height"));
     }
    }
   }
   public WTKeyCode KeyCode { get; set; }
   /// <summary>
   /// Throws KeyNotFoundException when KeyCode has no entry in _labels, so every code given to a
   /// key needs one.
   /// </summary>
   public string Label { get { return _labels[KeyCode]; } }
   private bool _isPlaceHolder;
   public bool IsPlaceHolder { get { return _isPlaceHolder; } set { _isPlaceHolder = value; } }
   private bool _isReorderable = true;
   public bool IsReorderable { get { return _isReorderable; } set { _isReorderable = value; } }
   private IGroup _parent;
   public IGroup Parent
   {
    get { return _parent; }
    set
    {
     // Raises IsFree rather than Parent, because IsFree is computed from the parent row's IsStock
     // flag.
     _parent = value;
     if (PropertyChanged != null)
     {
      PropertyChanged(this, new PropertyChangedEventArgs("IsFree"));
     }
    }
   }
   /// <summary>
   /// Requires Parent to be a KeyLine; a key in the stock row is not free, a key in any other row
   /// is.
   /// </summary>
   public bool IsFree { get { if ((Parent as KeyLine).IsStock == true) return false; else return true; } }
   private bool _isHome;
   public bool IsHome
   {
    get { return _isHome; }
    set
    {
     _isHome = value;
     if(PropertyChanged!=null)
     {
      PropertyChanged(this, new PropertyChangedEventArgs("IsHome"));
     }
    }
   }
  }
  /// <summary>
  /// A row of keys; IsStock marks the row whose keys report IsFree as false.
  /// </summary>
  public class KeyLine : IGroup, IData
  {
   public ObservableCollection<KeyTop> KeyTops { get; set; }
   public bool IsStock { get; set; }
   public bool IsPlaceHolder { get { return false; } }
   public bool IsReorderable { get { return false; } }
   /// <summary>
   /// With no before item the key is appended; otherwise it takes before's index and pushes before
   /// one place right, so keys A, B, C with Insert(B, X) become A, X, B, C. If before is not in
   /// this row IndexOf returns -1 and Insert throws ArgumentOutOfRangeException.
   /// </summary>
   public void Insert(IItem before, IItem item)
   {
    if (before == null)
    {
     KeyTops.Add(item as KeyTop);
    }
    else
    {
     KeyTops.Insert(KeyTops.IndexOf(before as KeyTop), item as KeyTop);
    }
   }
   /// <summary>
   /// Removes the first occurrence and does nothing if the key is not in this row.
   /// </summary>
   public void Remove(IItem item)
   {
    KeyTops.Remove(item as KeyTop);
   }
  }
 }
}
