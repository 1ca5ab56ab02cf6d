/*
 * User settings that are saved as soon as one of them is set.
 */
using System.Configuration;
using System.Runtime.CompilerServices;

namespace Evvivia.Services.Settings;

public abstract class SavedSettingsBase : ApplicationSettingsBase
{
    protected void SetAndSave(object value, [CallerMemberName] string propertyName = null)
    {
        this[propertyName] = value;
        Save();
    }
}
