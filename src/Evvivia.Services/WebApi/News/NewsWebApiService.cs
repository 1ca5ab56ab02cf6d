/*
 * News web API service; registered with the container but has no members yet.
 */
namespace Evvivia.Services.WebApi.News;

public interface INewsWebApiService
{
}

public class NewsWebApiService : INewsWebApiService
{
}
