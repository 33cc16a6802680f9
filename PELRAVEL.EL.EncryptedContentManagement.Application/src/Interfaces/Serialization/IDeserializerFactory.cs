/*
 * Chooses a deserializer according to a content type string.
 */
namespace PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Serialization
{
    public interface IDeserializerFactory
    {
        IDeserializer Create(string contentType);
    }
}
