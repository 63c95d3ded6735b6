using com.garvilin.Common.Security;

namespace com.garvilin.WeatherTyping.model.word
{
    /// <summary>
    /// 単語配置の書き出しを行う。(.wtmk)
    /// </summary>
    public interface IWordSourceWriter
    {
        /// <summary>
        /// 単語配置を書き出す
        /// </summary>
        void Write(WordSource wordSource, Signature key);
    }
}
