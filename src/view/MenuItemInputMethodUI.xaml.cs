/*
 * The code-behind for the input method menu entry. When the selection changes, it writes a
 * description of the chosen method into the bound MenuItemInputMethod and then passes the event on
 * to that item's InputMethodChanged handler.
 */
using com.garvilin.Common;
using com.garvilin.Common.Resource;
using com.garvilin.WeatherTyping.game;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace com.garvilin.WeatherTyping.view
{
    public partial class MenuItemInputMethodUI : UserControl
    {
        public MenuItemInputMethodUI()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Rebuilds the description for the newly selected input method, then forwards the event.
        /// Does nothing when the DataContext is not a MenuItemInputMethod or no method is selected.
        /// </summary>
        private void OnInputMethodChanged(object sender, SelectionChangedEventArgs e)
        {
            MenuItemInputMethod item = this.DataContext as MenuItemInputMethod;
            if (item != null && item.SelectedInputMethod != null)
            {
                // The text starts with a fixed resource string, then the method name on its own
                // line, with CRLF line breaks.
                String description = ResourceManager.Instance.GetString("RuleInputMethodDescription");
                var selectedInputMethod = item.SelectedInputMethod.InputMethod;
                description += "\r\n" + selectedInputMethod.Name + "\r\n";
                // The memo, author and language blocks are each added only when the value is
                // non-empty. Each block is a label resource followed by the value and CRLF, so
                // empty fields leave no blank line.
                if ((selectedInputMethod.Memo != null) && (selectedInputMethod.Memo != ""))
                {
                    description += ResourceManager.Instance.GetString("PluginDisplayFormat1");
                    description += selectedInputMethod.Memo + "\r\n";
                }
                if ((selectedInputMethod.Author != null) && (selectedInputMethod.Author != ""))
                {
                    description += ResourceManager.Instance.GetString("PluginDisplayFormat2");
                    description += selectedInputMethod.Author + "\r\n";
                }
                if ((selectedInputMethod.Language != null) && (selectedInputMethod.Language.Count() > 0))
                {
                    description += ResourceManager.Instance.GetString("PluginDisplayFormat3");
                    // The languages are joined with commas and no spaces: a list of "ja" and "en"
                    // gives "ja,en".
                    description += String.Join(",", selectedInputMethod.Language) + "\r\n";
                }
                // Description is set before the event is passed on, so a handler that reads it
                // gets the new text.
                item.Description = description;

                if (item.InputMethodChanged != null) { item.InputMethodChanged(sender, e); }
            }
        }
    }
}
