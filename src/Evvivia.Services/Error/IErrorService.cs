/*
 * Shows and hides the app's error popup. Callers may be on any thread.
 */
using System;

namespace Evvivia.Services.Error;

public interface IErrorService
{
    /// <summary>
    /// Shows the text and hides it again after the duration.
    /// </summary>
    void ShowError(string text, TimeSpan duration);

    /// <summary>
    /// Shows the text until HideError is called.
    /// </summary>
    void ShowError(string text);

    void HideError();
}
