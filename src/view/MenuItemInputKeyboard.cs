/*
 * A menu item model listing the key customizations for the current input method. Setting
 * CurrentInputMethod runs Init, which rebuilds KeyCustoms from the user's stored custom mapping.
 * Init adds one row per name from the method's key filter, each holding the key that name is
 * mapped to.
 */
using System.Collections.ObjectModel;
using System.Windows.Controls;
using com.garvilin.Common.UI;
using com.garvilin.WeatherTyping.game;
using com.garvilin.WeatherTyping.model.input;
using com.garvilin.WeatherTyping.plugin.input;

namespace com.garvilin.WeatherTyping.view {
    public class MenuItemInputKeyboard : MenuItemBase {

        private InputMethod _currentInputMethod;

        /*-------------------------------*/

        public MenuItemInputKeyboard() {
            // The collection is created once, and Init only clears and refills it, so views bound
            // to it keep the same instance.
            this.KeyCustoms = new ObservableCollection<KeyCustom>();

        }

        public ObservableCollection<InputKeyboard> InputKeyboards { get; set; }

        public InputMethod CurrentInputMethod {
            get {
                return _currentInputMethod;
            }
            set {
                _currentInputMethod = value;
                // Init runs before the change notice, so listeners see KeyCustoms already rebuilt.
                Init();

                CallPropertyChanged("CurrentInputMethod");
            }
        }

        private InputKeyboard _selectedInputKeyboard;

        /// <summary>
        /// Announced, so the combo box follows the keyboard restored for a newly chosen input method.
        /// </summary>
        public InputKeyboard SelectedInputKeyboard {
            get {
                return _selectedInputKeyboard;
            }
            set {
                _selectedInputKeyboard = value;
                CallPropertyChanged("SelectedInputKeyboard");
            }
        }

        public ObservableCollection<KeyCustom> KeyCustoms { get; set; }

        /*-------------------------------*/

        public void Init() {

            this.KeyCustoms.Clear();

            // When there is no entry for the method, or the entry is null, KeyCustoms stays empty.
            if (WeatherTypingConfig.Instance.UserKeyCustom.ContainsKey(_currentInputMethod)) {
                IKeyCustom custom = WeatherTypingConfig.Instance.UserKeyCustom[_currentInputMethod];
                if (custom != null) {
                    foreach (var n in _currentInputMethod.KeyFilter.GetNames()) {
                        // Each row uses the filter name as its label and the key that the stored
                        // custom maps that name to.
                        this.KeyCustoms.Add(new KeyCustom() { Label = n, Key = custom.GetMappedKey(n) });
                    }
                }
            }

        }

        /*-------------------------------*/

        public SelectionChangedEventHandler InputKeyboardChanged { get; set; }

        /*-------------------------------*/

        public class KeyCustom {

            /// <summary>
            /// These are plain auto-properties without change notification, so a view is not told
            /// when a row's values are changed.
            /// </summary>
            public string Label { get; set; }
            public WTKeyCode Key { get; set; }
        }

    }
}
