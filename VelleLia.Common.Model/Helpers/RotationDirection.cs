/*
 * Lists rotation directions; CW, CCW and None take the implicit values 0, 1 and 2.
 */
namespace VelleLia.Common.Model.Helpers
{
    public enum RotationDirection
    {
        CW,
        CCW,
        None
    }
}
