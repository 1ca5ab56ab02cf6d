/*
 * Base for templated dialogs. It focuses the first focusable element once loaded, and it turns
 * Enter into Ok and Escape or Cancel into Cancel, which subclasses override to close with a
 * result.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Evvivia.Themes.Dialogs.Interfaces;

namespace Evvivia.Themes.Dialogs.Controls;

public abstract class BaseDialogControl : Control, IFocusable
{
    protected BaseDialogControl()
    {
        Loaded += OnLoaded;
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        SetFocus();
    }

    public void SetFocus()
    {
        this.MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
    }

    /// <summary>
    /// The preview handler runs before any child control sees the key, so a focused button never
    /// gets Enter or Escape.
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
