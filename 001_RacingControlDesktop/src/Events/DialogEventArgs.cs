/*
 * Carries the page of a dialog routed event; DialogHelper sends a null Page to dismiss.
 */
using System.Windows;
using System.Windows.Controls;

namespace RacingControl.Desktop.Events
{
    internal class DialogEventArgs : RoutedEventArgs
    {
        public DialogEventArgs(RoutedEvent routedEvent) : base(routedEvent)
        {

        }

        public Page Page { get; set; }
    }
}
