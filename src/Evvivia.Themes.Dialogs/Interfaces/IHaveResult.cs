/*
 * Carries the callback through which a dialog reports its result.
 */
using System;

namespace Evvivia.Themes.Dialogs.Interfaces;

public interface IHaveResult<T>
{
    Action<T>? ResultCallback { get; set; }
}
