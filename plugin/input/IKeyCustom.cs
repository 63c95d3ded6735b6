/*
 * Binds names of reassignable keys to physical keys and reads them back.
 */
namespace com.garvilin.WeatherTyping.plugin.input
{
	/// <summary>
	/// キーの割り当て（名前 → 物理キー）
	/// </summary>
	public interface IKeyCustom
	{
		WTKeyCode GetMappedKey(string name);
		void SetMappedKey(string name, WTKeyCode key);
	}
}
