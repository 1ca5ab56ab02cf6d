/*
 * Files web API service; registered with the container but has no members yet.
 */
namespace Evvivia.Services.WebApi.Files;

public interface IFilesWebApiService
{
}

public class FilesWebApiService : IFilesWebApiService
{
}
