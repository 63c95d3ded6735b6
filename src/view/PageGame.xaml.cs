/*
 * Code-behind for the in-game page, bound to the GameStateGame passed to its constructor. It sets
 * up splitter sizing when built and updates it on each resize. Button clicks for back, the
 * key-array toggle, and speed up and down are forwarded to the application or the main window. On
 * load it hides local players from the alphabet and player lists during a replay when local replay
 * is off, and clears that filter in every other case.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using com.garvilin.WeatherTyping.game;
using com.garvilin.WeatherTyping.viewmodel;
using com.garvilin.WeatherTyping.model.player;

namespace com.garvilin.WeatherTyping.view {
   public partial class PageGame: PageBase {

      private GameStateGame _gameState;

      public PageGame(GameStateGame gameState) {
         _gameState = gameState;
         InitializeComponent();
         DataContext = gameState;

         // Splitter sizing is initialized for the Game element after InitializeComponent, which
         // creates that element.
         WeatherTypingConfig.Instance.SizeManager.SplitterInit(Game);
      }

      public void Init(){
         ((MainWindow)Application.Current.MainWindow).InitKeyArray();
      }

      private void OnPageLoaded(object sender,RoutedEventArgs e){

         // The filter is set or cleared on every load, so a filter left over from a remote replay
         // does not hide local players in a later game.
         if (WeatherTypingApplication.Instance.GetGameMode() == WeatherTypingApplication.GameMode.Replay && !WeatherTypingConfig.Instance.ReplayLocal) {
            ((ListCollectionView)_alphabet.ItemsSource).Filter = x => !(x is PlayerLocal);
            ((ListCollectionView)_player.ItemsSource).Filter = x => !(x is PlayerLocal);
         } else { 
            ((ListCollectionView)_alphabet.ItemsSource).Filter = null;
            ((ListCollectionView)_player.ItemsSource).Filter = null;
         }
      }

      private void OnClickBack(object sender,RoutedEventArgs e){
         WeatherTypingApplication.Instance.OnTouch(CommandItem.Kind.back);
      }


      private void OnKeyarray(object sender, RoutedEventArgs e) {
         ((MainWindow)Application.Current.MainWindow).ShowKeyArray(MainWindow.KeyArrayAction.Switch);
      }

      private void OnClickSpeedup(object sender,RoutedEventArgs e){
         WeatherTypingApplication.Instance.Speedup();
      }

      private void OnClickSpeeddown(object sender,RoutedEventArgs e){
         WeatherTypingApplication.Instance.Speeddown();
      }

      private void OnSplitterUpdate(object sender, SizeChangedEventArgs e) {
         // Each size change stores the new splitter layout through the shared size manager.
         WeatherTypingConfig.Instance.SizeManager.SplitterUpdate(Game);
      }
   }
}
