/*
 * Shows the outcome of one game, taken from a HistoryItem, as a sortable score list, a graph and a
 * splitter layout. Each Instance call builds a new page. OnLoaded defines the list columns, picks
 * the default sort from the current rule, and registers callbacks that hand column sizes to
 * SizeManager. Splitter sizes are handled by SizeManager in the same way. Leaving the page by key
 * or button goes through End, which chooses the next page by game mode and by whether a "replay"
 * start parameter is present.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using com.garvilin.Common.Resource;
using com.garvilin.Common.UI;
using com.garvilin.WeatherTyping.game;
using com.garvilin.WeatherTyping.model;
using com.garvilin.WeatherTyping.model.history;
using com.garvilin.Common.Log;

namespace com.garvilin.WeatherTyping.view
{
  public partial class PageResult : PageBase, IKeyboardListener
  {
    public enum Command
    {
      Back
    }
    public Uri TitleImage
    {
      get
      {
        return new Uri("pack://application:,,,/resource/Image/" + ResourceManager.Instance.GetString("ImageResult"));
      }
    }

    /// <summary>
    /// The game being shown; Items reads its PlayerScores and the graph is given the same object.
    /// </summary>
    private HistoryItem _result;

    public ObservableCollection<ISmartListItem> Items
    {
      get
      {
        // In a replay with ReplayLocal off, a new collection is built each time with scores whose
        // PlayerType is "Local Player" skipped, e.g. [Local Player, A, B] gives [A, B]; otherwise
        // the history's own collection is returned.
        if (WeatherTypingApplication.Instance.GetGameMode() == WeatherTypingApplication.GameMode.Replay
            && !WeatherTypingConfig.Instance.ReplayLocal)
        {
          var ret = new ObservableCollection<ISmartListItem>();
          foreach (var p in _result.PlayerScores)
          {
            if ((p as HistoryItem.PlayerScore).PlayerType == "Local Player") continue;
            ret.Add(p);
          }
          return ret;
        }
        else
        {
          return _result.PlayerScores;
        }
      }
    }

    public ObservableCollection<LineChart.ChartLine> SpeedLines { get; set; }

    public ObservableCollection<LineChart.ChartLine> AccuracyLines { get; set; }

    private bool _initList = false;

    public static PageResult Instance(HistoryItem history)
    {
      // Unlike PageRanking, nothing is cached: each call builds a new page for the given history.
      return new PageResult(history);
    }

    private PageResult(HistoryItem history) : base()
    {
      _result = history;
      InitializeComponent();
      this.DataContext = this;
      // The splitter layout is applied from SizeManager on creation, and OnSplitterUpdate passes
      // each later size change back.
      WeatherTypingConfig.Instance.SizeManager.SplitterInit(Result);
      SpeedLines = new ObservableCollection<LineChart.ChartLine>();
      AccuracyLines = new ObservableCollection<LineChart.ChartLine>();
      _graph.Result = history;
    }

    public void OnLoaded(object sender, RoutedEventArgs e)
    {
      var columns = new ObservableCollection<SmartListView.ColumnInfo>
      {
        new SmartListView.ColumnInfo{
          type = SmartListView.ColumnType.Text,
          PropertyName = "Rank",
          HeaderName = ResourceManager.Instance.GetString( "RankHeaderRank"),
          HeaderStyle = Application.Current.FindResource("RankHeaderStyle") as Style,
          ContentStyle = Application.Current.FindResource("RankItemStyle") as Style,
        },

        new SmartListView.ColumnInfo{
          type = SmartListView.ColumnType.Custom,
          PropertyName = "Name",
          PropertyColor = "Color",
          HeaderName = ResourceManager.Instance.GetString( "RankHeaderName"),
          HeaderStyle = Application.Current.FindResource("RankHeaderStyle") as Style,
          ContentStyle = Application.Current.FindResource("RankItemStyle") as Style,
        },

        new SmartListView.ColumnInfo{
          type = SmartListView.ColumnType.Custom,
          PropertyName = "Complete",
          HeaderName = ResourceManager.Instance.GetString( "RankHeaderComplete"),
          HeaderStyle = Application.Current.FindResource("RankHeaderStyle") as Style,
          ContentStyle = Application.Current.FindResource("RankItemStyle") as Style,
        },

        new SmartListView.ColumnInfo{
          type = SmartListView.ColumnType.Custom,
          PropertyName = "SpeedDisplay",
          HeaderName = ResourceManager.Instance.GetString( "RankHeaderSpeed"),
          HeaderStyle = Application.Current.FindResource("RankHeaderStyle") as Style,
          ContentStyle = Application.Current.FindResource("RankItemStyle") as Style,
        },

        new SmartListView.ColumnInfo{
          type = SmartListView.ColumnType.Custom,
          PropertyName = "Accuracy",
          HeaderName = ResourceManager.Instance.GetString( "RankHeaderAccuracy"),
          HeaderStyle = Application.Current.FindResource("RankHeaderStyle") as Style,
          ContentStyle = Application.Current.FindResource("RankItemStyle") as Style,
        },

        new SmartListView.ColumnInfo{
          type = SmartListView.ColumnType.Custom,
          PropertyName = "TotalPoint",
          HeaderName = ResourceManager.Instance.GetString( "RankHeaderTotal"),
          HeaderStyle = Application.Current.FindResource("RankHeaderStyle") as Style,
          ContentStyle = Application.Current.FindResource("RankItemStyle") as Style,
        },


      };
      // TotalPoint rules sort by total points and Word rules by completed words; any other WinAll
      // value leaves DefaultSort unchanged.
      if (WeatherTypingConfig.Instance.RuleTmp.WinAll == Rule.WinAllType.TotalPoint)
      {
        ResultItemList.DefaultSort = "TotalPoint";
      }
      else if (WeatherTypingConfig.Instance.RuleTmp.WinAll == Rule.WinAllType.Word)
      {
        ResultItemList.DefaultSort = "Complete";
      }
      ResultItemList.Init(columns);
      // The callbacks are added after Init, so Init's calls to them, if any, are not received
      // here.
      ResultItemList.InitCallback += InitList;
      ResultItemList.UpdateCallback += UpdateList;
    }

    private void InitList(SmartListView view)
    {
      WeatherTypingConfig.Instance.SizeManager.ColumnInit(view);
      // Marks that ColumnInit has run, so UpdateList starts forwarding column changes only after
      // the first init.
      _initList = true;
    }
    private void UpdateList(SmartListView view)
    {
      if (_initList)
      {
        WeatherTypingConfig.Instance.SizeManager.ColumnUpdate(view);
      }
    }

    public bool OnKey(int key)
    {
      // Back and Start both close the result page; every key is reported as handled.
      if (key == (int)SettingManager.KeyType.Back || key == (int)SettingManager.KeyType.Start)
      {
        LogWriter.Instance.Out("Application: result end", LogWriter.LogLevel.INFORMATION);
        End();
      }
      return true;
    }

    private void OnClickBack(object sender, RoutedEventArgs e)
    {
      End();
    }

    private async void End()
    {
      WeatherTypingApplication.Instance.PlaySound("click");
      // In a replay started with a "replay" parameter, the rule page is rebuilt for that
      // parameter; a null result leaves this page showing.
      if (WeatherTypingApplication.Instance.GetGameMode() == WeatherTypingApplication.GameMode.Replay)
      {
        if ((App.Current as App).Parameters.ContainsKey("replay"))
        {
          var editRule = await PageEditRule.Instance((App.Current as App).Parameters["replay"], null);
          if (editRule == null) return;
          WeatherTypingApplication.Instance.Navigate(editRule);
        } else
        {
          // As the rule page's Back does, the mode is reset so the ranking page saves its edits.
          WeatherTypingApplication.Instance.SetGameMode(WeatherTypingApplication.GameMode.None);
          WeatherTypingApplication.Instance.Navigate(PageRanking.Instance());
        }
      }
      else
      {
        // After a normal game, play returns to the rule editing page.
        WeatherTypingApplication.Instance.Navigate(PageEditRule.Instance());
      }
    }

    private void OnSplitterUpdate(object sender, SizeChangedEventArgs e)
    {
      WeatherTypingConfig.Instance.SizeManager.SplitterUpdate(Result);
    }
  }
}
