/*
 * The latest client version and the address to download it.
 */
using System;

namespace Evvivia.Models.Interfaces;

public interface IAppConfigResponseModel
{
    string CurrentVersionDownloadUrl { get; }
    Version CurrentVersion { get; }
}
