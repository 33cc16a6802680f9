/*
 * Call results: the response correlation id, plus typed data when returned.
 */
namespace PELRAVEL.EL.FirmwareService.Client.V2.Models.Responses;

public class Response<T> : Response
{
    public T Data { get; set; }
}

public class Response
{
    public string CorrelationId { get; set; }
}
