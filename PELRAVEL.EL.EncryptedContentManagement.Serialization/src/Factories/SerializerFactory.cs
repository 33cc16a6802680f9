/*
 * Chooses a serializer by content type; only "application/json" is recognised, and it builds a new
 * JsonSerializer directly instead of taking one from the container.
 */
using System;

using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Serialization;
using PELRAVEL.EL.EncryptedContentManagement.Serialization.Json;

namespace PELRAVEL.EL.EncryptedContentManagement.Serialization.Factories
{
    public class SerializerFactory : ISerializerFactory
    {
        public ISerializer Create(string contentType)
        {
            // The match is exact and case-sensitive, so null, "Application/JSON" or
            // "application/json; charset=utf-8" all reach the throwing arm.
            return contentType switch
            {
                "application/json" => new JsonSerializer(),
                _ => throw new InvalidOperationException($"Serializer for content type: {contentType} is not registered.")
            };
        }
    }
}
