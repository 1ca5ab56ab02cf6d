/*
 * Gives user-control dialogs the same Enter and Escape handling and load-time focus as the
 * templated base, but lets a subclass choose the element that takes focus.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Evvivia.Themes.Dialogs.Interfaces;

namespace Evvivia.Themes.Dialogs.Controls;

public abstract class BaseDialogUserControl : UserControl, IFocusable
{
    protected BaseDialogUserControl()
    {
        Loaded += OnLoaded;
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        SetFocus();
    }

    /// <summary>
    /// Return null to fall back to the first element in tab order.
    /// </summary>
    protected abstract FrameworkElement? GetFocusableElement();

    public void SetFocus()
    {
        var focusable = GetFocusableElement();

        if (focusable == null)
        {
            this.MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
        }
        else
        {
            focusable.Focus();
        }
    }

    /// <summary>
    /// This tunneling handler takes Enter and Escape before a focused child control sees them; all
    /// other keys pass through untouched.
    /// </summary>
    protected override void OnPreviewKeyDown(KeyEventArgs e)
    {
        switch (e.Key)
        {
            case Key.Enter:
                Ok();
                e.Handled = true;
                break;
            case Key.Escape:
            case Key.Cancel:
                Cancel();
                e.Handled = true;
                break;
        }

        base.OnPreviewKeyDown(e);
    }

    protected virtual void Cancel()
    {
    }

    protected virtual void Ok()
    {
    }
}
