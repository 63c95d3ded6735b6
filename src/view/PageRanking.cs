/*
 * Hosts the ranking screen as a singleton WPF page: a two-entry menu (local, web) picks a detail
 * page, which is shown in the `_detail` frame. Pages shown in the frame are kept on `_pageStack`.
 * Choosing a menu entry clears the stack and pushes that entry's page, and opening a result pushes
 * an item page on top. Back pops one layer, or returns to the title page when only the base page
 * is left. The button visibility and enabled properties are all computed from the top of the
 * stack, so every push and pop re-raises their change notices.
 */
using com.garvilin.Common.Log;
using com.garvilin.Common.Resource;
using com.garvilin.Common.UI;
using com.garvilin.WeatherTyping.game;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace com.garvilin.WeatherTyping.view
{
  public partial class PageRanking : PageBase, IKeyboardListener, INotifyPropertyChanged
  {
    /// <summary>
    /// Pairs a menu label with the detail page it opens; ToString returns Name, so a list that
    /// shows the item as text shows the label.
    /// </summary>
    public class RankingItem
    {
      public string Name { get; set; }
      public PageRankingDetail Page { get; set; }

      public override string ToString()
      {
        return Name;
      }
    }


    public enum Command
    {
      Back
    }
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Cached page; Reconstruct clears it so the next Instance call runs the constructor again,
    /// which re-reads the menu strings and child page instances.
    /// </summary>
    private static PageRanking _instance = null;

    public Uri TitleImage
    {
      get
      {
        // The image file name comes from the resource string "ImageRanking" and is resolved under
        // resource/Image in the application package.
        return new Uri("pack://application:,,,/resource/Image/" + ResourceManager.Instance.GetString("ImageRanking"));
      }
    }

    public static void Reconstruct()
    {
      _instance = null;
    }

    public static PageRanking Instance()
    {
      if (_instance == null) _instance = new PageRanking();
      return _instance;
    }


    /// <summary>
    /// The bottom entry is always the page of the selected menu entry; NavigateBack never pops it.
    /// </summary>
    private Stack<Page> _pageStack = new Stack<Page>();

    public PageRankingDetail Current
    {
      get
      {
        // Null when the stack is empty, and also when the top page is not a PageRankingDetail,
        // since the `as` cast yields null.
        if (_pageStack.Count() == 0) return null;
        return _pageStack.Peek() as PageRankingDetail;
      }
    }

    public ObservableCollection<RankingItem> Menus { get; set; }

    public Visibility IsVisibleImport
    {
      get
      {
        // Import, Replay, Upload and Delete are shown only while the top page is a
        // PageRankingLocal; for the web page or an empty stack they collapse.
        if (Current == null) return Visibility.Collapsed;
        if (Current is PageRankingLocal) return Visibility.Visible;
        return Visibility.Collapsed;
      }
    }

    public Visibility IsVisibleReplay
    {
      get
      {
        if (Current == null) return Visibility.Collapsed;
        if (Current is PageRankingLocal) return Visibility.Visible;
        return Visibility.Collapsed;

      }
    }

    public bool IsEnabledReplay
    {
      get
      {
        if (Current == null) return false;
        // Whether the button can be used is left to the current page's own check, separately from
        // whether it is visible.
        if (!Current.ReplayCheck()) return false;
        return true;
      }
    }

    public Visibility IsVisibleUpload
    {
      get
      {

        if (Current == null) return Visibility.Collapsed;
        if (Current is PageRankingLocal) return Visibility.Visible;
        return Visibility.Collapsed;
      }
    }

    public bool IsEnabledUpload
    {
      get
      {
        if (Current == null) return false;
        if (!Current.UploadCheck()) return false;
        return true;
      }
    }

    public Visibility IsVisibleDelete
    {
      get
      {
        if (Current == null) return Visibility.Collapsed;
        if (Current is PageRankingLocal) return Visibility.Visible;
        return Visibility.Collapsed;
      }
    }

    public bool IsEnabledDelete
    {
      get
      {
        if (Current == null) return false;
        if (!Current.DeleteCheck()) return false;
        return true;
      }
    }

    /// <summary>
    /// Menus is an auto property that raises no change notice, so it is filled before DataContext is
    /// set, and the first menu is selected after that.
    /// </summary>
    private PageRanking() : base()
    {
      InitializeComponent();

      // Index 0 is the local ranking and index 1 the web ranking, so selecting index 0 below makes
      // the local page the initial one.
      Menus = new ObservableCollection<RankingItem>
            {
               new RankingItem { Name = ResourceManager.Instance.GetString("RankingMenuLocal"), Page = PageRankingLocal.Instance() },
               new RankingItem { Name = ResourceManager.Instance.GetString("RankingMenuWeb"), Page = PageRankingWeb.Instance() }               
            };
      this.DataContext = this;
      _menu.SelectedIndex = 0;
    }

    private void OnMenuSelected(object sender, SelectionChangedEventArgs e)
    {
      // Only the first newly selected item is used; clearing the stack drops any item pages opened
      // under the previous menu entry.
      var item = e.AddedItems[0] as RankingItem;
      _pageStack.Clear();
      NavigateTo(item.Page);
    }

    public void OnCommand(Command command)
    {
      switch (command)
      {
        case Command.Back:
          WeatherTypingApplication.Instance.PlaySound("click");
          // Pending edits on the current page are committed before it is left.
          if (Current != null) Current.Commit();
          // Null means only the base page remained and nothing was popped, so Back leaves the
          // ranking screen for the title page.
          if (NavigateBack() == null)
          {
            WeatherTypingApplication.Instance.PlaySound("click");
            WeatherTypingApplication.Instance.Navigate(PageTitle.Instance());
          }
          break;
      }
    }
    private void OnClickImport(object sender, RoutedEventArgs e)
    {
      // The Import, Replay, Upload and Delete handlers call Current directly; their buttons are
      // visible only while Current is a PageRankingLocal.
      Current.OnImport();
    }

    private void OnClickReplay(object sender, RoutedEventArgs e)
    {
      WeatherTypingApplication.Instance.PlaySound("click");
      Current.OnReplay();
    }

    private void OnClickUpload(object sender, RoutedEventArgs e)
    {
      WeatherTypingApplication.Instance.PlaySound("click");
      Current.OnUpload();
    }

    private void OnClickDelete(object sender, RoutedEventArgs e)
    {
      WeatherTypingApplication.Instance.PlaySound("click");
      Current.OnDelete();
    }

    private void OnClickBack(object sender, RoutedEventArgs e)
    {
      this.OnCommand(Command.Back);
    }

    /// <summary>
    /// The Back key runs the same Back command as the button; every other key is passed to the
    /// current page, and the key is always reported as handled.
    /// </summary>
    public bool OnKey(int key)
    {
      if (key == (int)SettingManager.KeyType.Back)
      {
        this.OnCommand(Command.Back);
      }
      else
      {
        Current.OnKey(key);
      }
      return true;
    }

    public Page NavigateBack()
    {
      // With one page left, returns null without popping, so the stack never empties; e.g. [local,
      // item] pops item and shows local again.
      if (_pageStack.Count == 1) return null;
      _pageStack.Pop();
      var ret = _pageStack.Peek();
      _detail.Navigate(ret);
      // Current and every button property derive from the new top page, so all of them are
      // re-raised.
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Current"));
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsEnabledDelete"));
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsVisibleDelete"));
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsVisibleImport"));
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsEnabledReplay"));
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsVisibleReplay"));
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsEnabledUpload"));
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsVisibleUpload"));
      return ret;
    }

    public void NavigateTo(Page page)
    {
      // No duplicate check: pushing a page already on the stack adds another layer.
      _pageStack.Push(page);
      _detail.Navigate(page);
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Current"));
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsEnabledDelete"));
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsVisibleDelete"));
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsVisibleImport"));
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsEnabledReplay"));
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsVisibleReplay"));
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsEnabledUpload"));
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsVisibleUpload"));
    }

    public void OnSelectResult(ISmartListItem item)
    {
      // The chosen result opens as a new layer over the list, and Back returns to the list.
      this.NavigateTo(PageRankingItem.Instance(item));
    }

    public void OnChildChanged()
    {
      // Only the enabled states are re-raised; visibility depends only on the type of Current,
      // which a child change does not replace.
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsEnabledReplay"));
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsEnabledUpload"));
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsEnabledDelete"));
    }

    public bool IsDisplayHelp
    {
      get
      {
        return WeatherTypingConfig.Instance.IsDisplayRankHelp;
      }
    }

    private void OnCloseHelp(object sender, RoutedEventArgs e)
    {
      // The flag is cleared in the config before the notice is raised, so the binding reads false
      // and hides the help.
      WeatherTypingConfig.Instance.IsDisplayRankHelp = false;
      this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsDisplayHelp"));
    }

  }
}
