using System;

namespace com.garvilin.WeatherTyping.model.word
{
    /// <summary>
    /// 単語配置の読み込みを行う。
    /// </summary>
    public interface IWordSourceReader
    {
        /// <summary>
        /// 単語配置を読み込む
        /// </summary>
        /// <param name="onlyMeta">true:Meta情報のみ false:全情報格納</param>
        /// <param name="oldWordSource">旧単語配置情報</param>
        /// <returns>単語配置</returns>
        WordSource Read(Boolean onlyMeta, WordSource oldWordSource);
    }
}
