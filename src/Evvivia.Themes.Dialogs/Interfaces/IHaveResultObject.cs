/*
 * The dialog side, which owns a result holder that it creates itself or takes from the caller.
 */
namespace Evvivia.Themes.Dialogs.Interfaces;

public interface IHaveResultObject<T>
{
    IHaveResult<T>? HaveResult { get; }
    public void ResolveHaveResult();
    public void SetHaveResult(IHaveResult<T> haveResult);
}
