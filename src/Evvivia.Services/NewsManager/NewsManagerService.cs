/*
 * News manager service; registered with the container but has no members yet.
 */
namespace Evvivia.Services.NewsManager;

public interface INewsManagerService
{
}

public class NewsManagerService : INewsManagerService
{
}
