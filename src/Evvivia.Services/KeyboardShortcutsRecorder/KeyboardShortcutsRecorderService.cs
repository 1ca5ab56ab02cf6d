/*
 * Records a shortcut from the keyboard listener. While a type is being recorded, each modifier key
 * that goes down adds its flag to RecordedModifiers and any other key becomes RecordedKey (a later
 * one replaces it). Every change of the recorded keys also raises IsShortcutFull, which the
 * dialog's OK command observes. Saving hands the keys to the shortcut manager.
 */
using Evvivia.Models.Enums;
using Evvivia.Services.KeyboardListener;
using Evvivia.Services.KeyboardShortcutsManager;
using Prism.Mvvm;

namespace Evvivia.Services.KeyboardShortcutsRecorder;

public class KeyboardShortcutsRecorderService : BindableBase, IKeyboardShortcutsRecorderService
{
    private readonly IKeyboardShortcutsManagerService _keyboardShortcutsManagerService;

    private KeyboardShortcutType? _recordingType;
    private ModifierKeyCodes _recordedModifiers;
    private VirtualKeyCodes _recordedKey;

    public KeyboardShortcutType? RecordingType
    {
        get => _recordingType;
        private set => SetProperty(ref _recordingType, value);
    }

    public ModifierKeyCodes RecordedModifiers
    {
        get => _recordedModifiers;
        private set
        {
            if (SetProperty(ref _recordedModifiers, value)) RaisePropertyChanged(nameof(IsShortcutFull));
        }
    }

    public VirtualKeyCodes RecordedKey
    {
        get => _recordedKey;
        private set
        {
            if (SetProperty(ref _recordedKey, value)) RaisePropertyChanged(nameof(IsShortcutFull));
        }
    }

    public bool IsShortcutFull => RecordedModifiers != ModifierKeyCodes.None && RecordedKey != VirtualKeyCodes.None;

    public KeyboardShortcutsRecorderService(IKeyboardListenerService keyboardListenerService,
        IKeyboardShortcutsManagerService keyboardShortcutsManagerService)
    {
        _keyboardShortcutsManagerService = keyboardShortcutsManagerService;

        keyboardListenerService.KeyDown += OnKeyDown;
    }

    public void RecordNewShortcut(KeyboardShortcutType type)
    {
        ResetRecordedKeys();
        RecordingType = type;
    }

    public void SaveShortcut()
    {
        if (RecordingType.HasValue)
        {
            _keyboardShortcutsManagerService.SaveKeyboardShortcut(RecordingType.Value, RecordedKey, RecordedModifiers);
        }

        RecordingType = null;
    }

    public void DiscardShortcut()
    {
        RecordingType = null;
        ResetRecordedKeys();
    }

    public void ResetRecordedKeys()
    {
        RecordedModifiers = ModifierKeyCodes.None;
        RecordedKey = VirtualKeyCodes.None;
    }

    private void OnKeyDown(VirtualKeyCodes key)
    {
        if (!RecordingType.HasValue) return;

        var modifier = ModifierKeyMapping.ToModifier(key);

        if (modifier != ModifierKeyCodes.None) RecordedModifiers |= modifier;
        else RecordedKey = key;
    }
}
