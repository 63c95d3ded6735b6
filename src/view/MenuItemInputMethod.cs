/*
 * A menu entry for choosing an input method. It holds the list of choices, the current choice and
 * a handler that selection changes are passed on to. Each choice wraps an InputMethod and adds
 * display text for its name and the player's level.
 */
using com.garvilin.Common.UI;
using com.garvilin.WeatherTyping.game;
using com.garvilin.WeatherTyping.model.input;
using com.garvilin.WeatherTyping.model.player;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace com.garvilin.WeatherTyping.view
{
	public class MenuItemInputMethod : MenuItemBase
	{
        public ObservableCollection<InputMethodDisplay> InputMethods { get; set; }
        public InputMethodDisplay SelectedInputMethod { get; set; }
        public SelectionChangedEventHandler InputMethodChanged { get; set; }

        public MenuItemInputMethod()
        {
        }

        public class InputMethodDisplay
        {
            public InputMethod InputMethod { get; set; }
            public InputMethodDisplay(InputMethod inputMethod)
            {
                InputMethod = inputMethod;
            }
            public string Name { get { return InputMethod.Name; } }
            /// <summary>
            /// The level is recomputed on every read from the application's history for this input
            /// method, so it reflects any play recorded since the list was built.
            /// </summary>
            public string Level { get { return PlayerLevel.CalcLevel(WeatherTypingApplication.Instance.GetHistory(), InputMethod).DisplayString; } }
            /// <summary>
            /// When the level text is exactly "0.0" the level display is collapsed; any other value
            /// shows it.
            /// </summary>
            public Visibility HasLevel { get { return Level.Equals("0.0") ? Visibility.Collapsed : Visibility.Visible; } }
            public override string ToString() { return Name; }
        }
	}
}
