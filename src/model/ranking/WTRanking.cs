/*
 * Holds one ranking row as an ISmartListItem, with its rank, name, points, word list, input
 * method, word count and date.
 */
using System;
using com.garvilin.Common.UI;

namespace com.garvilin.WeatherTyping.model.ranking {
    public class WTRanking : ISmartListItem {
        public int No { get; set; }
        public string Name { get; set; }
        public string Link { get; set; }
        public int TotalPoint { get; set; }
        public string Comment { get; set; }
        public string WordName { get; set; }
        public string InputMethodName { get; set; }
        public int Words { get; set; }

        /// <summary>
        /// A word count of 0 is shown as an empty string instead of "0".
        /// </summary>
        public string WordsDisplay { get { return Words == 0 ? "" : Words.ToString(); } }
        public DateTime Date { get; set; }

        public override string ToString() {
            return this.No + " " + this.Name + " " + this.TotalPoint;
        }
    }
}
