/*
 * A popup that binds its XAML to itself and can be dragged to a new position, while GetKeyArray
 * returns the key array it holds.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using com.garvilin.Common.UI;
using com.garvilin.WeatherTyping.game;

namespace com.garvilin.WeatherTyping.view {
    /// <summary>
    /// KeyArrayWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class KeyArrayWindow : Popup {

        public KeyArrayWindow() {
            InitializeComponent();

            // XAML bindings in this popup resolve against the popup's own members.
            DataContext = this;

            // Popupはキー入力受け付けない
            Focusable = false;
        }

        public KeyArray GetKeyArray(){
            return this._keyArray;
        }

        private void OnMoveDragDelta(object sender, DragDeltaEventArgs e) {

            // The drag deltas are added to the offsets, so dragging 10 right and 5 down moves the
            // popup by exactly that much.
            HorizontalOffset += e.HorizontalChange;
            VerticalOffset += e.VerticalChange;

        }

    }
}
