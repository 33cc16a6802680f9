/*
 * Carries an asset's identifier and its status, using the domain's status enum.
 */
using PELRAVEL.EL.EncryptedContentManagement.Domain.Enums;

using System;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Models.Dtos.Assets
{
    public class AssetDto
    {
        public Guid Id { get; set; }
        public AssetStatusType AssetStatusType { get; set; }
    }
}
