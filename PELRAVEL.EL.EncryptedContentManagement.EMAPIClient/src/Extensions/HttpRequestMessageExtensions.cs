/*
 * Adds a helper that serializes any object to JSON with Newtonsoft and sets it as a request body
 * tagged application/json.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Newtonsoft.Json;

namespace PELRAVEL.EL.EncryptedContentManagement.EMAPIClient.Extensions;

public static class HttpRequestMessageExtensions
{
    public static void AddJsonBody<T>(this HttpRequestMessage httpRequest, T body)
    {
        var serializeObject = JsonConvert.SerializeObject(body);
        // The JSON is encoded as UTF-8 bytes, and the content type is set by hand because
        // ByteArrayContent has none of its own.
        var content = new ByteArrayContent(Encoding.UTF8.GetBytes(serializeObject));
        content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
        httpRequest.Content = content;
    }
}
