/*
 * Raises one bubbling routed event from an element so that an ancestor handling DialogEvent can
 * show or close a dialog: Show passes a page, Dismiss passes null.
 */
using System.Windows;
using System.Windows.Controls;

namespace RacingControl.Desktop.Events
{
    internal static class DialogHelper
    {

        /// <summary>
        /// Registered under the name "Navigate"; handlers attach through this field, not through
        /// the name.
        /// </summary>
        public static readonly RoutedEvent DialogEvent = EventManager.RegisterRoutedEvent("Navigate", RoutingStrategy.Bubble, typeof(DialogEventHandler), typeof(DialogHelper));

        public delegate void DialogEventHandler(object sender, DialogEventArgs e);

        public static void Dismiss(UIElement source)
        {
            RaiseDialogEvent(source, null);
        }

        public static void Show(UIElement source, Page page)
        {
            RaiseDialogEvent(source, page);
        }

        private static void RaiseDialogEvent(UIElement source, Page page)
        {
            var args = new DialogEventArgs(DialogEvent) { Page = page };
            source.RaiseEvent(args);
        }

    }
}
