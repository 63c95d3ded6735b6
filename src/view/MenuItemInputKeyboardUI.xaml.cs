namespace com.garvilin.WeatherTyping.view {
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using com.garvilin.Common.Resource;
    using com.garvilin.WeatherTyping.game;
    using com.garvilin.WeatherTyping.model.input;
    using com.garvilin.WeatherTyping.plugin.input;

    /// <summary>
    /// MenuItemInputKeyboardUI.xaml interaction
    /// </summary>
    public partial class MenuItemInputKeyboardUI : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MenuItemInputKeyboardUI"/> class.
        /// </summary>
        public MenuItemInputKeyboardUI()
        {
            this.InitializeComponent();
            // Hooks the menu item whenever the DataContext is replaced, so property changes on the
            // new item reach this control.
            this.DataContextChanged += new DependencyPropertyChangedEventHandler(this.OnMenuItem);
        }

        /// <summary>
        /// Calls when the Menu Item chagned.
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">Event argument.</param>
        private void OnMenuItem(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The item that was replaced no longer reaches this control.
            MenuItemInputKeyboard oldItem = e.OldValue as MenuItemInputKeyboard;
            if (oldItem != null)
            {
                oldItem.PropertyChanged -= new PropertyChangedEventHandler(this.OnPropertyChanged);
            }

            // A DataContext of any other type is ignored and no handler is attached.
            MenuItemInputKeyboard menuItem = this.DataContext as MenuItemInputKeyboard;
            if (menuItem == null)
            {
                return;
            }

            menuItem.PropertyChanged += new PropertyChangedEventHandler(this.OnPropertyChanged);
        }

        /// <summary>
        /// Calls when the Property of Menu Item changed.
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">Event argument.</param>
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The name must match exactly; every other property change is ignored.
            if (e.PropertyName.Equals("CurrentInputMethod"))
            {
                this.OnCurrentInputMethodChanged();
            }
        }

        /// <summary>
        /// Calls when the CurrentInputMethod of Menu Item changed.
        /// </summary>
        private void OnCurrentInputMethodChanged()
        {
            // Menu initialize does not end.
            MenuItemInputKeyboard menuItem = this.DataContext as MenuItemInputKeyboard;
            // OnLoaded also calls this, possibly before a menu item has been set as DataContext.
            if (menuItem == null)
            {
                return;
            }

            // There is not input method.
            if (menuItem.CurrentInputMethod == null)
            {
                // With no input method there is nothing to filter by, so the list and the
                // selection stay as they are.
                return;
            }

            // Set filter for Input keyboard
            ListCollectionView view = this._inputKeyboard.ItemsSource as ListCollectionView;
            // If ItemsSource is not a ListCollectionView, no filter is applied and every keyboard
            // stays listed.
            if (view != null)
            {
                // The filter reads menuItem.CurrentInputMethod each time it runs, not when it is
                // assigned. Every item must be an InputKeyboardImpl, or the cast throws.
                view.Filter = x =>
                {
                    IEnumerable<InputKeyboard> supportedKeyboards = menuItem.CurrentInputMethod.InputFilter.SupportedKeyboard;
                    int count = supportedKeyboards.Count(y =>
                    {
                        // Each entry of SupportedKeyboard is resolved through the factory by
                        // author, name and version and compared with the item.
                        return (InputKeyboardImpl)x == InputKeyboardFactory.Find(y.Author, y.Name, y.Version);
                    });

                    // Make sure appoint the Name or Author.
                    return count == 1;
                };
            }

            // The Input keyboard that is selected is emitted in an exclusive control for the ComboBox.
            if (WeatherTypingConfig.Instance.UserKeyboard.ContainsKey(menuItem.CurrentInputMethod))
            {
                // Brings back the keyboard the user saved earlier for this input method. With no
                // saved entry, the current selection is kept.
                menuItem.SelectedInputKeyboard = WeatherTypingConfig.Instance.UserKeyboard[menuItem.CurrentInputMethod];
            }
        }

        /// <summary>
        /// Calls when the SelectedInputKeyboard of ComboBox changed.
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">Event argument.</param>
        private void OnInputKeyboardChanged(object sender, SelectionChangedEventArgs e)
        {
            MenuItemInputKeyboard menuItem = this.DataContext as MenuItemInputKeyboard;
            if (menuItem != null)
            {
                // Set ToolTips
                string description = ResourceManager.Instance.GetString("RuleInputKeyboardDescription");
                // Reads the selection from the menu item instead of the event arguments. A null or
                // other-typed selection leaves only the base description.
                InputKeyboardImpl keyboard = menuItem.SelectedInputKeyboard as InputKeyboardImpl;
                if (keyboard != null)
                {
                    // The layout is: base text, then the keyboard name, then the memo and the
                    // author, each only if non-empty.
                    description = description + "\r\n" + keyboard.Name + "\r\n";

                    // Resource load
                    if ((keyboard.Memo != null) && (keyboard.Memo != string.Empty))
                    {
                        description += ResourceManager.Instance.GetString("PluginDisplayFormat1");
                        description = description + keyboard.Memo + "\r\n";
                    }

                    // Resource load
                    if ((keyboard.Author != null) && (keyboard.Author != string.Empty))
                    {
                        description += ResourceManager.Instance.GetString("PluginDisplayFormat2");
                        description += keyboard.Author;
                    }
                }

                // Set keyboard description
                menuItem.Description = description;

                // Forwarded only after Description is set, as the input method item does.
                if (menuItem.InputKeyboardChanged != null) { menuItem.InputKeyboardChanged(sender, e); }
            }
        }

        /// <summary>
        /// Calls when the UserControl loaded.
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">Event argument.</param>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Because it is initialized at the time of Loaded event, implement initialization.
            this.OnCurrentInputMethodChanged();
        }
    }
}
