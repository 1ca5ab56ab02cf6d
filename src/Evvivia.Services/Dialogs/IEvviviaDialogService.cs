/*
 * Message boxes shown inside the app's popup region. Each task completes with the button the user
 * chose. Callers may be on any thread.
 */
using System.Threading.Tasks;
using System.Windows;

namespace Evvivia.Services.Dialogs;

public interface IEvviviaDialogService
{
    Task<MessageBoxResult> ShowErrorMessageBox(string text);
    Task<MessageBoxResult> ShowInfoMessageBox(string text);
    Task<MessageBoxResult> ShowQuestionMessageBox(string text, MessageBoxButton button);
}
