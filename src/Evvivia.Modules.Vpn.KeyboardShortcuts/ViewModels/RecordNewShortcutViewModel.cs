/*
 * Drives the record-shortcut pop-up. OK saves the recorded keys and Cancel discards them, each
 * through the recorder service and then by ending the dialog. Reset clears the keys and leaves the
 * dialog open.
 */
using System;
using System.Windows.Input;
using Evvivia.Services.KeyboardShortcutsRecorder;
using Evvivia.Themes.Dialogs.Interfaces;
using Prism.Commands;
using Prism.Mvvm;

namespace Evvivia.Modules.Vpn.KeyboardShortcuts.ViewModels
{
    public class RecordNewShortcutViewModel : BindableBase, IHaveResult<object>
    {
        public IKeyboardShortcutsRecorderService KeyboardShortcutsRecorderService { get; }

        public ICommand OkCommand { get; }
        public ICommand CancelCommand { get; }
        public ICommand ResetCommand { get; }

        public Action<object?> ResultCallback { get; set; }

        public RecordNewShortcutViewModel(IKeyboardShortcutsRecorderService keyboardShortcutsRecorderService)
        {
            KeyboardShortcutsRecorderService = keyboardShortcutsRecorderService;

            // OK stays disabled until the recorder reports a full shortcut. ObservesProperty
            // re-checks CanSave whenever IsShortcutFull raises a change notification.
            OkCommand = new DelegateCommand(Save, CanSave).ObservesProperty(() => KeyboardShortcutsRecorderService.IsShortcutFull);
            CancelCommand = new DelegateCommand(Cancel);
            ResetCommand = new DelegateCommand(Reset);
        }

        private bool CanSave()
        {
            return KeyboardShortcutsRecorderService.IsShortcutFull;
        }


        private void Save()
        {
            KeyboardShortcutsRecorderService.SaveShortcut();
            CompleteInteraction();
        }

        private void Cancel()
        {
            KeyboardShortcutsRecorderService.DiscardShortcut();
            CompleteInteraction();
        }

        private void Reset()
        {
            KeyboardShortcutsRecorderService.ResetRecordedKeys();
        }


        /// <summary>
        /// Both outcomes return null, so the caller learns nothing from the result itself, because
        /// the save or discard has already been passed to the recorder service. ResultCallback must
        /// be set before OK or Cancel runs.
        /// </summary>
        private void CompleteInteraction()
        {
            ResultCallback.Invoke(null);
        }
    }
}
