/*
 * Picks a data template per item: an empty string gets AddTemplate, and anything else, including
 * null or non-string items, gets ColorTemplate; an unset template comes back as null.
 */
using System.Windows;
using System.Windows.Controls;

namespace RacingControl.Desktop.Selectors
{
    class ColorPresetTemplateSelector : DataTemplateSelector
    {
        public DataTemplate? ColorTemplate { get; set; }

        public DataTemplate? AddTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var colorItem = item as string;
            if (colorItem != null && colorItem.Equals(""))
            {
                return AddTemplate!;
            }
            return ColorTemplate!;
        }
    }
}
