/*
 * Applies upgrade steps to a vehicle record: each step of the vehicle's upgrade table, from the
 * first up to the given count, adds its gain to the matching characteristic.
 */
namespace StaticData.Upgrades
{
    public static class UpgradesInfo
    {
        public static void ApplyAllUpgradesTower(vehicle v, int count)
        {
            v.attackspeed.Value += Sum(v, count, u => u.attack_speed.Value);
        }

        public static void ApplyAllUpgradesGun(vehicle v, int count)
        {
            v.damage.Value += Sum(v, count, u => u.damage.Value);
        }

        public static void ApplyAllUpgradesArmor(vehicle v, int count)
        {
            v.hardness.Value += Sum(v, count, u => u.armor.Value);
        }

        public static void ApplyAllUpgradesEngine(vehicle v, int count)
        {
            v.speed.Value += Sum(v, count, u => u.velocity.Value);
        }

        static int Sum(vehicle v, int count, System.Func<vehicle_upgrades, int> gain)
        {
            int sum = 0;
            foreach (var u in StaticDb.Instance.vehicle_upgrades.Values)
                if (u.table_id.Value == v.upgrade_table.Value && u.level.Value < count)
                    sum += gain(u);
            return sum;
        }
    }
}
