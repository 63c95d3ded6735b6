/*
 * Player holding a local player's string and miss state; its kind becomes PrePlayer only when
 * IMPlugin() is true.
 */
using com.garvilin.WeatherTyping.game;
namespace com.garvilin.WeatherTyping.model.player
{
 public class PlayerPrePlayer : Player
 {
  public PlayerPrePlayer()
   : base(
    )
  {
   if (VersionWeatherTyping.InstanceApp.IMPlugin())
   {
    Kind = Player.PlayerKind.PrePlayer;
   }
  }
  public override string GetKindName()
  {
   return "Local Player";
  }
 }
}
