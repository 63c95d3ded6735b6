/*
 * Pairs a display label with a default flag, and ToString returns the label for display.
 */
using com.garvilin.Common.UI;

namespace com.garvilin.WeatherTyping.model {
    public class Status {

        public string Label { get; set; }
        public bool IsDefault { get; set; }


        public override string ToString() {
            return Label;
        }
    }
}
