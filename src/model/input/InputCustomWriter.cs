/*
 * Encodes an input customization's flags as one byte each, 1 if set and 0 if not, in the layout
 * InputCustomReader reads back.
 */
using com.garvilin.WeatherTyping.plugin.input;
using System;
namespace com.garvilin.WeatherTyping.model.input
{
    using BitFlag = plugin.helper.BitFlag;

    public class InputCustomWriter
    {
        public virtual byte[] Write(IInputCustom inputCustom)
        {
            var b = new byte[inputCustom.Customization.Count()];
            for (var i = 0; i < b.Length; i++)
            {
                // Only bit i is tested, so bits 0 and 2 set out of three flags give {1,0,1}.
                b[i] = (byte)((inputCustom.Customization.IsSet(new BitFlag(inputCustom.Customization.Count()) { Bits = 1L << i })) ? 1 : 0);
            }
            return b;
        }


        public InputCustomWriter() {}
    }
}
