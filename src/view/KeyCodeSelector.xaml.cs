/*
 * A control for picking a single key. Checking its toggle puts it into edit mode. The next key
 * press, or a Space caught in the preview phase, clears the toggle and stores the matching
 * WTKeyCode in the KeyCode dependency property. KeyCodeDisplay is derived from the toggle state
 * and KeyCode, so the toggle, focus-loss and KeyCode-change handlers each raise PropertyChanged to
 * refresh it.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using com.garvilin.Common.Resource;
using com.garvilin.Common.UI;
using com.garvilin.WeatherTyping.model.input;
using com.garvilin.WeatherTyping.plugin.input;

namespace com.garvilin.WeatherTyping.view {
	/// <summary>
	/// KeyCodeSelector.xaml の相互作用ロジック
	/// </summary>
	public partial class KeyCodeSelector : UserControl, INotifyPropertyChanged {

        public KeyCodeSelector() {
            InitializeComponent();

            // The context is set on the inner element _ui rather than on the control itself, so
            // bindings placed on the control from outside keep the parent's data context.
            _ui.DataContext = this;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public static readonly DependencyProperty LabelProperty =
            DependencyProperty.Register("Label", typeof(string), typeof(KeyCodeSelector), new PropertyMetadata(""));

        public string Label {
            get { return (string)GetValue(LabelProperty); }
            set { SetValue(LabelProperty, value); }
        }

        public static readonly DependencyProperty KeyCodeProperty =
            DependencyProperty.Register("KeyCode", typeof(WTKeyCode), typeof(KeyCodeSelector), new PropertyMetadata(WTKeyCode.None, OnKeyCodeChanged));

        /// <summary>
        /// KeyCodeDisplay is computed rather than stored, so bindings refresh it only when this
        /// event is raised: on every change, whether from the key pressed or from a binding.
        /// </summary>
        private static void OnKeyCodeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            KeyCodeSelector selector = (KeyCodeSelector)d;
            selector.PropertyChanged?.Invoke(selector, new PropertyChangedEventArgs("KeyCodeDisplay"));
        }

        public string KeyCodeDisplay {
            get {
                // IsChecked is nullable, and both null and false fall through to the key name.
                if (_toggle.IsChecked.HasValue) {
                    if (_toggle.IsChecked.Value) {
                        // While editing, the resource text prompting for a key replaces the
                        // current key name.
                        return ResourceManager.Instance.GetString("InputMethodKeyEdit", null);
                    }
                }
                // This shows the enum member name, which is None until a key is chosen.
                return KeyCode.ToString();
            }
        }

        public WTKeyCode KeyCode {
            get { return (WTKeyCode)GetValue(KeyCodeProperty); }
            set { SetValue(KeyCodeProperty, value); }
        }

        private void OnToggle(object sender, RoutedEventArgs e) {
            if (PropertyChanged != null) {
                PropertyChanged(this, new PropertyChangedEventArgs("KeyCodeDisplay"));
            }

        }

        private void OnLostFocus(object sender, RoutedEventArgs e) {
            // Leaving the control cancels a pending edit, and the notice below switches the
            // display back from the prompt to the key name.
            _toggle.IsChecked = false;

            if (PropertyChanged != null) {
                PropertyChanged(this, new PropertyChangedEventArgs("KeyCodeDisplay"));
            }
        }

        private void OnKeyDown(object sender, KeyEventArgs e) {

            var process = false;
            // The process flag records whether an edit was pending, and the toggle is cleared
            // within the same dispatched action.
            UIDispatcher.UIDispatch(() => {
                if (_toggle.IsChecked.HasValue) {
                    if (_toggle.IsChecked.Value) {
                        _toggle.IsChecked = false;
                        process = true;
                    }
                }
            });

            if (process) {
                // A key missing from FrameworkKeyMap leaves KeyCode unchanged, although editing
                // still ends and the press is still handled.
                if (VirtualKeyCode.FrameworkKeyMap.ContainsKey(e.Key)) {
                    KeyCode = (WTKeyCode)VirtualKeyCode.FrameworkKeyMap[e.Key];
                }
                // The press is marked handled only when it was consumed as the chosen key, so it
                // does not reach later handlers.
                e.Handled = true;
            }
        }

        private void OnPreviewKeyDown(object sender, KeyEventArgs e) {
            // Space is taken in the preview phase so it becomes the chosen key before a focused
            // toggle button can treat it as a click.
            if (e.Key == Key.Space) {
                OnKeyDown(sender, e);
            }
        }

    }
}
