/*
 * Applies a byte array, one byte per customization flag, to an input customization, in the layout
 * InputCustomWriter produces.
 */
using com.garvilin.WeatherTyping.plugin.input;
using System;
namespace com.garvilin.WeatherTyping.model.input
{
    using BitFlag = plugin.helper.BitFlag;

    public class InputCustomReader
    {
        public virtual void Read(IInputCustom inputCustom, byte[] binary)
        {
            var customization = inputCustom.Customization;
            for (var i = 0; i < customization.Count(); i++)
            {
                // Only a byte equal to 1 sets bit i; other bytes, and indices past the end of the
                // array, leave that bit as it was.
                if (binary.Length > i && binary[i] == 1)
                {
                    var flag = new BitFlag(inputCustom.Customization.Count());
                    flag.Bits = 1L << i;
                    customization.Set(flag);
                }
            }
            inputCustom.Customization = customization;
        }

        public InputCustomReader() {}
    }
}
