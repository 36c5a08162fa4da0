/*
 * Names the four HTTP request methods as a plain enum.
 */
using System.Net.Http;

namespace ElriLin
{
/// <summary>
/// With no explicit values, GET is 0 and the default.
/// </summary>
public enum HttpVerb { 
    GET,
    POST,
    PUT,
    DELETE
}
}
