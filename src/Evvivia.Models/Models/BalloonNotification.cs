/*
 * The text and icon of one tray balloon, published with ShowBalloonTipEvent.
 */
using Hardcodet.Wpf.TaskbarNotification;

namespace Evvivia.Models.Models;

public record BalloonNotification(string Message, BalloonIcon Icon);
