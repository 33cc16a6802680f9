/*
 * Identifies one asset by its id and carries the key hash that SendAssetCommandHandler passes to
 * the random key decryptor; handling it returns no value, only Unit.
 */
using System;
using MediatR;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.MediatR;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Features.RecordingEvents.Commands.SendAsset;

public class SendAssetCommand : ICommand<Unit>
{
    public SendAssetCommand(Guid assetId, string keyHash)
    {
        AssetId = assetId;
        KeyHash = keyHash;
    }

    public Guid AssetId { get; private set; }

    public string KeyHash { get; private set; }
}
