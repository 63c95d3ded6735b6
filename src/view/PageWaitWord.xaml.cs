/*
 * Holds the page that GameStateWaitWord.GeneratePage returns, kept as a lazily created singleton
 * that Reconstruct clears. It binds to itself and has no logic of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace com.garvilin.WeatherTyping.view
{
    /// <summary>
    /// PageWaitWord.xaml の相互作用ロジック
    /// </summary>
    public partial class PageWaitWord : PageBase
    {
        private static PageWaitWord _instance;
        public static void Reconstruct()
        {
            _instance = null;
        }
        /// <summary>
        /// Creates the page on the first call and reuses it afterwards.
        /// </summary>
        public static PageWaitWord Instance()
        {
            if (_instance == null)
            {
                _instance = new PageWaitWord();
            }
            return _instance;
        }
        private PageWaitWord()
        {
            InitializeComponent();
            this.DataContext = this;
        }
    }
}
