/*
 * Choices for sorting quake and tsunami lists and for distance units. Where present, None = -1
 * stands for no choice, and the explicit values keep each member's integer fixed if members are
 * reordered.
 */
namespace OzQuake
{
    public enum SortByEnum
    {
        None = -1,
        Date = 0,
        Magnitude = 1,
        Distance = 2,
        Depth = 3,
        Views = 4,
    }

    public enum SortDirection
    {
        Ascending = 0,
        Descending = 1,
    }

    public enum TsunamiSortByEnum
    {
        None = -1,
        Date = 0,
        Distance = 1,
    }

    public enum UnitEnum
    {
        None = -1,
        Kilometers = 0,
        Miles = 1,
    }
}
