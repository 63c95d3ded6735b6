using System;

namespace com.garvilin.WeatherTyping.model.input
{
    /// <summary>
    /// キーボードの読み込みを行う。
    /// </summary>
    public interface IInputKeyboardReader
    {
        /// <summary>
        /// 入力キーボードを読み込む
        /// </summary>
        /// <param name="onlyMeta">true:Meta情報のみ false:全情報取得</param>
        /// <param name="oldInputKeyboard">旧キーボード情報</param>
        /// <returns>入力キーボード</returns>
        InputKeyboardImpl Read(Boolean onlyMeta, InputKeyboardImpl oldInputKeyboard);
    }
}
