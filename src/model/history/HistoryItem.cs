/*
 * Holds one typing result: the word set, time, word count and one score per player, plus stored
 * replay and check strings. LocalScore picks the score that belongs to the local player.
 * getCheckAll and getCheckLocal pack selected fields into a byte buffer with PutString and PutInt,
 * pass it to the native getCheck routine and return the result as hex. Which input-method fields
 * go into that buffer depends on Version, and UpdateLang folds older layout names into a shared
 * form. Only No and Comment raise PropertyChanged; the other properties do not notify.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Collections.ObjectModel;
using com.garvilin.Common;
using com.garvilin.Common.UI;
using com.garvilin.Common.Resource;
using com.garvilin.Common.Primitive;

namespace com.garvilin.WeatherTyping.model.history
{
    public class HistoryItem : ISmartListItem,INotifyPropertyChanged
    {
        /// <summary>
        /// Versions above 404 are past the cut-off used by UpdateLang, so records at this version
        /// keep their input-method names as stored.
        /// </summary>
        public const int CurrentVersion = 405;

        private int _no;

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged on every set, even when the value is unchanged, so listeners
        /// always see the new position.
        /// </summary>
        public int No
        {
            get { return _no; }
            set { _no = value; 
                  if (PropertyChanged != null)
                  {
                      PropertyChanged(this, new PropertyChangedEventArgs("No"));
                  }
            }
        }

        public int Version { get; set; }
        public string WordAuthor { get; set; }
        public string WordLanguage { get; set; }
        public string WordName { get; set; }
        public DateTime Date { get; set; }
        public int Words { get; set; }
        public List<string> WordHistory { get; set; }

        private string _comment;
        public string Comment
        {
            get { return _comment; }
            set 
            { 
                _comment = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Comment"));
                }
            }
        }
        /// <summary>
        /// Holds HistoryItem.PlayerScore instances typed as ISmartListItem; LocalScore, the check
        /// methods and ToString cast each entry back to PlayerScore.
        /// </summary>
        public ObservableCollection<ISmartListItem> PlayerScores { get; set; }


        public PlayerScore LocalScore
        {
            get
            {
                // A single score is treated as the local one whatever its PlayerType.
                if (PlayerScores.Count() == 1)
                {
                    return PlayerScores[0] as PlayerScore;
                }

                // With several scores, the first whose PlayerType is exactly "Local Player" is
                // returned, and null when none matches.
                var results = from x in PlayerScores
                              where (x as HistoryItem.PlayerScore).PlayerType == "Local Player"
                              select x;

                if (results.Count() <= 0)
                {
                    return null;
                }
                else
                {
                    return results.First() as PlayerScore;
                }
            }
        }
        public string LinkLabel
        {
            get
            {
                return ResourceManager.Instance.GetString("RankDetail");
            }
        }

        /// <summary>
        /// Starts with an empty score collection so LocalScore and the check methods can count it
        /// without a null test; WordHistory and the other lists stay null until set.
        /// </summary>
        public HistoryItem() 
        {
            PlayerScores = new ObservableCollection<ISmartListItem>();
        }

        public string Replay { get; set; }
        public string Check { get; set; }

        public class PlayerScore : ISmartListItem
        {
            public string PlayerType { get; set; }
            public string Name { get; set; }
            public Common.Primitive.Color Color { get; set; }
            public int Speed { get; set; }
            public int SpeedDisplay
            {
                get
                {
                    // Integer division, so any remainder is dropped.
                    return Speed / History.SPEED_ADJUST;
                }
            }
            public List<int?> SpeedHistory { get; set; }
            public int Accuracy { get; set; }
            public List<int?> AccuracyHistory { get; set; }
            public int Complete { get; set; }
            public List<int> CompleteHistory { get; set; }
            public List<string> Languages { get; set; }
            public string InputMethod { get; set; }
            public string InputMethodName { get; set; }
            public string InputMethodAuthor { get; set; }
            public int InputMethodVersion { get; set; }
            public Dictionary<string, double?> InputMethodWeight { get; set; }
            public int TotalPoint { get; set; }

            public override string ToString()
            {
                return Name + " " + TotalPoint;
            }
        }

        /// <summary>
        /// Appends the UTF-8 bytes with no length prefix or terminator, so the check depends only
        /// on the concatenated bytes.
        /// </summary>
        private void PutString(List<byte> buf, string value)
        {
            buf.AddRange(System.Text.Encoding.UTF8.GetBytes(value));
        }
        /// <summary>
        /// Appends the value as four big-endian bytes; e.g. 2024 (0x7E8) becomes 00 00 07 E8, and
        /// -1 becomes FF FF FF FF because the arithmetic shift keeps the sign bits and the byte
        /// cast keeps the low eight.
        /// </summary>
        private void PutInt(List<byte> buf, int value)
        {
            buf.Add((byte)(value >> 24));
            buf.Add((byte)((value & 0xffffff) >> 16));
            buf.Add((byte)((value & 0xffff) >> 8));
            buf.Add((byte)(value & 0xff));
        }
        /// <summary>
        /// Packs the word set, the timestamp to the second, the word count and every player's score
        /// fields in collection order; changing the order or any packed field changes the returned
        /// hex.
        /// </summary>
        public string getCheckAll()
        {
            List<byte> buf = new List<byte>();

            PutString(buf, WordAuthor);
            PutString(buf, WordName);
            PutInt(buf, Date.Year);
            PutInt(buf, Date.Month);
            PutInt(buf, Date.Day);
            PutInt(buf, Date.Hour);
            PutInt(buf, Date.Minute);
            PutInt(buf, Date.Second);
            PutInt(buf, Words);

            for (int i = 0; i < PlayerScores.Count(); i++)
            {
                var score = PlayerScores[i] as PlayerScore;

                PutString(buf, score.Name);
                PutString(buf, score.Color.ToString());
                PutInt(buf, score.Speed);
                // Null entries are packed as 0 so each slot still adds four bytes.
                foreach (var item in score.SpeedHistory)
                {
                    PutInt(buf, item.HasValue == true ? item.Value : 0);
                }
                PutInt(buf, score.Accuracy);
                foreach (var item in score.AccuracyHistory)
                {
                    PutInt(buf, item.HasValue == true ? item.Value : 0);
                }
                PutInt(buf, score.Complete);
                foreach (var item in score.CompleteHistory)
                {
                    PutInt(buf, item);
                }
                
                // Versions 300 through 402 pack the single InputMethod string; every other
                // version, including ones below 300, packs the author and the name as normalized
                // by UpdateLang.
                if( Version >= 300 && Version <= 402 )
                {
                    PutString(buf, score.InputMethod); 
                }
                else
                {
                    PutString(buf, score.InputMethodAuthor);
                    PutString(buf, UpdateLang(Version, score.InputMethodName)); 
                }
                PutInt(buf, score.TotalPoint);
            }


            var check = new byte[CommonNative.CheckSize];

            Int64 result = CommonNative.Instance.Functions.getCheck(2
                , buf.ToArray()
                , buf.Count
                , check
                , check.Length);


            // A nonzero result is logged in hex and surfaced as a generic load error, so callers
            // never get a partial check.
            if (result != 0)
            {
                com.garvilin.Common.Log.LogWriter.Instance.Out("HistoryItem:getCheck:" + result.ToString("x"), com.garvilin.Common.Log.LogWriter.LogLevel.ERROR);
                throw new Exception(com.garvilin.Common.Resource.ResourceManager.Instance.GetString("ErrorScoreLoad"));
            }

            // BitConverter gives dash-separated uppercase hex, so removing the dashes yields two
            // characters per byte; e.g. bytes 0A FF become "0AFF".
            return BitConverter.ToString(check).Replace("-", "");
        }

        /// <summary>
        /// Uses the same header fields as getCheckAll, but packs only the local score, with the
        /// given name in place of the stored one.
        /// </summary>
        public string getCheckLocal(string name)
        {
            List<byte> buf = new List<byte>();

            PutString(buf, WordAuthor);
            PutString(buf, WordName);
            PutInt(buf, Date.Year);
            PutInt(buf, Date.Month);
            PutInt(buf, Date.Day);
            PutInt(buf, Date.Hour);
            PutInt(buf, Date.Minute);
            PutInt(buf, Date.Second);
            PutInt(buf, Words);

            var score = LocalScore;

            PutString(buf, name);

            // Here every version up to 402 packs InputMethod, and later ones pack the author and
            // the raw InputMethodName without UpdateLang.
            if (Version <= 402)
            {
                PutString(buf, score.InputMethod);
            }
            else
            {
                PutString(buf, score.InputMethodAuthor);
                PutString(buf, score.InputMethodName);
            }
            PutInt(buf, score.TotalPoint);


            var check = new byte[CommonNative.CheckSize];

            Int64 result = CommonNative.Instance.Functions.getCheck(2
                , buf.ToArray()
                , buf.Count
                , check
                , check.Length);


            if (result != 0)
            {
                com.garvilin.Common.Log.LogWriter.Instance.Out("HistoryItem:getCheck:" + result.ToString("x"), com.garvilin.Common.Log.LogWriter.LogLevel.ERROR);
                throw new Exception(com.garvilin.Common.Resource.ResourceManager.Instance.GetString("ErrorScoreLoad"));
            }

            return BitConverter.ToString(check).Replace("-", "");
        }

        /// <summary>
        /// For versions up to 404, maps language-specific layout names to a shared name; e.g.
        /// version 403 with "QwertyJP" gives "Qwerty", while version 405 keeps "QwertyJP". Any
        /// other name passes through unchanged.
        /// </summary>
        private string UpdateLang(int version, string inputMethodName)
        {
            if (version <= 404)
            {
                if (inputMethodName == "QwertyEN" || inputMethodName == "QwertyJP")
                {
                    return "Qwerty";
                }
                if (inputMethodName == "DvorakEN" || inputMethodName == "DvorakJP")
                {
                    return "Dvorak";
                }
            }

            return inputMethodName;
        }

        /// <summary>
        /// Shows the list number followed by the local score's Name and TotalPoint; a null
        /// LocalScore adds nothing after the space.
        /// </summary>
        public override string ToString()
        {
            return No.ToString() + " " + LocalScore;
        }
    }
}
