/*
 * News settings; registered with the container but have no members yet.
 */
namespace Evvivia.Services.Settings.News;

public interface INewsSettings
{
}

public class NewsSettings : INewsSettings
{
}
