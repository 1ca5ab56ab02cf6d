/*
 * Command-line arguments the client passes to itself.
 */
namespace Evvivia.Constants;

public static class ApplicationArguments
{
    /// <summary>
    /// Marks a start made by the app's own restart, which skips the single-instance check.
    /// </summary>
    public const string Restart = "--restart";
}
