/*
 * Shows the locally stored play history as a ranked, editable list and lets the user import,
 * delete, comment on, replay and upload entries, with undo and redo. The rows are the
 * application's history Results collection itself: AddScore, DeleteScore and ChangeComment change
 * it, recompute ranks, push an EditInfo onto _undoInfo when asked to, and write the history back.
 * A deleted score's replay file is not removed but renamed with the deleted-replay extension
 * inside the replay folder, so undo can rename it back; Commit later deletes every file with that
 * extension there. OnLoaded runs Init once to build the columns and hook the list's callbacks, and
 * on later loads only recomputes ranks.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using com.garvilin.Common.IO;
using com.garvilin.Common.Log;
using com.garvilin.Common.Resource;
using com.garvilin.Common.UI;
using com.garvilin.Common.Util;
using com.garvilin.WeatherTyping.game;
using com.garvilin.WeatherTyping.model.history;
using com.garvilin.WeatherTyping.model.input;
using File = com.garvilin.Common.IO.File;
using Path = System.IO.Path;

namespace com.garvilin.WeatherTyping.view
{
    public partial class PageRankingLocal : PageRankingDetail
    {
        /// <summary>
        /// Shared page returned by Instance; Reconstruct clears it so that the next Instance call
        /// builds a new page.
        /// </summary>
        static PageRankingLocal _instance = null;
        /// <summary>
        /// Set after the first list update, so UpdateList calls ColumnInit once and ColumnUpdate on
        /// every later update.
        /// </summary>
        private bool _initList = false;
        /// <summary>
        /// Created on first read of DetailCommand and reused after that.
        /// </summary>
        private DelegateCommand _detailCommand;
        /// <summary>
        /// Set once OnLoaded has run Init, so the columns and callbacks are hooked up only once.
        /// </summary>
        private bool _init = false;
        /// <summary>
        /// Each read returns the Results collection of the current application history, so rank
        /// numbers written by UpdateRank land on the same objects the list shows.
        /// </summary>
        public ObservableCollection<ISmartListItem> Items
        {
            get { return WeatherTypingApplication.Instance.GetHistory().Results; }
        }

        /// <summary>
        /// インスタンス再構築
        /// </summary>
        public static void Reconstruct()
        {
            // Page references already handed out stay valid; only later Instance calls get a new
            // page.
            _instance = null;
        }

        /// <summary>
        /// Creates the page lazily on the first call and after each Reconstruct.
        /// </summary>
        public static PageRankingLocal Instance()
        {
            if (_instance == null)
            {
                _instance = new PageRankingLocal();
            }
            return _instance;
        }

        /// <summary>
        /// One undo/redo record: Items holds the history items that were added or deleted, or the
        /// single item whose comment changed, with its text before and after.
        /// </summary>
        private class EditInfo
        {
            public EditKind Kind { get; set; }
            public List<HistoryItem> Items { get; set; }
            public string OldComment { get; set; }
            public string NewComment { get; set; }
        }
        /// <summary>
        /// Kind of change an EditInfo records; OnUndo and OnRedo branch on it to pick the reverse
        /// or the repeated action.
        /// </summary>
        private enum EditKind
        {
            EditScoreAdd,
            EditScoreDelete,
            EditChangeComment,
        }
        /// <summary>
        /// OnUndo reads Top and then Pops; OnRedo Repushes and then reads Top, so the record undone
        /// last is the one a redo repeats.
        /// </summary>
        private HistoryStack<EditInfo> _undoInfo = new HistoryStack<EditInfo>();

        /// <summary>
        /// Construct
        /// </summary>
        public PageRankingLocal()
        {
            InitializeComponent();
            // Makes this page the data context, so bindings inside the list resolve against its
            // properties such as Items and DetailCommand.
            RankingLocal.DataContext = this;
        }

        /// <summary>
        /// Init
        /// </summary>
        public override void Init()
        {
            // Runs on the UI dispatcher because it reads application styles and configures a
            // control.
            UIDispatcher.UIDispatch(() =>
            {
                // One column per shown field. PropertyName is a path on each row, e.g.
                // "LocalScore.Name" reads Name from the row's LocalScore. The Comment column is
                // editable up to CommentMax characters and reports edits through EditCallback, and
                // the detail column calls OnDetail when its link is clicked.
                ObservableCollection<SmartListView.ColumnInfo> columns =
                    new ObservableCollection<SmartListView.ColumnInfo>
                {
                    new SmartListView.ColumnInfo
                    {
                        type = SmartListView.ColumnType.Text,
                        PropertyName = "No",
                        HeaderName = ResourceManager.Instance.GetString("RankHeaderRank"),
                        HeaderStyle = Application.Current.FindResource("RankHeaderStyle") as Style,
                        ContentStyle = Application.Current.FindResource("RankItemStyle") as Style
                    },
                    new SmartListView.ColumnInfo
                    {
                        type = SmartListView.ColumnType.Text,
                        PropertyName = "LocalScore.Name",
                        HeaderName = ResourceManager.Instance.GetString("RankHeaderName"),
                        HeaderStyle = Application.Current.FindResource("RankHeaderStyle") as Style,
                        ContentStyle = Application.Current.FindResource("RankItemStyle") as Style
                    },
                    new SmartListView.ColumnInfo
                    {
                        type = SmartListView.ColumnType.DateTime,
                        PropertyName = "Date",
                        HeaderName = ResourceManager.Instance.GetString("RankHeaderDate"),
                        HeaderStyle = Application.Current.FindResource("RankHeaderStyle") as Style,
                        ContentStyle = Application.Current.FindResource("RankItemStyle") as Style
                    },
                    new SmartListView.ColumnInfo
                    {
                        type = SmartListView.ColumnType.Text,
                        PropertyName = "WordName",
                        HeaderName = ResourceManager.Instance.GetString("RankHeaderWordName"),
                        HeaderStyle = Application.Current.FindResource("RankHeaderStyle") as Style,
                        ContentStyle = Application.Current.FindResource("RankItemStyle") as Style
                    },
                    new SmartListView.ColumnInfo
                    {
                        type = SmartListView.ColumnType.Text,
                        PropertyName = "LocalScore.Complete",
                        HeaderName = ResourceManager.Instance.GetString("RankHeaderComplete"),
                        HeaderStyle = Application.Current.FindResource("RankHeaderStyle") as Style,
                        ContentStyle = Application.Current.FindResource("RankItemStyle") as Style
                    },
                    new SmartListView.ColumnInfo
                    {
                        type = SmartListView.ColumnType.Text,
                        PropertyName = "LocalScore.InputMethodName",
                        HeaderName = ResourceManager.Instance.GetString("RankHeaderInputMethodName"),
                        HeaderStyle = Application.Current.FindResource("RankHeaderStyle") as Style,
                        ContentStyle = Application.Current.FindResource("RankItemStyle") as Style
                    },
                    new SmartListView.ColumnInfo
                    {
                        type = SmartListView.ColumnType.Text,
                        PropertyName = "LocalScore.TotalPoint",
                        HeaderName = ResourceManager.Instance.GetString("RankHeaderTotal"),
                        HeaderStyle = Application.Current.FindResource("RankHeaderStyle") as Style,
                        ContentStyle = Application.Current.FindResource("RankItemStyle") as Style
                    },
                    new SmartListView.ColumnInfo
                    {
                        type = SmartListView.ColumnType.Edit,
                        PropertyName = "Comment",
                        HeaderName = ResourceManager.Instance.GetString("RankHeaderComment"),
                        HeaderStyle = Application.Current.FindResource("RankHeaderStyle") as Style,
                        ContentStyle = Application.Current.FindResource("RankComment") as Style,
                        MaxLength = WeatherTypingConfig.Instance.CommentMax
                    },
                    new SmartListView.ColumnInfo
                    {
                        type = SmartListView.ColumnType.Link,
                        PropertyName = "LinkLabel",
                        HeaderName = ResourceManager.Instance.GetString("RankHeaderDetail"),
                        HeaderStyle = Application.Current.FindResource("RankHeaderStyle") as Style,
                        ContentStyle = Application.Current.FindResource("RankItemStyle") as Style,
                        LinkHandler = OnDetail,
                        PropertyLink = "LinkLabel"
                    }
                };
                // Columns are set before the callbacks are added; each call to Init adds the
                // handlers again, which is why OnLoaded guards it with _init.
                RankingLocal.Init(columns);
                // Initialisation computes ranks, updates size the columns, edits go to OnEdit, and
                // selection changes notify the parent ranking page.
                RankingLocal.InitCallback += InitList;
                RankingLocal.UpdateCallback += UpdateList;
                RankingLocal.EditCallback += OnEdit;
                RankingLocal.SelectionChanged += OnSelectionChanged;
            });
        }

        /// <summary>
        /// 終了時反映
        /// </summary>
        public override void Commit()
        {
            // Replayリネームファイルの削除
            try
            {
                // Finds every file in the replay folder under the write path whose name ends with
                // the deleted-replay extension, i.e. replays renamed away by DeleteReplay; once
                // removed here, undo can no longer bring their files back.
                string[] files = Directory.GetFiles(
                    System.IO.Path.Combine(PathManager.GetWritePath(),
                                    ResourceManager.Instance.GetString("FolderReplay")),
                    "*" + ResourceManager.Instance.GetString("ReplayDelExt"));
                foreach (string file in files)
                {
                    // Uses the common IO File wrapper (aliased above), not System.IO.File.
                    File delfile = new File(file);
                    delfile.Delete();
                    LogWriter.Instance.Out("PageRankingLocal: del: " + file, LogWriter.LogLevel.INFORMATION);
                }
            }
            catch (IOException e)
            {
                // The catch is outside the loop, so an IOException stops the remaining deletions;
                // it is only logged.
                LogWriter.Instance.Out("PageRankingLocal: " + e.Message, LogWriter.LogLevel.ERROR);
            }
        }

        /// <summary>
        /// 一覧初期化開始
        /// </summary>
        /// <param name="view"></param>
        private void InitList(SmartListView view)
        {
            // Ranks are numbered as soon as the list starts its initialisation.
            UpdateRank();
        }

        /// <summary>
        /// 一覧更新
        /// </summary>
        /// <param name="view"></param>
        private void UpdateList(SmartListView view)
        {
            // The first update lets the size manager set the columns up; later updates only adjust
            // them.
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

        /// <summary>
        /// Link handler of the detail column: it climbs from the clicked hyperlink to its
        /// ListViewItem and maps that container back to its row. If the sender isn't a Hyperlink,
        /// no container is found, or the row isn't a HistoryItem, nothing happens.
        /// </summary>
        private void OnDetail(Object sender, RoutedEventArgs e)
        {
            HistoryItem item = null;
            Hyperlink link = sender as Hyperlink;
            if (link != null)
            {
                ListViewItem lvi = VisualHelper.FindVisualParent<ListViewItem>(link);
                if (lvi != null)
                {
                    item = RankingLocal.View.ItemContainerGenerator.ItemFromContainer(lvi) as HistoryItem;
                }
            }
            if (item != null)
            {
                PageRanking.Instance().OnSelectResult(item);
            }
        }

        /// <summary>
        /// Command bound from the view; null is passed as the second argument and ExecuteDetail
        /// checks the selection itself.
        /// </summary>
        public DelegateCommand DetailCommand
        {
            get
            {
                if (_detailCommand == null)
                {
                    _detailCommand = new DelegateCommand(ExecuteDetail, null);
                }
                return _detailCommand;
            }
        }

        /// <summary>
        /// Only the first selected row is opened, even when several are selected.
        /// </summary>
        private void ExecuteDetail(Object parameter)
        {
            if (RankingLocal.SelectedItems.Count > 0)
            {
                PageRanking.Instance().OnSelectResult(RankingLocal.SelectedItems[0] as ISmartListItem);
            }
        }

        /// <summary>
        /// 対戦結果のインポート
        /// </summary>
        public override async void OnImport()
        {
            // The whole import runs inside the try because this is async void: an exception left
            // uncaught here could not be caught by any caller. Cancelling the dialog returns with
            // no change.
            try
            {
                string filename = "";
                Microsoft.Win32.OpenFileDialog openFileDialog =
                    new Microsoft.Win32.OpenFileDialog();
                openFileDialog.Filter = Properties.Resources.OpenScoreFilter;
                bool? result = openFileDialog.ShowDialog();

                // Process open file dialog box results
                if (result != true)
                {
                    return;
                }
                filename = openFileDialog.FileName;

                // 読み込み
                File file = new File(filename);
                // The factory picks a reader for the chosen file; the scores are read into a new
                // History, not into the application's history.
                IHistoryReader reader = new HistoryReaderFactory().CreateHistoryReader(file);
                History history = new History();
                // The read results are then added with undo recorded and with the file's folder as
                // the source of replay copies, so replays are looked up under that folder's replay
                // subfolder.
                await reader.Read(history, file);

                // 反映
                AddScore(history.Results, true, System.IO.Path.GetDirectoryName(filename));

                // ランキング更新
                UpdateRank();
            }

            catch (Exception e)
            {
                // The full exception goes to the log; the user is shown only its message.
                LogWriter.Instance.Out("HistoryReader:Read:" + e.ToString(), LogWriter.LogLevel.ERROR);
                WeatherTypingApplication.Instance.OnError(e.Message);
            }
        }

        /// <summary>
        /// リプレイ
        /// </summary>
        public override async void OnReplay()
        {
            // Replay needs exactly one selected row, and that row must be a HistoryItem with a
            // replay file name.
            if (RankingLocal.SelectedItems.Count != 1)
            {
                return ;
            }

            HistoryItem item = RankingLocal.SelectedItems[0] as HistoryItem;
            if (item == null || String.IsNullOrEmpty(item.Replay))
            {
                return;
            }

            // ゲームモードをリプレイ
            WeatherTypingApplication.Instance.SetGameMode(WeatherTypingApplication.GameMode.Replay);

            // 対戦ページへ
            PageEditRule page = await PageEditRule.Instance(item.Replay, item.Check);
            // The game mode is switched before the page is built; navigation happens only if a
            // page is returned.
            if (page != null)
            {
                WeatherTypingApplication.Instance.Navigate(page);
            }

            return;
        }

        /// <summary>
        /// リプレイ可能性チェック
        /// </summary>
        /// <returns></returns>
        public override bool ReplayCheck()
        {
            // Only the selection count is checked; OnReplay also rejects rows without a replay
            // name.
            if (RankingLocal.SelectedItems.Count != 1)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// アップロード
        /// </summary>
        public override void OnUpload()
        {
            // Does nothing unless exactly one row is selected.
            if (RankingLocal.SelectedItems.Count != 1)
            {
                return;
            }

            // 選択中のデータを取得
            HistoryItem item = RankingLocal.SelectedItems[0] as HistoryItem;
            // The popup receives the selected row, or null if it isn't a HistoryItem.
            _popup.Item = item;

            // Popupの表示
            _popup.PlacementTarget = this;
            // Centres the popup over this page with no offset.
            _popup.Placement = System.Windows.Controls.Primitives.PlacementMode.Center;
            _popup.HorizontalOffset = 0;
            _popup.VerticalOffset = 0;

            // ユーザー情報の反映
            _popup.PlayerName = WeatherTypingConfig.Instance.PlayerName;
            _popup.PlayerPassword = WeatherTypingConfig.Instance.PlayerPassword;
            // Both password fields get the stored password, so the confirmation matches from the
            // start.
            _popup.PlayerPasswordConfirm = WeatherTypingConfig.Instance.PlayerPassword;
            _popup.PlayerLink = WeatherTypingConfig.Instance.PlayerLink;

            // ポップアップ表示
            _popup.IsOpen = true;
            // Focus is set after the popup is open.
            _popup.SetFocus();
        }

        /// <summary>
        /// アップロード可能性チェック
        /// </summary>
        /// <returns></returns>
        public override bool UploadCheck()
        {
            // Upload is allowed for exactly one selected HistoryItem whose word set and input
            // method, each checked by its author and name, are both accepted by
            // IsEntryNetworkRanking.
            if (RankingLocal.SelectedItems.Count != 1)
            {
                return false;
            }

            HistoryItem item = RankingLocal.SelectedItems[0] as HistoryItem;

            // 境界スコアならアップロードできない
            if (item == null ||
                !History.IsEntryNetworkRanking(item.WordAuthor, item.WordName) ||
                !History.IsEntryNetworkRanking(item.LocalScore.InputMethodAuthor, item.LocalScore.InputMethodName))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 削除可能性チェック
        /// </summary>
        /// <returns></returns>
        public override bool DeleteCheck()
        {
            // Any non-empty selection can be deleted.
            if (RankingLocal.SelectedItems.Count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 削除
        /// </summary>
        public override async void OnDelete()
        {
            // 一応確認する
            MainWindow window = Application.Current.MainWindow as MainWindow;
            // Asks for confirmation, with Cancel as the default result; any answer other than Yes
            // leaves the history unchanged.
            MessagePanel.MessageBoxResult result = await window.Show(
                ResourceManager.Instance.GetString("WarningDeleteScore"),
                MessagePanel.MessageBoxButton.YesNo,
                MessagePanel.MessageBoxImage.Warning,
                MessagePanel.MessageBoxResult.Cancel);
            // On Yes, the selected rows are deleted and the deletion is recorded for undo.
            if (result != MessagePanel.MessageBoxResult.Yes)
            {
                return;
            }

            // 反映
            DeleteScore(RankingLocal.SelectedItems.Cast<HistoryItem>(), true);
        }

        /// <summary>
        /// 履歴編集
        /// </summary>
        /// <param name="item"></param>
        /// <param name="name"></param>
        /// <param name="oldText"></param>
        /// <param name="newText"></param>
        private void OnEdit(ISmartListItem item, string name, string oldText, string newText)
        {
            // Only the Comment column is handled, and unchanged text is skipped, so no empty undo
            // records are pushed.
            if (name == "Comment")
            {
                if (oldText != newText)
                {
                    // edit is false, so ChangeComment does not assign the comment; it only records
                    // the change for undo and writes the history.
                    ChangeComment(item, oldText, newText, true, false);
                }
            }
        }

        /// <summary>
        /// アンドゥ
        /// </summary>
        public void OnUndo()
        {
            // Undo does the reverse action with pushundo false, so undoing never pushes a new
            // record. An undone add is deleted, which renames the replays away again.
            if (!_undoInfo.CanPop())
            {
                return;
            }
            EditInfo arg = _undoInfo.Top();
            _undoInfo.Pop();

            if (arg.Kind == EditKind.EditScoreAdd)
            {
                // Reverses an add by removing the same items and renaming their replays.
                DeleteScore(arg.Items, false);
            }
            else if (arg.Kind == EditKind.EditScoreDelete)
            {
                // Reverses a delete by inserting the items again; pushundo false makes AddScore
                // rename each replay back instead of copying it.
                AddScore(arg.Items, false, null);
            }
            else if (arg.Kind == EditKind.EditChangeComment)
            {
                // Old and new are swapped so the item gets OldComment back, e.g. a change from "a"
                // to "b" is undone by setting "a".
                ChangeComment(arg.Items[0], arg.NewComment, arg.OldComment, false, true);
            }
        }

        /// <summary>
        /// リドゥ
        /// </summary>
        public void OnRedo()
        {
            // Redo repeats the recorded action, again without pushing a record.
            if (!_undoInfo.CanRepush())
            {
                return;
            }
            // Repush must run before Top, so that Top returns the record the last undo removed.
            _undoInfo.Repush();
            EditInfo arg = _undoInfo.Top();

            if (arg.Kind == EditKind.EditScoreAdd)
            {
                AddScore(arg.Items, false, null);
            }
            else if (arg.Kind == EditKind.EditScoreDelete)
            {
                DeleteScore(arg.Items, false);
            }
            else if (arg.Kind == EditKind.EditChangeComment)
            {
                // Applies NewComment again, e.g. "b" in the example above.
                ChangeComment(arg.Items[0], arg.OldComment, arg.NewComment, false, true);
            }
        }

        /// <summary>
        /// async void: callers do not wait for the history write. edit true assigns newComment to
        /// the item, which is how undo and redo apply text.
        /// </summary>
        private async void ChangeComment(ISmartListItem item, string oldComment, string newComment, bool pushundo, bool edit)
        {
            if (edit)
            {
                (item as HistoryItem).Comment = newComment;
            }
            // An edit pushes an undo entry; undo and redo of a comment only save it.
            if (pushundo)
            {
                // The record keeps the single edited item so undo and redo can set its text again.
                _undoInfo.Push(new EditInfo
                {
                    Kind = EditKind.EditChangeComment,
                    Items = new List<HistoryItem> { item as HistoryItem },
                    OldComment = oldComment,
                    NewComment = newComment
                });
            }
            // 反映
            await WeatherTypingApplication.Instance.WriteHistory();
        }

        /// <summary>
        /// Copies the input first into a stable list that also becomes the undo record. Each
        /// element must be a HistoryItem, since the foreach below casts it. The history is written
        /// once, after all inserts.
        /// </summary>
        private async void AddScore(IEnumerable<ISmartListItem> items, bool pushundo, string sourceDir = null)
        {
            List<ISmartListItem> itemsArray = new List<ISmartListItem>();
            foreach (var item in items)
            {
                itemsArray.Add(item);
            }

            // Inserts each item into the application history and sets up its replay file.
            foreach (HistoryItem item in itemsArray)
            {
                // 履歴更新
                WeatherTypingApplication.Instance.GetHistory().Insert(item, true);
                // Redoなら2.11.0互換ファイル名に変更
                if (!pushundo)
                {
                    // When replaying an edit, the replay renamed to the deleted extension on
                    // delete is renamed back to its own name.
                    RestoreReplay(item.Replay);
                }
                // 他ディレクトリからインポートならコピー
                else
                {
                    // On import, the replay is copied from the source folder's replay subfolder
                    // into the local one.
                    CopyReplay(sourceDir, item.Replay);
                }
            }
            // ランキング更新
            UpdateRank();

            // The record is pushed after all items are inserted and ranks are recomputed.
            if (pushundo)
            {
                _undoInfo.Push(new EditInfo
                {
                    Kind = EditKind.EditScoreAdd,
                    Items = itemsArray.Cast<HistoryItem>().ToList()
                });
            }
            // 反映
            await WeatherTypingApplication.Instance.WriteHistory();
        }

        /// <summary>
        /// The items can be the list's live SelectedItems, which may change as rows leave the
        /// history, so they are copied to a list before anything is removed; the copy is also the
        /// undo record.
        /// </summary>
        private async void DeleteScore(IEnumerable<ISmartListItem> items, bool pushundo)
        {
            List<ISmartListItem> itemsArray = new List<ISmartListItem>();
            foreach (var item in items)
            {
                itemsArray.Add(item);
            }

            // Each item is removed from the history, and its replay is renamed rather than
            // deleted, so undo can restore it until Commit runs.
            foreach (ISmartListItem item in itemsArray)
            {
                // 履歴更新
                WeatherTypingApplication.Instance.GetHistory().Remove(item as HistoryItem);
                // 置き換える
                DeleteReplay((item as HistoryItem).Replay);
            }
            // ランキング更新
            UpdateRank();

            // Records the deletion so OnUndo can add the same items back.
            if (pushundo)
            {
                _undoInfo.Push(new EditInfo
                {
                    Kind = EditKind.EditScoreDelete,
                    Items = itemsArray.Cast<HistoryItem>().ToList()
                });
            }
            // 反映
            await WeatherTypingApplication.Instance.WriteHistory();
        }

        /// <summary>
        /// Passes selection changes on to the parent ranking page.
        /// </summary>
        public void OnSelectionChanged(Object sender, SelectionChangedEventArgs e)
        {
            PageRanking.Instance().OnChildChanged();
        }

        /// <summary>
        /// キー操作
        /// </summary>
        /// <param name="key"></param>
        public override void OnKey(int key)
        {
            // Keys arrive as an int with the Control flag combined into the key code: Delete
            // deletes (after confirmation), Ctrl+Z undoes, Ctrl+Y redoes, and any other key is
            // ignored.
            switch (key)
            {
                // 行削除
                case (int)KeyCode.DELETE:
                    OnDelete();
                    break;
                // アンドゥ
                case (int)(VirtualKeyCode.Control | KeyCode.KEY_Z):
                    OnUndo();
                    break;
                // リドゥ
                case (int)(VirtualKeyCode.Control | KeyCode.KEY_Y):
                    OnRedo();
                    break;
            }
        }

        /// <summary>
        /// The first load builds the columns and hooks the callbacks; every later load only
        /// recomputes ranks.
        /// </summary>
        private void OnLoaded(Object sender, RoutedEventArgs e)
        {
            if (!_init)
            {
                Init();
                _init = true;
            }
            // Shown again: the history may have been read again or added to since, so the ranks
            // are counted anew.
            else
            {
                UpdateRank();
            }
        }

        /// <summary>
        /// ランキング再計算
        /// </summary>
        private void UpdateRank()
        {
            // Numbers rows in the collection's order; i is the position, and rank changes only
            // when the points differ from the previous row, so equal adjacent scores share a rank
            // and the next rank skips. Points 900, 800, 800, 700 give 1, 2, 2, 4. Ties are only
            // seen when equal scores are adjacent.
            int i = 1;
            int rank = 1;
            int prevPoint = -1;
            foreach (HistoryItem item in Items)
            {
                if (prevPoint != item.LocalScore.TotalPoint)
                {
                    rank = i;
                    prevPoint = item.LocalScore.TotalPoint;
                }
                item.No = rank;
                ++i;
            }

            // 一覧更新
            RankingLocal.UpdateRank();
        }

        /// <summary>
        /// リプレイの削除
        /// </summary>
        /// <param name="filename"></param>
        public void DeleteReplay(String filename)
        {
            // Renames <replay folder>/<name> to <name> plus the deleted extension. Both paths must
            // lie inside the replay folder, so a name that leaves it through ".." or a rooted path
            // is ignored.
            string folder = System.IO.Path.Combine(PathManager.GetWritePath(),
                ResourceManager.Instance.GetString("FolderReplay"));
            string path = System.IO.Path.Combine(folder, filename);
            string newpath = System.IO.Path.Combine(folder,
                filename + ResourceManager.Instance.GetString("ReplayDelExt"));
            if (!IsInFolder(folder, path) || !IsInFolder(folder, newpath))
            {
                return;
            }
            try
            {
                File file = new File(path);
                // A missing replay file is skipped silently.
                if (file.IsExist())
                {
                    file.Rename(newpath);
                    LogWriter.Instance.Out("PageRankingLocal: " + path + " -> " + newpath, LogWriter.LogLevel.INFORMATION);
                }
            }
            catch (IOException e)
            {
                LogWriter.Instance.Out("PageRankingLocal: " + e.Message, LogWriter.LogLevel.ERROR);
            }
        }

        /// <summary>
        /// リプレイの復元
        /// </summary>
        /// <param name="filename"></param>
        public void RestoreReplay(String filename)
        {
            // Reverse of DeleteReplay: renames <name> plus the deleted extension back to <name>,
            // with the same folder check.
            string folder = System.IO.Path.Combine(PathManager.GetWritePath(),
                ResourceManager.Instance.GetString("FolderReplay"));
            string path = System.IO.Path.Combine(folder, filename);
            string newpath = System.IO.Path.Combine(folder,
                filename + ResourceManager.Instance.GetString("ReplayDelExt"));
            if (!IsInFolder(folder, path) || !IsInFolder(folder, newpath))
            {
                return;
            }
            try
            {
                // There is no existence check here; a failed rename that surfaces as an
                // IOException is only logged.
                File file = new File(newpath);
                file.Rename(path);
                LogWriter.Instance.Out("PageRankingLocal: " + newpath + " -> " + path, LogWriter.LogLevel.INFORMATION);
            }
            catch (IOException e)
            {
                LogWriter.Instance.Out("PageRankingLocal: " + e.Message, LogWriter.LogLevel.ERROR);
            }
        }

        /// <summary>
        /// リプレイのコピー
        /// </summary>
        /// <param name="sourceDir"></param>
        /// <param name="filename"></param>
        public void CopyReplay(string sourceDir, String filename)
        {
            // Copies <sourceDir>/<replay folder>/<name> into the replay folder under the write
            // path.
            string sourcePath = System.IO.Path.Combine(sourceDir,
                ResourceManager.Instance.GetString("FolderReplay"),
                filename);
            string destPath = System.IO.Path.Combine(PathManager.GetWritePath(),
                ResourceManager.Instance.GetString("FolderReplay"),
                filename);
            string sourceFolder = System.IO.Path.Combine(sourceDir,
                ResourceManager.Instance.GetString("FolderReplay"));
            string destFolder = System.IO.Path.Combine(PathManager.GetWritePath(),
                ResourceManager.Instance.GetString("FolderReplay"));

            // Both files must stay inside their replay folders; otherwise nothing is copied.
            if (!IsInFolder(sourceFolder, sourcePath) || !IsInFolder(destFolder, destPath))
            {
                return;
            }

            // An imported score with no replay file beside it is added without one.
            if (!System.IO.File.Exists(sourcePath))
            {
                return;
            }
            // Creates the local replay folder if it does not exist yet.
            if (!Directory.Exists(destFolder))
            {
                Directory.CreateDirectory(destFolder);
            }

            try
            {
                // Existing files are not overwritten; if a replay with that name is already
                // present, the IOException is logged and the local file is kept.
                System.IO.File.Copy(sourcePath, destPath, false);
                LogWriter.Instance.Out("PageRankingLocal: " + sourcePath + " -> " + destPath, LogWriter.LogLevel.INFORMATION);
            }
            catch (IOException e)
            {
                LogWriter.Instance.Out("PageRankingLocal: " + e.Message, LogWriter.LogLevel.ERROR);
            }
        }

        /// <summary>
        /// Resolves both paths to full form and checks the path starts with the folder plus one
        /// separator, ignoring case. The separator keeps a sibling such as "Replay2" from passing
        /// as inside "Replay", and the folder itself does not count as inside. Example:
        /// "C:\w\Replay\..\x" resolves to "C:\w\x" and fails the check.
        /// </summary>
        private static bool IsInFolder(string folder, string path)
        {
            string root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)
                + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }
    }
}
