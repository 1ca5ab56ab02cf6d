/*
 * The default result holder. Its owner sets ResultCallback to receive the chosen MessageBoxResult.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Evvivia.Themes.Dialogs.Interfaces;

namespace Evvivia.Themes.Dialogs.Controls;

public class MessageBoxControlHaveResult : IHaveResult<MessageBoxResult>
{
    public Action<MessageBoxResult>? ResultCallback { get; set; }

    public ICommand OkCommand { get; }
    public ICommand CancelCommand { get; }
}
