/*
 * Failures the authorization service reports: an API refusal carrying the API's message, and an
 * OpenVPN credentials file that could not be written.
 */
using System;

namespace Evvivia.Infrastructure.Exceptions;

public class InvalidApiResponseException : Exception
{
    public InvalidApiResponseException(string message) : base(message)
    {
    }
}

public class OpenVpnCredentialsFileException : Exception
{
    public OpenVpnCredentialsFileException(string message, Exception innerException) : base(message, innerException)
    {
    }
}
