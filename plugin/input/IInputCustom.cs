using com.garvilin.WeatherTyping.plugin.helper;

namespace com.garvilin.WeatherTyping.plugin.input
{
	/// <summary>
	/// 入力のオプション（どの綴りを優先するかなど）
	/// </summary>
	public interface IInputCustom
	{
		BitFlag Customization { get; set; }

		/// <summary>
		/// flags のどれかのオプションが設定されているか
		/// </summary>
		bool IsSet(BitFlag flags);
	}
}
