/*
 * Records new keys for one keyboard shortcut while the record dialog is open. The dialog binds the
 * recorded keys and enables saving once the shortcut is full.
 */
using System.ComponentModel;
using Evvivia.Models.Enums;

namespace Evvivia.Services.KeyboardShortcutsRecorder;

public interface IKeyboardShortcutsRecorderService : INotifyPropertyChanged
{
    /// <summary>
    /// The shortcut being recorded, or null when nothing is being recorded.
    /// </summary>
    KeyboardShortcutType? RecordingType { get; }

    ModifierKeyCodes RecordedModifiers { get; }
    VirtualKeyCodes RecordedKey { get; }

    /// <summary>
    /// True once at least one modifier and one other key are recorded.
    /// </summary>
    bool IsShortcutFull { get; }

    /// <summary>
    /// Starts recording for the type, with no keys yet.
    /// </summary>
    void RecordNewShortcut(KeyboardShortcutType type);

    /// <summary>
    /// Saves the recorded keys for the type being recorded and stops recording.
    /// </summary>
    void SaveShortcut();

    /// <summary>
    /// Stops recording and drops the recorded keys.
    /// </summary>
    void DiscardShortcut();

    /// <summary>
    /// Drops the recorded keys and keeps recording.
    /// </summary>
    void ResetRecordedKeys();
}
