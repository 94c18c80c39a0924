/*
 * Turns a bool into 1 for true and 0 for false.
 */
namespace track.domain.Helpers;

public static class Conversions
{
    public static int BoolToInt(bool value)
    {
        return value ? 1 : 0;
    }
}
