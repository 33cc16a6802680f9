/*
 * Chooses a deserializer by content type; only "application/json" is recognised, and it builds a
 * new JsonDeserializer directly instead of taking one from the container.
 */
using System;

using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Serialization;
using PELRAVEL.EL.EncryptedContentManagement.Serialization.Json;

namespace PELRAVEL.EL.EncryptedContentManagement.Serialization.Factories
{
    public class DeserializerFactory : IDeserializerFactory
    {
        public IDeserializer Create(string contentType)
        {
            // The match is exact and case-sensitive, so null, "Application/JSON" or
            // "application/json; charset=utf-8" all reach the throwing arm.
            return contentType switch
            {
                "application/json" => new JsonDeserializer(),
                _ => throw new InvalidOperationException($"Deserializer for content type: {contentType} is not registered.")
            };
        }
    }
}
