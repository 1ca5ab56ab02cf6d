/*
 * Values shared by every window of the client, such as the title shown in window headers and
 * message boxes.
 */
namespace Evvivia.Services.CommonProperties;

public interface ICommonPropertiesService
{
    string Title { get; }
}
