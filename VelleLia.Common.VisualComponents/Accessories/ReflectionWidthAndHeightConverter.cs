/*
 * Declares an internal class with no members and no behavior.
 */
namespace VelleLia.Common.VisualComponents.Accessories
{
    internal class ReflectionWidthAndHeightConverter
    {
    }
}
