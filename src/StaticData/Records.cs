/*
 * Records of the static game data, one class per table of Data/static.json. Every column is a
 * Field, which knows whether it was given and reads as its value.
 */
namespace StaticData
{
    /// <summary>
    /// A column value that remembers whether it was ever assigned. Setting Value marks it as given,
    /// even when the value is 0 or an empty string.
    /// </summary>
    public class Field<T>
    {
        T m_value;

        /// <summary>
        /// True until the first set of Value; nothing turns it back on.
        /// </summary>
        public bool IsNull { get; private set; } = true;

        public T Value
        {
            get { return m_value; }
            set { m_value = value; IsNull = false; }
        }

        /// <summary>
        /// Lets a field be used directly as its value. An unassigned field yields its stored
        /// default, for example 0 for an int, and a null field reference yields default(T).
        /// </summary>
        public static implicit operator T(Field<T> field)
        {
            return field == null ? default(T) : field.m_value;
        }

        public override string ToString()
        {
            // An unassigned column prints as an empty string rather than as its default.
            return IsNull ? string.Empty : m_value.ToString();
        }
    }

    public class vehicle
    {
        public Field<int> id = new Field<int>();
        public Field<string> name = new Field<string>();
        public Field<int> level = new Field<int>();
        public Field<int> damage = new Field<int>();
        public Field<int> attackspeed = new Field<int>();
        public Field<int> hardness = new Field<int>();
        public Field<int> speed = new Field<int>();
        /// <summary>
        /// Matched against vehicle_upgrades.table_id to find this vehicle's upgrade steps, as
        /// Rc.Update does.
        /// </summary>
        public Field<int> upgrade_table = new Field<int>();
        public Field<int> gold_price = new Field<int>();
        public Field<int> money_price = new Field<int>();
    }

    /// <summary>A vehicle the player owns, with the level of each of its four upgrades.</summary>
    public class item
    {
        /// <summary>
        /// Rc.Apply fills these from the server's item rows; StaticDb holds no table of this type.
        /// </summary>
        public Field<int> id = new Field<int>();
        public Field<int> vehicle_id = new Field<int>();
        /// <summary>
        /// Each upgrade_* column holds the level of that upgrade as the server reported it.
        /// </summary>
        public Field<int> upgrade_armor = new Field<int>();
        public Field<int> upgrade_gun = new Field<int>();
        public Field<int> upgrade_tower = new Field<int>();
        public Field<int> upgrade_engine = new Field<int>();
    }

    public class levelup
    {
        public Field<int> id = new Field<int>();
        public Field<int> xp = new Field<int>();
        public Field<string> name = new Field<string>();
    }

    public class text
    {
        public Field<int> id = new Field<int>();
        public Field<string> key = new Field<string>();
        public Field<string> ru = new Field<string>();
        public Field<string> en = new Field<string>();
        public Field<string> pl = new Field<string>();
    }

    public class vehicle_group
    {
        public Field<int> id = new Field<int>();
        public Field<int> low_level = new Field<int>();
        public Field<int> high_level = new Field<int>();
    }

    public class set_type
    {
        public Field<int> id = new Field<int>();
        public Field<string> name = new Field<string>();
    }

    /// <summary>One step of an upgrade table: what it adds, what it costs and how long it takes.</summary>
    public class vehicle_upgrades
    {
        public Field<int> id = new Field<int>();
        public Field<int> table_id = new Field<int>();
        /// <summary>
        /// UpgradeManager orders a table's steps by this column, so a step's index is its rank, not
        /// its level value.
        /// </summary>
        public Field<int> level = new Field<int>();
        /// <summary>
        /// A time in seconds. Rc.Update compares it with the elapsed whole seconds of a running
        /// upgrade.
        /// </summary>
        public Field<int> required_time = new Field<int>();
        public Field<int> price_coins = new Field<int>();
        public Field<int> price_money = new Field<int>();
        public Field<int> armor = new Field<int>();
        public Field<int> damage = new Field<int>();
        public Field<int> attack_speed = new Field<int>();
        public Field<int> velocity = new Field<int>();
    }

    public class gift
    {
        /// <summary>
        /// Rc.Gifts lists every record of this table.
        /// </summary>
        public Field<int> id = new Field<int>();
        public Field<string> type = new Field<string>();
        public Field<string> name = new Field<string>();
        public Field<string> description = new Field<string>();
    }
}
