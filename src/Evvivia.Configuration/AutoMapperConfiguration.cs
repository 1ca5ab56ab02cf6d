/*
 * Builds the object mapper the container hands out. The services read the API's JSON straight into
 * their models, so no maps are configured.
 */
using AutoMapper;

namespace Evvivia.Configuration;

public static class AutoMapperConfiguration
{
    public static IMapper CreateMapper() => new MapperConfiguration(_ => { }).CreateMapper();
}
