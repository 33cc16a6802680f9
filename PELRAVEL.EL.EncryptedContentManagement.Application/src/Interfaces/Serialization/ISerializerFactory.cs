/*
 * Chooses a serializer according to a content type string; the counterpart of
 * IDeserializerFactory.
 */
namespace PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Serialization
{
    public interface ISerializerFactory
    {
        ISerializer Create(string contentType);
    }
}
