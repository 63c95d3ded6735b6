using com.garvilin.Common.IO;


namespace com.garvilin.WeatherTyping.model.history
{
	/// <summary>
	/// HistoryWriterFactoryクラスは、
	/// Replayファイルフォーマット対応のWriteクラスをつくります。
	/// 今はV2だけです。
	/// </summary>
	/// <remarks>
	/// ヒストリーライブラリは、HistoryItemをファイルに保存します。
	/// </remarks>
	public class HistoryWriterFactory
	{
		/// <summary>
		/// HistoryWriterを作成する。
		/// </summary>
		public IHistoryWriter CreateHistoryWriter(File file)
		{
			// The file argument is ignored; every caller gets the V2 writer.
			return new HistoryWriterV2();
		}
	}
}
