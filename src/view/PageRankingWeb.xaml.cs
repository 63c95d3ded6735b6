/*
 * A web ranking page kept as a single cached instance. Each Loaded event calls Init. Init takes a
 * shared mutex without waiting, loads the rankings from WTRankingManager into Items and reports
 * progress or errors through Message, then sets up eight columns and the list callbacks on the UI
 * dispatcher. Clicking a name in the list opens that entry's link after a Yes/No warning. A link
 * with one '@' is opened as mailto; otherwise only http and https links are opened.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Linq;
using com.garvilin.Common.UI;
using System.Threading;
using System.Collections.Generic;
using com.garvilin.Common.Resource;
using com.garvilin.WeatherTyping.model.ranking;
using System.Windows.Media.Animation;
using com.garvilin.WeatherTyping.game;
using com.garvilin.Common.Log;

namespace com.garvilin.WeatherTyping.view
{
    public partial class PageRankingWeb : PageRankingDetail, INotifyPropertyChanged
    {
        /// <summary>
        /// The cached page returned by Instance; Reconstruct clears it so the next call builds a
        /// new page.
        /// </summary>
        static PageRankingWeb _instance = null;

        /// <summary>
        /// Shared by all instances and created unowned; Init uses it as a try-lock, so an
        /// overlapping call returns at once instead of loading a second time.
        /// </summary>
        static Mutex _mutex = new Mutex(false);
        /// <summary>
        /// Bindings reach this event through the INotifyPropertyChanged interface this type
        /// implements.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Exposes the same collection that Init clears and refills, so bound views see rows appear
        /// as they are added.
        /// </summary>
        public ObservableCollection<ISmartListItem> Items { get { return _items; } }

        WTRankingManager _manager = new WTRankingManager();
        ObservableCollection<ISmartListItem> _items = new ObservableCollection<ISmartListItem>();
        /// <summary>
        /// Empty when idle. It holds the loading text during the fetch, is cleared on success, and
        /// holds the error text plus the exception message on failure.
        /// </summary>
        String _message = "";
        public String Message
        {
            get
            {
                return _message;
            }
            set
            {
                _message = value;
                if (PropertyChanged != null) { PropertyChanged(this, new PropertyChangedEventArgs("Message")); }
            }
        }

        /// <summary>
        /// The first UpdateList call runs ColumnInit, and later calls run ColumnUpdate. The flag
        /// lives on the cached instance, so only Reconstruct and a new page bring back the
        /// ColumnInit path.
        /// </summary>
        bool _initList = false;

        public static void Reconstruct()
        {
            _instance = null;
        }

        public static PageRankingWeb Instance()
        {
            // Created on first request, then reused until Reconstruct is called.
            if (_instance == null) { _instance = new PageRankingWeb(); }
            return _instance;
        }

        private PageRankingWeb()
        {
            InitializeComponent();
            // Bindings in the page's markup resolve Items and Message against the page itself.
            this.DataContext = this;
        }

        /// <summary>
        /// An async void override, so callers cannot await it. Failures while loading are caught
        /// inside and shown in Message rather than thrown.
        /// </summary>
        public override async void Init()
        {
            try
            {
                // A zero timeout makes this a non-blocking check. If another Init holds the mutex,
                // this call returns without loading or setting up columns.
                if (!_mutex.WaitOne(0, false)) { return; }
            }
            catch (AbandonedMutexException) { }
            try
            {
                // The manager is initialized before the loading text appears. If this step fails,
                // the catch sets the error message and the list keeps its old rows.
                await _manager.Init();
                Message = ResourceManager.Instance.GetString("Loading");
                // Old rows are cleared before the fetch, so the list is empty while the loading
                // text shows.
                _items.Clear();
                // The rankings are requested sorted by TotalPoint in descending order.
                List<WTRanking> rankings = await _manager.GetRankings(0, -1, "TotalPoint desc");
                // The loading text is cleared only after the fetch succeeds; rows are then added
                // one by one to the bound collection.
                Message = "";
                foreach(WTRanking item in rankings)
                {
                    _items.Add(item);
                }
            }
            catch (Exception e)
            {
                // The failure is written to the log at ERROR level and also shown to the user with
                // the exception message appended.
                LogWriter.Instance.Out("Get Ranking Failed [" + e.Message + "]", LogWriter.LogLevel.ERROR);
                Message = ResourceManager.Instance.GetString("ErrorWebRanking") + e.Message;
            }

            // The mutex is released after both success and failure; only the early return skips
            // this step, since the mutex was not taken there.
            _mutex.ReleaseMutex();
            // The column setup goes through the UI dispatcher and runs whether or not the load
            // succeeded.
            UIDispatcher.UIDispatch(
                    () =>
                    {
                        ObservableCollection<SmartListView.ColumnInfo> columns = new ObservableCollection<SmartListView.ColumnInfo>
                        {
                            new SmartListView.ColumnInfo{
                                // The rank number here is a text column. Name is a link column
                                // whose clicks go to OnClickMember with the target in the Link
                                // property, and Date uses the date column type.
                                type = SmartListView.ColumnType.Text, 
                                PropertyName = "No", 
                                HeaderName = ResourceManager.Instance.GetString("RankHeaderRank"),
                                HeaderStyle = Application.Current.FindResource("RankHeaderStyle") as Style,
                                ContentStyle = Application.Current.FindResource("RankItemStyle") as Style,
                            },
                            new SmartListView.ColumnInfo{
                                type = SmartListView.ColumnType.Link, 
                                PropertyName = "Name", 
                                HeaderName = ResourceManager.Instance.GetString("RankHeaderName"),
                                HeaderStyle = Application.Current.FindResource("RankHeaderStyle") as Style,
                                ContentStyle = Application.Current.FindResource("RankItemStyle") as Style,
                                LinkHandler = OnClickMember,
                                PropertyLink = "Link",
                            },
                            new SmartListView.ColumnInfo{
                                type = SmartListView.ColumnType.Date, 
                                PropertyName = "Date", 
                                HeaderName = ResourceManager.Instance.GetString("RankHeaderDate"),
                                HeaderStyle = Application.Current.FindResource("RankHeaderStyle") as Style,
                                ContentStyle = Application.Current.FindResource("RankItemStyle") as Style}
                                ,
                            new SmartListView.ColumnInfo{
                                type = SmartListView.ColumnType.Text, 
                                PropertyName = "WordName", 
                                HeaderName = ResourceManager.Instance.GetString("RankHeaderWordName"),
                                HeaderStyle = Application.Current.FindResource("RankHeaderStyle") as Style,
                                ContentStyle = Application.Current.FindResource("RankItemStyle") as Style,
                            },
                            new SmartListView.ColumnInfo{
                                type = SmartListView.ColumnType.Text, 
                                PropertyName = "WordsDisplay", 
                                HeaderName = ResourceManager.Instance.GetString("RankHeaderWords"),
                                HeaderStyle = Application.Current.FindResource("RankHeaderStyle") as Style,
                                ContentStyle = Application.Current.FindResource("RankItemStyle") as Style,
                            },
                            new SmartListView.ColumnInfo{
                                type = SmartListView.ColumnType.Text, 
                                PropertyName = "InputMethodName", 
                                HeaderName = ResourceManager.Instance.GetString("RankHeaderInputMethodName"),
                                HeaderStyle = Application.Current.FindResource("RankHeaderStyle") as Style,
                                ContentStyle = Application.Current.FindResource("RankItemStyle") as Style,
                            },
                            new SmartListView.ColumnInfo{
                                type = SmartListView.ColumnType.Text, 
                                PropertyName = "TotalPoint", 
                                HeaderName = ResourceManager.Instance.GetString("RankHeaderTotal"),
                                HeaderStyle = Application.Current.FindResource("RankHeaderStyle") as Style,
                                ContentStyle = Application.Current.FindResource("RankItemStyle") as Style,
                            },
                            new SmartListView.ColumnInfo{
                                type = SmartListView.ColumnType.Text, 
                                PropertyName = "Comment", 
                                HeaderName = ResourceManager.Instance.GetString("RankHeaderComment"),
                                HeaderStyle = Application.Current.FindResource("RankHeaderStyle") as Style,
                                ContentStyle = Application.Current.FindResource("RankItemStyle") as Style,
                            },
                        };

                        RankingWeb.Init(columns);
                        // InitList does nothing on this page; column sizing is done in UpdateList
                        // instead.
                        // Init runs on every load, so the callbacks are taken off before they are added.
                        RankingWeb.InitCallback -= InitList;
                        // Removing before adding keeps exactly one registration of each handler
                        // after repeated loads.
                        RankingWeb.UpdateCallback -= UpdateList;
                        RankingWeb.InitCallback += InitList;
                        RankingWeb.UpdateCallback += UpdateList;
                    }
            );

        }
        public override void Commit()
        {
        }

        private void InitList(SmartListView view)
        {
        }
        /// <summary>
        /// The first call after this page is created sets up column widths, and every later call
        /// updates them.
        /// </summary>
        private void UpdateList(SmartListView view)
        {
            if (!_initList)
            {
                WeatherTypingConfig.Instance.SizeManager.ColumnInit(view);
                _initList = true;
            }
            else
            {
                WeatherTypingConfig.Instance.SizeManager.ColumnUpdate(view);
            }
        }

        public override void OnImport()
        {
        }
        public override void OnReplay()
        {
        }
        /// <summary>
        /// Replay, upload and delete checks all return false here, and their handlers do nothing.
        /// </summary>
        public override bool ReplayCheck()
        {
            return false;
        }
        public override void OnUpload()
        {
        }
        public override bool UploadCheck()
        {
            return false;
        }
        public override bool DeleteCheck()
        {
            return false;
        }
        public override void OnDelete()
        {
        }

        /// <summary>
        /// Every load calls Init again. The mutex turns away a call that overlaps one still
        /// running.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            Init();
        }

        public override void OnKey(int key)
        {
        }

        /// <summary>
        /// The clicked hyperlink is walked up to its ListViewItem, and that row container is mapped
        /// back to its WTRanking.
        /// </summary>
        private async void OnClickMember(object sender, RoutedEventArgs e)
        {
            WTRanking result = null;
            Hyperlink hlink = sender as Hyperlink;
            if (hlink != null)
            {
                ListViewItem item = VisualHelper.FindVisualParent<ListViewItem>(hlink);
                if (item != null)
                {
                    result = RankingWeb.View.ItemContainerGenerator.ItemFromContainer(item) as WTRanking;
                }
            }
            if (result != null)
            {
                String link = result.Link;
                // An empty link does nothing.
                if (link == String.Empty) { return; }
                if (link.Where(x => x == '@').Count() == 1) { link = "mailto:" + link; }
                else if (!link.StartsWith("http://") && !link.StartsWith("https://")) { return; }
                // A Yes/No warning names the link, with No as the default answer. Nothing opens
                // unless the user picks Yes.
                var ret = await (App.Current.MainWindow as MainWindow).Show(String.Format(ResourceManager.Instance.GetString("WarningLink"), link),
                   MessagePanel.MessageBoxButton.YesNo,
                    MessagePanel.MessageBoxImage.Warning,
                    MessagePanel.MessageBoxResult.No);
                if (ret == MessagePanel.MessageBoxResult.Yes)
                {
                    // The resulting link is passed to Process.Start.
                    System.Diagnostics.Process.Start(link);
                }
            }
        }
    }
}
