/*
 * A result holder that also exposes OK and Cancel commands for binding.
 */
using System.Windows.Input;

namespace Evvivia.Themes.Dialogs.Interfaces;

public interface IHaveCommandsResult<T> : IHaveResult<T>
{
    ICommand? OkCommand { get; }
    ICommand? CancelCommand { get; }
}
