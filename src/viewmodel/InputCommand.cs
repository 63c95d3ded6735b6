/*
 * Carries one input event: whether it came from a key or a click, the command kind, the key code
 * and a result. The constructor only copies its four arguments into settable properties.
 */
using System;
using System.Data;
using System.Windows.Input;
using System.Windows;

namespace com.garvilin.WeatherTyping.viewmodel
{
    public class InputCommand
    {
        public enum CommandType { key, click };
        public CommandType Type { get; set; }
        public CommandItem.Kind Item { get; set; }
        public int Key { get; set; }
        public CommandItem.Result Result { get; set; }

        public InputCommand(CommandType type, CommandItem.Kind item, int key, CommandItem.Result result)
        {
            Type = type;
            Item = item;
            Key = key;
            Result = result;
        }
    }
}
