/*
 * Restores custom key mappings from two big-endian bytes per key-filter name, taken in the
 * filter's name order, as KeyCustomWriter writes them.
 */
using com.garvilin.Common.Resource;
using com.garvilin.WeatherTyping.plugin.input;
using System;
namespace com.garvilin.WeatherTyping.model.input
{
    public class KeyCustomReader
    {
        public virtual void Read(IKeyFilter keyFilter, IKeyCustom keyCustom, byte[] binary)
        {
            // More bytes than this filter's names can use is reported as a config error.
            if (binary.Length > keyFilter.GetNames().Count * 2)
            {
                throw new Exception(string.Format(ResourceManager.Instance.GetString("ErrorConfig"), "KeyCustom"));
            }
            if (binary.Length < keyFilter.GetNames().Count * 2)
            {
                // バイナリファイルがあるが中身が空の場合 ⇒ プラグイン更新されたが、カスタマイズがない場合はここ
                return;
            }
            var i = 0;
            foreach (var name in keyFilter.GetNames())
            {
                // The high byte comes first, so 0x01, 0x02 gives code 258.
                keyCustom.SetMappedKey(name, (WTKeyCode)((binary[i] << 8) + (binary[i + 1])));
                i += 2;
            }
        }

        public KeyCustomReader() {}
    }
}
