using System.Threading.Tasks;
using com.garvilin.Common.IO;

namespace com.garvilin.WeatherTyping.model.history
{
    /// <summary>
    /// 履歴の読み込みインターフェース
    /// </summary>
    public interface IHistoryReader
    {
        /// <summary>
        /// 読み込みを行う
        /// </summary>
        /// <param name="history">格納先履歴</param>
        /// <param name="file">入力ファイル</param>
        Task Read(History history, com.garvilin.Common.IO.File file);
    }
}
