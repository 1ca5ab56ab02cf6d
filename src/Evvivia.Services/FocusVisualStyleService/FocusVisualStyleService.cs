/*
 * Focus visual style service; the app registers an instance with the container, and it has no
 * members yet.
 */
namespace Evvivia.Services.FocusVisualStyleService;

public class FocusVisualStyleService
{
}
