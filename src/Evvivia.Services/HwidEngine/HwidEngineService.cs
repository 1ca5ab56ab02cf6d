/*
 * Hardware id service; registered with the container but has no members yet.
 */
namespace Evvivia.Services.HwidEngine;

public interface IHwidEngineService
{
}

public class HwidEngineService : IHwidEngineService
{
}
