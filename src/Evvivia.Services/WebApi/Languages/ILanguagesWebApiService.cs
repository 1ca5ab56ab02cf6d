/*
 * The culture names the web API offers translations for.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Evvivia.Services.WebApi.Languages;

public interface ILanguagesWebApiService
{
    Task<List<string>> GetLanguages();
}
