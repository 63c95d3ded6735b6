using com.garvilin.Common.Security;

namespace com.garvilin.WeatherTyping.model.input
{
    /// <summary>
    /// 入力方式の書き出しを行う。(.wtym)
    /// </summary>
    public interface IInputMethodWriter
    {
        /// <summary>
        /// 入力方式を書き出す
        /// </summary>
        void Write(InputMethod inputMethod, Signature key);
    }
}
