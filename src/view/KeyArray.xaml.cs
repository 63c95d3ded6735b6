/*
 * Builds the labels of an on-screen keyboard. Each keyboard line becomes a list of KeyDisplay
 * items, labelled with the character the chosen mode's key map gives that key, or else the key's
 * printed label.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using com.garvilin.WeatherTyping.model.input;
using com.garvilin.WeatherTyping.plugin.input;

namespace com.garvilin.WeatherTyping.view {
    /// <summary>
    /// キーボードの配列表示
    /// </summary>
    public partial class KeyArray : UserControl {

        /// <summary>
        /// 表示するキー（キーボードのキーと入力方式の文字）
        /// </summary>
        public class KeyDisplay {
            public InputKeyboardImpl.KeyTop Key { get; set; }
            public string Label { get; set; }
        }

        public KeyArray() {
            InitializeComponent();
        }

        /// <summary>
        /// キーボードの行とキーを、入力方式のモードの文字で描く（文字のないキーはキーボードの刻印）
        /// </summary>
        public void CreateMap(IKeyFilter keyFilter, IInputFilter inputFilter, InputKeyboardImpl keyboard, int mode, bool edit) {
            // A missing KeyMaps, or a mode past its end, gives an empty map, so every key shows
            // its printed label.
            var keyMaps = inputFilter.KeyMaps != null && mode < inputFilter.KeyMaps.Count ? inputFilter.KeyMaps[mode] : new List<KeyMap>();
            _lines.ItemsSource = keyboard.KeyLines.Select(line => line.KeyTops.Select(key => {
                // Only single-key entries can match, because a packed one-key chord equals that
                // key's value; the first match wins.
                var map = keyMaps.FirstOrDefault(m => m.PhysicalKey == (long)key.KeyCode);
                return new KeyDisplay() { Key = key, Label = map != null ? ((char)map.VirtualKey).ToString() : key.Label };
            }).ToList()).ToList();
        }
    }
}
