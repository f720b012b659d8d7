/*
 * Exception type with the three usual constructors, each passing its arguments on to Exception.
 */
using System;

public class FacebookException : Exception
{
    public FacebookException()
    {
    }

    public FacebookException(string message)
        : base(message)
    {
    }

    public FacebookException(string message, Exception inner)
        : base(message, inner)
    {
    }
}
