/*
 * Declares an empty sealed class that OptionalMod uses as a field type.
 */
namespace Optional
{
    public sealed class Extra
    {
    }
}
