using System.Windows;
using System.Windows.Input;
using Evvivia.Themes.Dialogs.Interfaces;
using Prism.Commands;

namespace Evvivia.Themes.Dialogs.Controls;

public class MessageBoxControl : BaseDialogControl, IHaveResultObject<MessageBoxResult>
{
    public static readonly DependencyProperty CaptionProperty = DependencyProperty.Register(
        nameof(Caption), typeof(string), typeof(MessageBoxControl));

    public static readonly DependencyProperty MessageProperty = DependencyProperty.Register(nameof(Message),
        typeof(string), typeof(MessageBoxControl));

    public static readonly DependencyProperty MessageBoxButtonProperty = DependencyProperty.Register(
        nameof(MessageBoxButton), typeof(MessageBoxButton),
        typeof(MessageBoxControl));

    public static readonly DependencyProperty MessageBoxImageProperty = DependencyProperty.Register(nameof(MessageBoxImage),
        typeof(MessageBoxImage), typeof(MessageBoxControl));

    public static readonly DependencyProperty CloseCommandProperty = DependencyProperty.Register(nameof(CloseCommand),
        typeof(ICommand), typeof(MessageBoxControl));

    public string Caption
    {
        get => (string)GetValue(CaptionProperty);
        set => SetValue(CaptionProperty, value);
    }

    public string Message
    {
        get => (string)GetValue(MessageProperty);
        set => SetValue(MessageProperty, value);
    }

    public MessageBoxButton MessageBoxButton
    {
        get => (MessageBoxButton)GetValue(MessageBoxButtonProperty);
        set => SetValue(MessageBoxButtonProperty, value);
    }

    public MessageBoxImage MessageBoxImage
    {
        get => (MessageBoxImage)GetValue(MessageBoxImageProperty);
        set => SetValue(MessageBoxImageProperty, value);
    }

    public ICommand CloseCommand
    {
        get => (ICommand)GetValue(CloseCommandProperty);
        set => SetValue(CloseCommandProperty, value);
    }

    /// <summary>
    /// Null until ResolveHaveResult or SetHaveResult runs; the caller sets ResultCallback on it to
    /// learn the answer.
    /// </summary>
    public IHaveResult<MessageBoxResult> HaveResult { get; private set; }

    static MessageBoxControl()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(MessageBoxControl),
            new FrameworkPropertyMetadata(typeof(MessageBoxControl)));
    }

    public MessageBoxControl(string message, string caption, MessageBoxButton messageBoxButton,
        MessageBoxImage messageBoxImage)
    {
        Message = message;
        Caption = caption;
        MessageBoxButton = messageBoxButton;
        MessageBoxImage = messageBoxImage;

        // Prism's generic DelegateCommand needs a nullable type argument for value types; a null
        // parameter then leaves the dialog open.
        CloseCommand = new DelegateCommand<MessageBoxResult?>(Close);
    }

    private void Close(MessageBoxResult? messageBoxResult)
    {
        // Null results are ignored. Any value goes to the callback as it is, with no check here
        // against the current button set.
        if (messageBoxResult.HasValue) HaveResult.ResultCallback!(messageBoxResult.Value);
    }

    public void ResolveHaveResult()
    {
        HaveResult = new MessageBoxControlHaveResult();
    }

    public void SetHaveResult(IHaveResult<MessageBoxResult> haveResult)
    {
        HaveResult = haveResult;
    }

    protected override void Cancel()
    {
        // Escape picks the most negative answer each button set offers: OK for OK alone, Cancel
        // where there is one, and No for YesNo. Any other value does nothing.
        switch (MessageBoxButton)
        {
            case MessageBoxButton.OK:
                Close(MessageBoxResult.OK);
                break;
            case MessageBoxButton.OKCancel:
                Close(MessageBoxResult.Cancel);
                break;
            case MessageBoxButton.YesNoCancel:
                Close(MessageBoxResult.Cancel);
                break;
            case MessageBoxButton.YesNo:
                Close(MessageBoxResult.No);
                break;
        }
    }

    protected override void Ok()
    {
        // Enter picks the affirmative answer: OK for the OK sets and Yes for the Yes sets.
        // Example: YesNoCancel gives Yes on Enter and Cancel on Escape.
        switch (MessageBoxButton)
        {
            case MessageBoxButton.OK:
                Close(MessageBoxResult.OK);
                break;
            case MessageBoxButton.OKCancel:
                Close(MessageBoxResult.OK);
                break;
            case MessageBoxButton.YesNoCancel:
                Close(MessageBoxResult.Yes);
                break;
            case MessageBoxButton.YesNo:
                Close(MessageBoxResult.Yes);
                break;
        }
    }
}
