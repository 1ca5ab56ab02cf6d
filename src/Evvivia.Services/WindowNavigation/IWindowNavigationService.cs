/*
 * Switches between the client's top-level windows; the app project implements it.
 */
namespace Evvivia.Services.WindowNavigation;

public interface IWindowNavigationService
{
    void NavigateToLoginWindow();
    void NavigateToMainWindow();
    void NavigateToUpdaterWindow();
}
