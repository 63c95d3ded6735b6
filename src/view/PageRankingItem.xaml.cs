/*
 * A ranking detail page for one history result. Instance builds a new page around the given item,
 * binds RankingItem to the page and waits for Loaded. On load it defines seven columns, picks the
 * default sort from the current win rule, initializes the list and then attaches callbacks. Those
 * callbacks let the shared size manager set up column widths once and update them afterwards.
 * Import, replay, upload, delete and key handling are all empty here, and each check returns
 * false.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using com.garvilin.Common.UI;
using com.garvilin.Common.Resource;
using com.garvilin.WeatherTyping.view;
using com.garvilin.WeatherTyping.model.ranking;
using System.Windows.Media.Animation;
using com.garvilin.WeatherTyping.game;
using com.garvilin.Common.Log;
using static com.garvilin.Common.UI.LineChart;
using com.garvilin.WeatherTyping.model.history;

namespace com.garvilin.WeatherTyping.view
{
    public partial class PageRankingItem : PageRankingDetail, INotifyPropertyChanged
    {
        private HistoryItem _item = null;
        public HistoryItem Item
        {
            get { return _item; }
            set 
            { 
                // The backing field is stored before listeners are notified, so a listener reading
                // Item gets the new value.
                _item = value;
                if (PropertyChanged != null) { PropertyChanged(this, new PropertyChangedEventArgs("Item")); }
                // The chart is only updated once it exists; before that, only the field and the
                // notification change.
                if (_graph != null)
                {
                    _graph.Result = Item;
                }
            }
        }
        public ObservableCollection<ChartLine> SpeedLines { get; set; }
        public ObservableCollection<ChartLine> AccuracyLines { get; set; }

        /// <summary>
        /// This type implements INotifyPropertyChanged itself, and bindings reach this event
        /// through the interface.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// This flag is set by InitList and gates UpdateList, so ColumnUpdate never runs on this
        /// page before ColumnInit.
        /// </summary>
        private bool _initList = false;

        /// <summary>
        /// Each call creates a new page; nothing is cached between calls.
        /// </summary>
        public static PageRankingItem Instance(ISmartListItem item)
        {
            return new PageRankingItem(item);
        }

        private PageRankingItem(ISmartListItem item)
        {
            SpeedLines = new ObservableCollection<ChartLine>();
            AccuracyLines = new ObservableCollection<ChartLine>();

            InitializeComponent();
            // Bindings inside RankingItem resolve Item, SpeedLines and AccuracyLines against this
            // page.
            RankingItem.DataContext = this;
            // An item that is not a HistoryItem leaves Item null.
            Item = item as HistoryItem;

            // Columns are defined on Loaded rather than in the constructor.
            this.Loaded += OnPageLoaded;

            // RankingItem is handed to the shared size manager's splitter setup; OnSplitterUpdate
            // passes later size changes on to SplitterUpdate.
            WeatherTypingConfig.Instance.SizeManager.SplitterInit(RankingItem);
        }

        public override void Init()
        {
        }
        public override void Commit()
        {
        }
        public override void OnImport()
        {
        }
        public override void OnReplay()
        {
        }
        /// <summary>
        /// Replay, upload and delete checks all return false on this page, and their handlers do
        /// nothing.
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
        /// Key presses are ignored on this page.
        /// </summary>
        public override void OnKey(int key)
        {
        }

        /// <summary>
        /// Called back by the list: column widths are set up through the shared size manager, and
        /// later updates are then allowed through.
        /// </summary>
        private void InitList(SmartListView view)
        {
            WeatherTypingConfig.Instance.SizeManager.ColumnInit(view);
            _initList = true;
        }

        private void UpdateList(SmartListView view)
        {
            // Updates that arrive before InitList has run are dropped.
            if (_initList)
            {
                WeatherTypingConfig.Instance.SizeManager.ColumnUpdate(view);
            }
        }

        private void OnPageLoaded(object sender, RoutedEventArgs e)
        {
            ObservableCollection<SmartListView.ColumnInfo> columns = new ObservableCollection<SmartListView.ColumnInfo>
            {
                new SmartListView.ColumnInfo{
                    // Only the Rank column is numeric; the rest are text. The Name column also
                    // takes its colour from the item's Color property.
                    type = SmartListView.ColumnType.Number, 
                    PropertyName = "Rank", 
                    HeaderName = ResourceManager.Instance.GetString("RankHeaderRank"),
                    HeaderStyle = Application.Current.FindResource("RankHeaderStyle") as Style,
                    ContentStyle = Application.Current.FindResource("RankItemStyle") as Style,
                },
                new SmartListView.ColumnInfo{
                    type = SmartListView.ColumnType.Text, 
                    PropertyName = "Name", 
                    PropertyColor = "Color",
                    HeaderName = ResourceManager.Instance.GetString("RankHeaderName"),
                    HeaderStyle = Application.Current.FindResource("RankHeaderStyle") as Style,
                    ContentStyle = Application.Current.FindResource("RankItemStyle") as Style,
                },
                new SmartListView.ColumnInfo{
                    type = SmartListView.ColumnType.Text, 
                    PropertyName = "Complete", 
                    HeaderName = ResourceManager.Instance.GetString("RankHeaderComplete"),
                    HeaderStyle = Application.Current.FindResource("RankHeaderStyle") as Style,
                    ContentStyle = Application.Current.FindResource("RankItemStyle") as Style,
                },
                new SmartListView.ColumnInfo{
                    type = SmartListView.ColumnType.Text, 
                    PropertyName = "SpeedDisplay", 
                    HeaderName = ResourceManager.Instance.GetString("RankHeaderSpeed"),
                    HeaderStyle = Application.Current.FindResource("RankHeaderStyle") as Style,
                    ContentStyle = Application.Current.FindResource("RankItemStyle") as Style,
                },
                new SmartListView.ColumnInfo{
                    type = SmartListView.ColumnType.Text, 
                    PropertyName = "Accuracy", 
                    HeaderName = ResourceManager.Instance.GetString("RankHeaderAccuracy"),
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
            };

            // The default sort follows the win rule: TotalPoint for TotalPoint, Complete for Word.
            // Any other rule keeps the list's own default.
            if (WeatherTypingConfig.Instance.RuleTmp.WinAll == model.Rule.WinAllType.TotalPoint)
            {
                RankingItemList.DefaultSort = "TotalPoint";
            }
            else if(WeatherTypingConfig.Instance.RuleTmp.WinAll == model.Rule.WinAllType.Word)
            {
                RankingItemList.DefaultSort = "Complete";
            }
            // The columns and the default sort are passed to the list before the callbacks are
            // attached.
            RankingItemList.Init(columns);
            RankingItemList.InitCallback += InitList;
            RankingItemList.UpdateCallback += UpdateList;
        }
        private void OnSplitterUpdate(object sender, SizeChangedEventArgs e)
        {
            // Each size change of the splitter area is passed to the size manager for RankingItem.
            WeatherTypingConfig.Instance.SizeManager.SplitterUpdate(RankingItem);
        }
    }
}
