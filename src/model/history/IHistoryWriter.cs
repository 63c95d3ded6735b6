using System.Threading.Tasks;
using com.garvilin.Common.IO;

namespace com.garvilin.WeatherTyping.model.history
{
    /// <summary>
    /// 履歴の書き込みインターフェース
    /// </summary>
    public interface IHistoryWriter
    {
        /// <summary>
        /// 書き込みを行う
        /// </summary>
        /// <param name="history">入力履歴</param>
        /// <param name="file">出力ファイル</param>
        Task Write(History history, com.garvilin.Common.IO.File file);
    }
}
