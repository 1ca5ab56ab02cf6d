// Part of a small stand-in for the Prism library, written from this program's callers.
using System;
using System.ComponentModel;
using System.Windows;

namespace Prism.Services.Dialogs;

/// <summary>Registered by PrismApplication; the callers only take it, they call nothing on it.</summary>
public interface IDialogService
{
}

public interface IDialogResult
{
}

public class DialogService : IDialogService
{
}

/// <summary>A window that can host dialog content.</summary>
public interface IDialogWindow
{
    object Content { get; set; }

    void Close();

    Window Owner { get; set; }

    void Show();

    bool? ShowDialog();

    object DataContext { get; set; }

    event RoutedEventHandler Loaded;

    event EventHandler Closed;

    event CancelEventHandler Closing;

    IDialogResult Result { get; set; }

    Style Style { get; set; }
}
