/*
 * Static, process-wide slot for the authenticated user, plus an authentication event.
 */
using System;

public static class UserSession
{
    public static event Action OnUserAuthenticated;

    public static IAuthenticatedUser AuthenticatedUser { get; set; }
}
