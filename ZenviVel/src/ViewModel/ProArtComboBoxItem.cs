/*
 * Pairs an arbitrary value with the display text for a list item.
 */
namespace ZenviVel.ViewModel
{
    public class ProArtComboBoxItem
    {
        public object Value { get; set; } = null;

        public string Text { get; set; } = string.Empty;
    }
}
