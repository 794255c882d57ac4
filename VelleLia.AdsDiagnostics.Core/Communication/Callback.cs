/*
 * Declares a delegate type that takes no arguments and returns nothing.
 */
namespace VelleLia.AdsDiagnostics.Core.Communication
{
    public delegate void Callback();
}
