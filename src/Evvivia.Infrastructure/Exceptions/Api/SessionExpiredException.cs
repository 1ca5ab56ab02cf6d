/*
 * The saved session's expiry has passed, so the user signs in again.
 */
using System;

namespace Evvivia.Infrastructure.Exceptions.Api;

public class SessionExpiredException : Exception
{
    public SessionExpiredException(string message) : base(message)
    {
    }
}
