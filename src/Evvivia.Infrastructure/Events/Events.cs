/*
 * Application-wide messages: tray balloons, keyboard shortcuts, shutdown and window navigation.
 */
using Evvivia.Models.Enums;
using Evvivia.Models.Models;
using Prism.Events;

namespace Evvivia.Infrastructure.Events;

/// <summary>
/// Subscribers get the message text and the tray icon to show in the balloon.
/// </summary>
public class ShowBalloonTipEvent : PubSubEvent<BalloonNotification>
{
}

/// <summary>
/// The payload names which shortcut action to run.
/// </summary>
public class ExecuteKeyboardShortcutEvent : PubSubEvent<KeyboardShortcutType>
{
}

public class ShutdownApplicationEvent : PubSubEvent
{
}

public class NavigateToMainContentEvent : PubSubEvent
{
}

public class NavigateToSettingsEvent : PubSubEvent
{
}

public class NavigateToLoginEvent : PubSubEvent
{
}

public class NavigateToPreviousWindowEvent : PubSubEvent
{
}

/// <summary>
/// The payload tells which updater content to show; MandatoryUpdate is its only value.
/// </summary>
public class NavigateToUpdaterEvent : PubSubEvent<ContentTypeEnum>
{
}
