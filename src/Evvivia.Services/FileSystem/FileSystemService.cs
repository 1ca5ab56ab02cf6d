/*
 * File system service; registered with the container but has no members yet.
 */
namespace Evvivia.Services.FileSystem;

public interface IFileSystemService
{
}

public class FileSystemService : IFileSystemService
{
}
