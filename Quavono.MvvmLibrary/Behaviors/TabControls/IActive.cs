/*
 * Contract for objects that can be activated, given the triggering sender.
 */
using System.Windows;

namespace Quavono.MvvmLibrary.Behaviors.TabControls
{
    public interface IActive
    {
        void Activate(object sender);
    }
}
