/*
 * Keeps the list of play results shown in the UI and the score formula used by both results and
 * live players. Every change to Results goes through UIDispatcher.UIDispatch, so collection edits
 * run on the UI thread that bound views read from. CalcTotalPoint is static so Player.TotalPoint
 * can use the same formula; Calc applies it to each stored score. Insert can keep Results in
 * descending order of local total point.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using com.garvilin.Common.Security;
using com.garvilin.Common.UI;
using com.garvilin.WeatherTyping.game;
using com.garvilin.WeatherTyping.model.input;

namespace com.garvilin.WeatherTyping.model.history
{
    /// <summary>履歴を表すクラス</summary>
    public class History
    {
        /// <summary>結果</summary>
        public ObservableCollection<ISmartListItem> Results { get; set; }

        /// <summary>初期化</summary>
        public History()
        {
            Results = new ObservableCollection<ISmartListItem>();
        }

        /// <summary>履歴を消す</summary>
        public void Clear()
        {
            UIDispatcher.UIDispatch(() => { Results.Clear(); });
        }

        /// <summary>
        /// 計算が外部から可能であるように static メソッドとしておく
        /// </summary>
        public static int CalcTotalPoint(int speed, int accuracy, int complete, string inputMethodAuthor, string inputMethodName, int inputMethodVersion, Dictionary<string, double?> inputMethodWeight, List<string> languages)
        {
            // Speed arrives already multiplied by SPEED_ADJUST and accuracy is a percentage. For
            // example, speed 30000 and accuracy 95 give 2,850,000; with 15 completed words this
            // becomes 2,850,000 * 15 / 30 = 1,425,000; weight 1.0 then gives 1,425,000 / 100 =
            // 14250.
            int totalPoint = speed * accuracy;
            // Fewer than 30 completed words scales the score down in proportion; 30 or more leaves
            // it unchanged.
            if (complete < 30)
                totalPoint = totalPoint * complete / 30;

            double weight = 0.0;
            // In this branch only the registered input method's ja-JP weight counts, and the
            // passed weight table and languages are ignored.
            if (!VersionWeatherTyping.InstanceApp.EnableWordLanguage())
            {
                var im = InputMethodFactory.InputMethods.Where(x => x.Author == inputMethodAuthor && x.Name == inputMethodName && x.Version == inputMethodVersion);
                // A stored score matching no registered method, or several, is worth 0.
                if (im.Count() != 1)
                {
                    return 0; // ユーザーのスコアに記録されているが、実物が見つからない場合は0点
                }

                if (im.First().Weight.ContainsKey("ja-JP"))
                {
                    if (im.First().Weight["ja-JP"].HasValue)
                    {
                        weight = im.First().Weight["ja-JP"].Value;
                    }
                    else
                    {
                        return 0; // 入力メソッドに JA-JP の表記はあるが、空なので 0点
                    }
                }
                else
                {
                    return 0; // 入力メソッドに JA-JP の表記さえなかったので 0点
                }
            }
            else
            {
                // A null weight table means the weights come from the registered method with the
                // same author, name and version.
                if (inputMethodWeight == null)
                {
                    var im = InputMethodFactory.InputMethods.Where(x => x.Author == inputMethodAuthor && x.Name == inputMethodName && x.Version == inputMethodVersion);
                    if (im.Count() != 1)
                    {
                        return 0; // ユーザーのスコアに記録されているが、実物が見つからない場合は0点
                    }
                    inputMethodWeight = im.First().Weight;
                }

                // Averages one weight per language entry, and a missing or empty entry counts as
                // 1.0. For example, ja-JP at 1.2 and an unlisted en-US give (1.2 + 1) / 2 = 1.1.
                foreach (var lang in languages)
                {
                    if (inputMethodWeight.ContainsKey(lang))
                    {
                        if (inputMethodWeight[lang].HasValue)
                        {
                            weight += inputMethodWeight[lang].Value;
                        }
                        else
                        {
                            weight += 1; // 入力メソッドに言語の表記はあるが、値が空であるため 1.0w
                        }
                    }
                    else
                    {
                        weight += 1; // 入力メソッドに言語の表記がないため 1.0w
                    }
                }
                weight /= languages.Count();
            }

            // The cast truncates toward zero after weighting.
            totalPoint = (int)(totalPoint * weight);

            // Dividing by SPEED_ADJUST removes the scaling carried in by speed.
            totalPoint /= SPEED_ADJUST;

            return totalPoint;
        }

        /// <summary>計算</summary>
        public void Calc(HistoryItem history, bool check)
        {
            UIDispatcher.UIDispatch(() =>
            {
                foreach (HistoryItem.PlayerScore ps in history.PlayerScores)
                {
                    ps.TotalPoint = CalcTotalPoint(ps.Speed, ps.Accuracy, ps.Complete, ps.InputMethodAuthor, ps.InputMethodName, ps.InputMethodVersion, ps.InputMethodWeight, ps.Languages);
                }

                // Check is recomputed only after all totals are updated.
                if (check)
                    history.Check = history.getCheckAll();
            });
        }

        /// <summary>挿入</summary>
        public void Insert(HistoryItem history, bool sort)
        {
            UIDispatcher.UIDispatch(() =>
            {
                //挿入位置を探して追加（ソート済みの状態を維持する）
                if (sort)
                {
                    int i = 0;
                    for (; i < Results.Count; i++)
                    {
                        // Stops at the first item scoring strictly lower, so a new item goes after
                        // existing items with an equal score. For example, inserting 300 into
                        // [500, 300, 300] puts it at index 3.
                        if (((HistoryItem)Results[i]).LocalScore.TotalPoint < history.LocalScore.TotalPoint)
                            break;
                    }

                    Results.Insert(i, history);
                }
                else
                {
                    Results.Add(history);
                }
            });
        }

        /// <summary>削除</summary>
        public void Remove(HistoryItem history)
        {
            UIDispatcher.UIDispatch(() => { Results.Remove(history); });
        }

        public static bool IsEntryNetworkRanking(string author, string name)
        {
            if (String.IsNullOrEmpty(name))
            {
                return false;
            }

            // Counts only when the author has a known public key.
            return KnownSignature.GetPublicKey(author) != null;
        }

        public static readonly int SPEED_ADJUST = 100;
    }
}
