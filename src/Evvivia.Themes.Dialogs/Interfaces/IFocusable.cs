/*
 * Lets a dialog host move keyboard focus into a dialog on demand.
 */
namespace Evvivia.Themes.Dialogs.Interfaces;

public interface IFocusable
{
    void SetFocus();
}
