/*
 * Runs the title screen as one cached page object: Instance() builds it on first use and
 * Reconstruct() drops it, so the next call rebuilds it with fresh resource strings. The
 * constructor fills two menu collections with localized names, an access letter and a matching
 * game key code, then binds the page to itself. Mouse clicks, button clicks and keyboard keys each
 * resolve to a Command and all end in OnMenu. OnMenu plays a click sound, sets the game mode or
 * loads history, and navigates to the next page. Any exception on that path is logged and passed
 * to the application's error handler.
 */
using com.garvilin.Common;
using com.garvilin.Common.Log;
using com.garvilin.Common.Primitive;
using com.garvilin.Common.Resource;
using com.garvilin.Common.UI;
using com.garvilin.Common.Util;
using com.garvilin.WeatherTyping.game;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace com.garvilin.WeatherTyping.view
{
    /// <summary>
    /// PageTitle.xaml の相互作用ロジック
    /// </summary>
    public partial class PageTitle : PageBase, INotifyPropertyChanged, IKeyboardListener
    {
        /// <summary>
        /// Backing field for Selection; the setter raises PropertyChanged named "Selection" on
        /// every assignment, even when the value does not change.
        /// </summary>
        private int _selection;
        /// <summary>
        /// Cached page returned by Instance(); it stays alive until Reconstruct() sets it to null.
        /// </summary>
        private static PageTitle _instance;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Exposed to XAML through the DataContext set in the constructor; OnKey searches this
        /// collection before Menus2.
        /// </summary>
        public ObservableCollection<MenuItem> Menus1 { get; set; }

        public ObservableCollection<MenuItem> Menus2 { get; set; }

        public int Selection
        {
            get
            {
                return _selection;
            }
            set
            {
                _selection = value;
                // The event has no handler until a binding subscribes, so the null check avoids a
                // NullReferenceException on early assignments.
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Selection"));
                }
            }
        }

        /// <summary>
        /// Only clears the cached reference; the old page object is not touched. The next
        /// Instance() call constructs a new one, which reads every menu string from ResourceManager
        /// again.
        /// </summary>
        public static void Reconstruct()
        {
            _instance = null;
        }

        /// <summary>
        /// Lazily creates the page on the first call and returns the same object until
        /// Reconstruct() runs.
        /// </summary>
        public static PageTitle Instance()
        {
            if (_instance == null)
            {
                _instance = new PageTitle();
            }
            return _instance;
        }

        /// <summary>
        /// Single is 0, so CPU, Record and Preference take 1, 2 and 3 in order.
        /// </summary>
        public enum Command
        {
            Single = 0,
            CPU,            // CPU battle settings
            Record,         // history
            Preference,     // setting
        }

        /// <summary>
        /// One menu entry: Menu is the command to run, AccessKey the letter shown, and GameKey the
        /// integer key code that OnKey compares against incoming keys.
        /// </summary>
        public class MenuItem
        {
            public Command Menu { get; set; }
            public string Name { get; set; }
            public string Detail { get; set; }
            public string AccessKey { get; set; }
            public int GameKey { get; set; }
            public MenuItem() { }
        }

        private PageTitle()
        {
            // Each entry pairs its AccessKey letter with the KeyCode of the same letter, so typing
            // S, C, R or P selects the matching entry through OnKey.
            Menus1 = new ObservableCollection<MenuItem>
            {
                new MenuItem { Menu = Command.Single, Name = ResourceManager.Instance.GetString("TitleSingleName"), Detail=ResourceManager.Instance.GetString("TitleSingleDetail"), AccessKey = "S" , GameKey=(int)KeyCode.KEY_S},
                new MenuItem { Menu = Command.CPU, Name = ResourceManager.Instance.GetString("TitleCPUName"), Detail=ResourceManager.Instance.GetString("TitleCPUDetail"), AccessKey = "C" , GameKey=(int)KeyCode.KEY_C},
            };
            Menus2 = new ObservableCollection<MenuItem>
            {
                new MenuItem { Menu = Command.Record, Name = ResourceManager.Instance.GetString("TitleRecordName"), Detail=ResourceManager.Instance.GetString("TitleRecordDetail"), AccessKey = "R" , GameKey=(int)KeyCode.KEY_R},
                new MenuItem { Menu = Command.Preference, Name = ResourceManager.Instance.GetString("TitlePreferenceName"), Detail=ResourceManager.Instance.GetString("TitlePreferenceDetail"), AccessKey = "P" , GameKey=(int)KeyCode.KEY_P},
            };
            // Both collections exist before InitializeComponent and before DataContext is set, so
            // bindings never see them as null.
            InitializeComponent();
            this.DataContext = this;
        }

        /// <summary>
        /// Focuses the button inside the first container of _menu1. If that container or button has
        /// not been generated yet, the lookup returns null and nothing gets focus.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            var target = _menu1.ItemContainerGenerator.ContainerFromIndex(0);
            if (target != null)
            {
                var button = target.FindVisualChild<Button>();
                if (button != null)
                {
                    button.Focus();
                }
            }
        }

        private void OnClickMenu(object sender, MouseButtonEventArgs e)
        {
            // Walks up from the clicked element to the ContentPresenter that acts as the item
            // container. Only one of the two lists owns it; the other lookup yields a
            // non-MenuItem, which "as" turns into null.
            var presenter = (sender as DependencyObject).FindVisualParent<ContentPresenter>();
            if (presenter != null)
            {
                var item1 = _menu1.ItemContainerGenerator.ItemFromContainer(presenter) as MenuItem;
                var item2 = _menu2.ItemContainerGenerator.ItemFromContainer(presenter) as MenuItem;
                // Menus1 is checked first, so if both lookups returned an item, the first list
                // would win.
                if (item1 != null)
                {
                    OnMenu(item1.Menu);
                }
                else if (item2 != null)
                {
                    OnMenu(item2.Menu);
                }
            }
        }

        /// <summary>
        /// Same container-to-item lookup as OnClickMenu, wired to a button's Click event instead of
        /// a mouse event.
        /// </summary>
        private void OnClickButton(object sender, RoutedEventArgs e)
        {
            var presenter = (sender as DependencyObject).FindVisualParent<ContentPresenter>();
            if (presenter != null)
            {
                var item1 = _menu1.ItemContainerGenerator.ItemFromContainer(presenter) as MenuItem;
                var item2 = _menu2.ItemContainerGenerator.ItemFromContainer(presenter) as MenuItem;
                if (item1 != null)
                {
                    OnMenu(item1.Menu);
                }
                else if (item2 != null)
                {
                    OnMenu(item2.Menu);
                }
            }
        }

        /// <summary>
        /// Declared async void, so callers do not wait for it. The click sound plays before the
        /// switch, even for values that match no case.
        /// </summary>
        public async void OnMenu(Command command)
        {
            try
            {
                WeatherTypingApplication.Instance.PlaySound("click");
                switch (command)
                {
                    // Single and CPU go to the same rule-editing page and differ only in the mode
                    // set first. The mode must be set before Navigate.
                    case Command.Single:
                        WeatherTypingApplication.Instance.SetGameMode(WeatherTypingApplication.GameMode.Single);
                        WeatherTypingApplication.Instance.Navigate(PageEditRule.Instance());
                        break;
                    case Command.CPU:
                        WeatherTypingApplication.Instance.SetGameMode(WeatherTypingApplication.GameMode.CPU);
                        WeatherTypingApplication.Instance.Navigate(PageEditRule.Instance());
                        break;
                    case Command.Record:
                        // Navigation to the ranking page happens only after the history read
                        // completes. If the read throws, the catch below runs and no navigation
                        // occurs.
                        await ReadHistoryAsync();
                        WeatherTypingApplication.Instance.Navigate(PageRanking.Instance());
                        break;
                    case Command.Preference:
                        WeatherTypingApplication.Instance.Navigate(PagePreference.Instance());
                        break;
                }
            }
            catch (Exception e)
            {
                // Logs at ERROR level and hands the message to the application, so a failed
                // command leaves the title page in place.
                LogWriter.Instance.Out("PageTitle: OnMenu: error[" + e.Message + "]", LogWriter.LogLevel.ERROR);
                WeatherTypingApplication.Instance.OnError(e.Message);
            }
        }

        private async System.Threading.Tasks.Task ReadHistoryAsync()
        {
            await WeatherTypingApplication.Instance.ReadHistory();
        }

        /// <summary>
        /// Passes whatever string the resource "TitleURL" holds straight to Process.Start.
        /// </summary>
        private void OnGarvilin(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start(ResourceManager.Instance.GetString("TitleURL"));
        }

        /// <summary>
        /// Looks for entries whose GameKey equals key and runs one only if exactly one entry in a
        /// list matches, trying Menus1 before Menus2. It returns true whether or not anything
        /// matched. Example: KEY_R has 0 matches in Menus1 and 1 in Menus2, so Record runs.
        /// </summary>
        public bool OnKey(int key)
        {
            var menus1 = Menus1.Where(x => x.GameKey == key);
            var menus2 = Menus2.Where(x => x.GameKey == key);

            if (menus1.Count() == 1)
            {
                var cmd = menus1.First().Menu;
                OnMenu(cmd);
            }
            else if (menus2.Count() == 1)
            {
                var cmd = menus2.First().Menu;
                OnMenu(cmd);
            }
            return true;
        }
    }
}
