using com.garvilin.Common.Security;

namespace com.garvilin.WeatherTyping.model.input
{
    /// <summary>
    /// 入力キーボードの書き出しを行う。(.wtyk)
    /// </summary>
    public interface IInputKeyboardWriter
    {
        /// <summary>
        /// 入力方式を書き出す
        /// </summary>
        void Write(InputKeyboardImpl inputKeyboard, Signature key);
    }
}
