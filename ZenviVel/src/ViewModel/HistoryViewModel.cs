/*
 * Wraps a history record with a checked flag for binding. Both setters go through the base class,
 * so each raises a change notification only when the value actually differs.
 */
using ZenviVel.Models;

namespace ZenviVel.ViewModel
{
    public class HistoryViewModel : ViewModelBase
    {
        private bool _isChecked = false;
        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                SetValue(ref _isChecked, value);
            }
        }
        private HistoryModel _history = new HistoryModel();
        public HistoryModel History
        {
            get { return _history; }
            set
            {
                SetValue(ref _history, value);
            }
        }
    }
}
