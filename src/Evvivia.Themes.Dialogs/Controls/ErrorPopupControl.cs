/*
 * An auto-hiding popup that holds an error text and a ShowError flag for its theme template to
 * bind. Showing, hiding and the timer all come from the base class.
 */
using System.Windows;
using Evvivia.Services.Dispatcher;

namespace Evvivia.Themes.Dialogs.Controls;

public class ErrorPopupControl : AutoDisappearPopupControl
{
    public static readonly DependencyProperty TextProperty = DependencyProperty.Register(nameof(Text), typeof(string),
        typeof(ErrorPopupControl));

    public static readonly DependencyProperty ShowErrorProperty = DependencyProperty.Register(
        nameof(ShowError), typeof(bool),
        typeof(ErrorPopupControl), new PropertyMetadata(default(bool)));

    public ErrorPopupControl(IDispatcherService dispatcherService) : base(dispatcherService)
    {
    }

    public string Text
    {
        get => (string)GetValue(TextProperty);
        set => SetValue(TextProperty, value);
    }

    public bool ShowError
    {
        get => (bool)GetValue(ShowErrorProperty);
        set => SetValue(ShowErrorProperty, value);
    }

    static ErrorPopupControl()
    {
        // Points the default style key at this type so WPF takes its template from the theme
        // dictionary rather than from Control.
        DefaultStyleKeyProperty.OverrideMetadata(typeof(ErrorPopupControl),
            new FrameworkPropertyMetadata(typeof(ErrorPopupControl)));
    }
}
