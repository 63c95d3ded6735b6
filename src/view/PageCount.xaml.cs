/*
 * Runs the countdown shown before a game starts. Init records a start time and starts a 100 ms
 * DispatcherTimer. Each tick turns the elapsed time into whole units in Count, and Count drives
 * CountDisplay through PropertyChanged. While Count is 1 to MaxCount a "count" sound plays once
 * per new unit. When Count passes MaxCount the timer stops, the fields reset, the "start" sound
 * plays, and every player is marked started and moved to the game state. One shared instance is
 * handed out by Instance and dropped by Reconstruct.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

using com.garvilin.Common.App;
using com.garvilin.WeatherTyping.game;

namespace com.garvilin.WeatherTyping.view {
   public partial class PageCount : PageBase, INotifyPropertyChanged {
      private PageCount() {

         InitializeComponent();
         DataContext = this;
      }

      public event PropertyChangedEventHandler PropertyChanged;

      private const int MaxCount = 3;

      private int _counter;

      private long _start;
      private long _current;

      private bool _started;
      private DispatcherTimer _timer;

      public int Count {
         get { return _counter; }
         set {
            _counter = value;
            if(null != PropertyChanged) {
               // The event names CountDisplay rather than Count, because the bound text is derived
               // from the counter.
               PropertyChanged(this, new PropertyChangedEventArgs("CountDisplay"));
            }
         }
      }

      public string CountDisplay {
         get {
            if(Count > 0 && Count <= MaxCount) {
               // Counts down: Count 1 shows "3", 2 shows "2" and 3 shows "1"; 0 or anything above
               // MaxCount shows empty text.
               return (MaxCount - _counter + 1).ToString();
            } else {
               return string.Empty;
            }
         }
      }

      private static PageCount _instance = null;

      public static void Reconstruct() {
         _instance = null;
      }

      public static PageCount Instance() {
         if(null == _instance) {
            _instance = new PageCount();
         }
         return _instance;
      }

      public void Init() {
         _start = ApplicationBase.CurrentTime;
         _current = ApplicationBase.CurrentTime;
         Count = 0;

         _timer = new DispatcherTimer();
         _timer.Tick += OnTimer;
         _timer.Interval = new TimeSpan(0, 0, 0, 0, 100);
         _timer.Start();
      }

      public void OnTimer(object sender, EventArgs e) {
         // Once the application reports its end, the timer is stopped and released so no further
         // ticks run.
         if(WeatherTypingApplication.Instance.IsEnd()) {
            _timer.Stop();
            _timer = null;
            return;
         }

         _current = ApplicationBase.CurrentTime;

         // Ticks inside the same elapsed unit are skipped, so the sound plays once per step;
         // _started lets the first tick through even when Count is already 0.
         if(_started && ((_current - _start) / 1000) == Count) {
            return;
         }
         _started = true;
         // Integer division truncates, e.g. an elapsed 2350 gives Count 2.
         Count = (int)(_current - _start) / 1000;
         if(Count == 0) {
            return;
         }
         if(Count <= MaxCount) {
            WeatherTypingApplication.Instance.PlaySound("count");
         } else if(Count >= MaxCount + 1) {
            // Everything is reset here so a later Init starts from zero with a fresh timer.
            _timer.Stop();
            _timer = null;
            _started = false;

            Count = 0;
            _start = 0;
            _current = 0;

            WeatherTypingApplication.Instance.PlaySound("start");
            WeatherTypingApplication.Instance.CountOver();

            foreach(var player in WeatherTypingApplication.Instance.GetPlayers()) {
               player.IsStarted = true;
               WeatherTypingApplication.Instance.ChangeState(player, viewmodel.GameStateGame.Instance);
            }
            return;
         }
      }
   }
}
