/*
 * Declares a delegate that receives one boolean result and returns nothing.
 */
namespace VelleLia.AdsDiagnostics.Core.Communication
{
    public delegate void ResultCallback(bool result);
}
