/*
 * Defines only two enums: Result, the outcome of a key press that game states receive and return,
 * and Kind, the command identifiers carried by ExecCommand and InputCommand.
 */
using System.Windows;
using com.garvilin.WeatherTyping.view;
using com.garvilin.WeatherTyping.model.word;
using com.garvilin.WeatherTyping.game;
using com.garvilin.WeatherTyping.model.player;
using com.garvilin.Common;

namespace com.garvilin.WeatherTyping.viewmodel
{
    public class CommandItem
    {
        public enum Result { None, Ok, Miss, Accept, End };
        public enum Kind
        {
            none,
            key,
            single,
            battle,
            cpu,
            record,
            preference,
            start,
            nextword,
            end,
            countup,
            back,
            ranking,
            webranking
        };
    }
}
