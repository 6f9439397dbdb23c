/*
 * Wraps a PowerOrbAttributes record that MoneyOrb puts into inventory.
 */
namespace FunGame
{
	public class PowerOrb
	{
		public SharedContent.PowerOrbAttributes Attributes;

		public PowerOrb(SharedContent.PowerOrbAttributes attributes)
		{
			this.Attributes = attributes;
		}
	}
}
