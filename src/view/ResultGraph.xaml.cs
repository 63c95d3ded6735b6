/*
 * Builds a result view from a HistoryItem. It draws one speed line and one accuracy line per
 * player, plus a strip that marks which player completed each word. Setting Result or loading the
 * control runs Init, which sizes the axes from the histories, builds the colored lines and
 * collects one WinPlayer per word. Update then turns WinPlayers into positioned WinPlayerUI
 * entries using the current width, and it runs again on every size change. The collections are
 * exposed as properties, and DataContext is the control itself so the XAML can bind to them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Collections.ObjectModel;

using com.garvilin.Common;
using com.garvilin.Common.UI;
using com.garvilin.WeatherTyping.model.history;
using com.garvilin.WeatherTyping.model.player;

namespace com.garvilin.WeatherTyping.view {
    /// <summary>
    /// ResultGraph.xaml の相互作用ロジック
    /// </summary>
    public partial class ResultGraph : UserControl {

        /// <summary>
        /// Marker for one word index: the color of the player who completed it, or white when more
        /// than one did.
        /// </summary>
        public class WinPlayer {
            public Brush PlayerColor { get; set; }
            public int Word { get; set; }
        }
        /// <summary>
        /// Layout form of a WinPlayer, computed by Update from the current width.
        /// </summary>
        public class WinPlayerUI {
            public Brush PlayerColor { get; set; }
            public Thickness Margin { get; set; }
            public double Width { get; set; }
        }

        public HistoryItem Result {
            get { return _result; }
            set {
                _result = value;
                // Init reads Result.PlayerScores, so Result must be set before Init runs,
                // including the call from OnLoaded.
                Init();
            }
        }

        public List<WinPlayer> WinPlayers { get; set; }
        public ObservableCollection<WinPlayerUI> WinPlayersUI { get; set; }

        public ObservableCollection<LineChart.ChartLine> SpeedLines { get; set; }
        public ObservableCollection<LineChart.ChartLine> AccuracyLines { get; set; }

        private HistoryItem _result;
        private int _words;

        /// <summary>
        /// Grid spacing for the axes: every 5 words, every 200 displayed speed units and every 20
        /// accuracy points.
        /// </summary>
        private readonly int WORDSTEP = 5;
        private readonly int SPEEDSTEP = 200;
        private readonly int ACCURACYSTEP = 20;

        #region 初期化
        public ResultGraph() {

            SpeedLines = new ObservableCollection<LineChart.ChartLine>();
            AccuracyLines = new ObservableCollection<LineChart.ChartLine>();
            WinPlayersUI = new ObservableCollection<WinPlayerUI>();
            WinPlayers = new List<WinPlayer>();

            InitializeComponent();

            // Empty axis lists give the charts non-null lists before the first Init fills them.
            _speed.LeftAxis = new List<double>();
            _speed.BottomAxis = new List<double>();
            _accuracy.LeftAxis = new List<double>();
            _accuracy.BottomAxis = new List<double>();

            DataContext = this;
        }

        private void OnLoaded(object sender, RoutedEventArgs e) {
            Init();
        }

        public void Init() {
            SpeedLines.Clear();
            AccuracyLines.Clear();
            WinPlayers.Clear();
            _words = 0;
            int maxSpeed = 0;

            foreach(HistoryItem.PlayerScore score in Result.PlayerScores) {
                foreach(int? speed in score.SpeedHistory) {
                    // A null speed compared with an int gives false, so gaps in a history never
                    // affect the maximum.
                    if (speed > maxSpeed) {
                        maxSpeed = speed.Value;
                    }
                }
            }
            // Rounds the maximum up to a multiple of SPEEDSTEP*SPEED_ADJUST; with a product of
            // 200, 350 becomes (350+199)/200*200 = 400, and 0 stays 0.
            maxSpeed = ((maxSpeed + SPEEDSTEP * History.SPEED_ADJUST - 1) / (SPEEDSTEP*History.SPEED_ADJUST)) * SPEEDSTEP*History.SPEED_ADJUST;

            foreach (HistoryItem.PlayerScore score in Result.PlayerScores) {
                // _words is the longest speed or accuracy history among all players.
                if (score.SpeedHistory.Count() > _words) {
                    _words = score.SpeedHistory.Count();
                }
                if (score.AccuracyHistory.Count() > _words) {
                    _words = score.AccuracyHistory.Count();
                }
            }

            // MaxX is one past the last word, because points are plotted at x = 1.._words.
            _speed.MaxX = _words+1;
            // The raw maximum is divided by SPEED_ADJUST, the same scaling used for the plotted
            // speed points.
            _speed.MaxY = maxSpeed / History.SPEED_ADJUST;
            _accuracy.MaxX = _words + 1;
            // The Y range runs to 120 while the ticks stop at 100, which leaves room above a 100%
            // point.
            _accuracy.MaxY = 120;

            _speed.LeftAxis = new List<double>();
            // Left ticks include 0; a MaxY of 400 gives 0, 200 and 400.
            for (int i = 0; i <= _speed.MaxY; i += SPEEDSTEP) {
                _speed.LeftAxis.Add(i);
            }
            _speed.BottomAxis = new List<double>();
            // Bottom ticks start at 5, so results with fewer than 5 words get no bottom ticks.
            for (int i = WORDSTEP; i <= _words; i += WORDSTEP) {
                _speed.BottomAxis.Add(i);
            }

            _accuracy.LeftAxis = new List<double>();
            for (int i = ACCURACYSTEP; i <= 100; i += ACCURACYSTEP) {
                _accuracy.LeftAxis.Add(i);
            }
            _accuracy.BottomAxis = new List<double>();
            for (int i = WORDSTEP; i <= _words; i += WORDSTEP) {
                _accuracy.BottomAxis.Add(i);
            }
            
            // 色変更
            var brushes = new Dictionary<ISmartListItem,SolidColorBrush>();
            foreach(HistoryItem.PlayerScore info in Result.PlayerScores) {
                // Alpha 150 makes the color translucent; the brush is keyed by score so the lines
                // and win markers of one player share it.
                brushes[info] = new SolidColorBrush(new Color() { R = info.Color.R, G = info.Color.G, B = info.Color.B, A = 150 });

                var speedLine = new LineChart.ChartLine(_speed);
                SpeedLines.Add(speedLine);
                List<Point?> speedPoints = new List<Point?>();
                // X is the 1-based word number; null entries stay null so each point keeps its
                // word position and the gap is kept in the line.
                for (int i = 0; i < info.SpeedHistory.Count; ++i) {
                    if (info.SpeedHistory[i] != null) {
                        speedPoints.Add(new Point(i + 1, info.SpeedHistory[i].Value / History.SPEED_ADJUST));
                    } else {
                        speedPoints.Add(null);
                    }
                }
                speedLine.Points = speedPoints;
                speedLine.Labels = Result.WordHistory;
                speedLine.PointBrush = brushes[info];
                speedLine.LineBrush = brushes[info];

                var accuracyLine = new LineChart.ChartLine(_accuracy);
                AccuracyLines.Add(accuracyLine);
                List<Point?> accuracyPoints = new List<Point?>();
                for (int i = 0; i < info.AccuracyHistory.Count; ++i) {
                    if (info.AccuracyHistory[i] != null) {
                        accuracyPoints.Add(new Point(i + 1, info.AccuracyHistory[i].Value));
                    } else {
                        accuracyPoints.Add(null);
                    }
                }
                accuracyLine.Points = accuracyPoints;
                accuracyLine.Labels = Result.WordHistory;
                accuracyLine.PointBrush = brushes[info];
                accuracyLine.LineBrush = brushes[info];
            }

            // Both charts are redrawn only after every line has its points, labels and brushes.
            _speed.Update();
            _accuracy.Update();

            // Word indexes here start at 0, unlike the chart x values. The loop stops at the first
            // word nobody completed, so no later word gets a marker.
            for (int word = 0; word < _words; ++word) {
                var winners = Result.PlayerScores.Where(score => (score as HistoryItem.PlayerScore).CompleteHistory.Exists(x => x == word)).Select(score => new WinPlayer() { PlayerColor=brushes[score], Word = word } );
                if (winners.Count() == 0) {
                    break;
                }
                if (winners.Count() > 1) {
                    // A word completed by more than one player gets a single white marker instead
                    // of one per player.
                    WinPlayers.Add(new WinPlayer() { PlayerColor = new SolidColorBrush(Colors.White), Word = word });
                } else {
                    WinPlayers.Add(winners.First());
                }
            }

            Update();
        }
        #endregion
        #region UI描画
        private void OnSizeChanged(object sender, SizeChangedEventArgs e) {
            Update();
        }

        private void Update() {
            WinPlayersUI.Clear();
            // Nothing is placed until the strip has a real width, i.e. after layout.
            if (WinPlayers != null && _winPlayer.ActualWidth > 0) {
                // The left axis width is excluded: with width 540, axis 40 and 10 words each word
                // gets 50, and word 2 starts at 25 + 2*50 = 125.
                double wordWidth = (_winPlayer.ActualWidth - _speed.LeftAxisWidth) / _words;
                foreach(var item in WinPlayers) {
                    WinPlayersUI.Add(new WinPlayerUI() { PlayerColor = item.PlayerColor, Margin = new Thickness(wordWidth/2 + item.Word * wordWidth, 0, 0, 0), Width = wordWidth});
                }
            }
        }
        #endregion
    }
}
