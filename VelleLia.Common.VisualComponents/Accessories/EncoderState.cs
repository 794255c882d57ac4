/*
 * Names the integer encoder states a device reports, with Offline stored as -1.
 */
namespace VelleLia.Common.VisualComponents.Accessories
{
    public enum EncoderState
    {
        Offline = -1,
        Green = 0,
        FlashingGreen = 1,
        FlashingRed = 2,
        Red = 3,
    }
}
