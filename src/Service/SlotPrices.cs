/*
 * The set types the reception server sells slots as (static table set_type); the hangar's slot
 * views ask for a slot by the set type's name.
 */
namespace Service
{
    public static class SlotPrices
    {
        public const int VehicleSlotSetType = 1;
    }
}
