// Plain stand-in for the product's web API (sign-in, server list), serving data from the data file beside it.
using Evvivia.Stubs.VpnApi;

VpnApiServer.Create(args).Run();
