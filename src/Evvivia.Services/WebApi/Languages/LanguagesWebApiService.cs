/*
 * Reads the offered culture names (such as "en-US") from the web API's languages list.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Evvivia.Services.Http;

namespace Evvivia.Services.WebApi.Languages;

public class LanguagesWebApiService : ILanguagesWebApiService
{
    private readonly IRequestService _requestService;

    public LanguagesWebApiService(IRequestService requestService)
    {
        _requestService = requestService;
    }

    public Task<List<string>> GetLanguages()
    {
        return _requestService.GetAsync<List<string>>("languages");
    }
}
