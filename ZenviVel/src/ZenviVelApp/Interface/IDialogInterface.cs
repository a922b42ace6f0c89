/*
 * Shows dialogs: a message box returning a nullable choice, and an unlock prompt returning a
 * nullable bool array for the task and OSD locks.
 */
using System.Windows;

namespace ZenviVel.ZenviVelApp.Interface
{
    public interface IDialogInterface
    {
        bool? ShowMessageDialog(string title, string message, MessageBoxButton buttonType, string positiveText = "Ok", string negativeText = "No", string cancelText = "Cancel");
        bool?[] ShowRequestUnlockDialog(bool taskLock, bool osdLock);
    }
}
