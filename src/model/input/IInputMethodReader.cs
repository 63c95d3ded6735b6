using System;

namespace com.garvilin.WeatherTyping.model.input
{
    /// <summary>
    /// 入力方式の読み込みを行う。
    /// </summary>
    public interface IInputMethodReader
    {
        /// <summary>
        /// 入力方式を読み込む
        /// </summary>
        /// <param name="onlyMeta">true:Meta情報のみ false:全情報取得</param>
        /// <param name="oldInputMethod">旧入力方式情報</param>
        /// <returns>入力方式</returns>
        InputMethod Read(Boolean onlyMeta, InputMethod oldInputMethod);
    }
}
