/*
 * Holds the game rule, a word count and a win condition, and flattens it into an int list as
 * [length, word count, win code]. FromBinary reads the word count and win code back by position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.garvilin.Common.UI;

namespace com.garvilin.WeatherTyping.model {
    public class Rule {
        public enum WinAllType {
            TotalPoint = 0, // 得点優先
            Word = 1        // 単語単位
        }

        public Rule.WinAllType WinAll { get; set; }
        public int Words { get; set; }

        public Rule() {
            WinAll = Rule.WinAllType.TotalPoint;
            // A new rule defaults to 30 words with total points deciding the winner.
            Words = 30;
        }

        public void ToBinary(List<int> v) {
            // ゲームルール
            v.Add(0);

            // 単語の数
            v.Add(Words);

            // 勝利条件
            switch (WinAll) {
                case Rule.WinAllType.TotalPoint:
                    v.Add(0);
                    break;
                case Rule.WinAllType.Word:
                    v.Add(1);
                    break;
            }

            // The placeholder in the first slot is replaced by the list length. With an empty list
            // passed in, the defaults give [3, 30, 0].
            v[0] = v.Count();
        }

        public void FromBinary(List<int> v) {
            IEnumerator<int> e = v.GetEnumerator();

            // The first step skips the length slot. A win code other than 0 or 1 leaves WinAll
            // unchanged.
            e.MoveNext();

            e.MoveNext();
            Words = e.Current;

            e.MoveNext();
            switch (e.Current) {
                case 0:
                    WinAll = Rule.WinAllType.TotalPoint;
                    break;
                case 1:
                    WinAll = Rule.WinAllType.Word;
                    break;
            }
        }
    }
}
