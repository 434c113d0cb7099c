/*
 * Exception types for a failed HTTP API call. The base type carries the status code, the raw
 * response body and the headers, and the generic subclass also holds a typed result.
 */
using System;
using System.Collections.Generic;

namespace Shared.Application.service_proxies;

#pragma warning disable 1591

public class ApiException : Exception
{
    public int StatusCode { get; }

    public string? Response { get; }

    public IReadOnlyDictionary<string, IEnumerable<string>> Headers { get; }

    /// <summary>
    /// The message adds the status and at most the first 512 characters of the response, or
    /// "(null)". Response itself keeps the full body.
    /// </summary>
    public ApiException(string message, int statusCode, string? response, IReadOnlyDictionary<string, IEnumerable<string>> headers, Exception? innerException)
        : base($"{message}\n\nStatus: {statusCode}\nResponse: \n{(response == null ? "(null)" : response.Substring(0, response.Length >= 512 ? 512 : response.Length))}", innerException)
    {
        StatusCode = statusCode;
        Response = response;
        Headers = headers;
    }

    /// <summary>
    /// The full response comes before the base text, which already holds the shortened copy inside
    /// the message.
    /// </summary>
    public override string ToString()
    {
        return $"HTTP Response: \n\n{Response}\n\n{base.ToString()}";
    }
}

public class ApiException<TResult> : ApiException
{
    public TResult Result { get; }

    public ApiException(string message, int statusCode, string? response, IReadOnlyDictionary<string, IEnumerable<string>> headers, TResult result, Exception? innerException)
        : base(message, statusCode, response, headers, innerException)
    {
        Result = result;
    }
}

#pragma warning restore 1591
