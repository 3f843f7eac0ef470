/*
 * The namespace that the hangar's slot views name in a using directive.
 */
namespace Service
{
    public static class SlotPrices
    {
    }
}
