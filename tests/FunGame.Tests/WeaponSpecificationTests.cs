/*
 * Builds weapon attributes by writing their private fields through reflection, then checks the
 * shop rows GetWeaponSpecifications produces against an equipped weapon.
 */
using System.Collections.Generic;
using System.Reflection;
using SharedContent;
using Xunit;

namespace FunGame.Tests
{
    public class WeaponSpecificationTests
    {
        static WeaponAttributes Weapon(ProjectileType type, int reloadTime, float damage, float energy)
        {
            // The value is held as object so that, if WeaponAttributes is a value type, SetValue
            // changes the same boxed copy that is cast back and returned.
            object w = new WeaponAttributes();
            void Set(string field, object value) =>
                typeof(WeaponAttributes).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(w, value);
            Set("projectileType", type);
            Set("reloadTime", reloadTime);
            Set("damageMultiplier", damage);
            Set("energyUse", energy);
            return (WeaponAttributes)w;
        }

        [Fact]
        public void GunShopRowsCompareAgainstTheEquippedWeapon()
        {
            var names = new List<string>(); var values = new List<float>(); var diffs = new List<int>();
            // Diffs are percent changes against the equipped weapon: damage 3 vs 2 gives 50; rate
            // of fire is 1000 / reload, 4 vs 2, giving 100; energy 2 vs 4 gives -50.
            Weapon(ProjectileType.Laser, 250, 3, 2).GetWeaponSpecifications(names, values, new List<int>(), diffs, new List<string>(), Weapon(ProjectileType.Laser, 500, 2, 4));
            Assert.Equal(new[] { "Damage: ", "Rate of Fire: ", "Energy Use: " }, names);
            Assert.Equal(new[] { 3f, 4f, 2f }, values);
            Assert.Equal(new[] { 50, 100, -50 }, diffs);

            names.Clear(); values.Clear(); diffs.Clear();
            // A Beam weapon gets no Rate of Fire row.
            Weapon(ProjectileType.Beam, 250, 3, 2).GetWeaponSpecifications(names, values, new List<int>(), diffs, new List<string>(), Weapon(ProjectileType.Laser, 500, 2, 4));
            Assert.Equal(new[] { "Damage: ", "Energy Use: " }, names);
        }
    }
}
