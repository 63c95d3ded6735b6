/*
 * Packs each key-filter name's mapped key into two bytes, high byte then low byte, in name order
 * so that KeyCustomReader can read them back.
 */
using com.garvilin.WeatherTyping.plugin.input;
namespace com.garvilin.WeatherTyping.model.input
{
    public class KeyCustomWriter
    {
        public virtual byte[] Write(IKeyFilter keyFilter, IKeyCustom keyCustom)
        {
            var b = new byte[keyFilter.GetNames().Count * 2];
            var i = 0;
            foreach (var name in keyFilter.GetNames())
            {
                // Only the low 16 bits are kept, so code 258 gives 0x01, 0x02.
                b[i] = (byte)(((int)keyCustom.GetMappedKey(name)) >> 8);
                i++;
                b[i] = (byte)(((int)keyCustom.GetMappedKey(name)) & 0xff);
                i++;
            }
            return b;
        }
        public KeyCustomWriter() {}
    }
}
