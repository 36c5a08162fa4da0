using System.Net.Http;

public enum HttpVerb { 
    GET,
    POST,
    PUT,
    DELETE
}
