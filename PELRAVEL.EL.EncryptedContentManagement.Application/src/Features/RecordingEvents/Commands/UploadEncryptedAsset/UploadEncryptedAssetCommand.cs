/*
 * Carries one encrypted asset upload: the Reid and asset file name that locate the asset, the zip
 * stream, the MD5 transfer hash checked against that stream, and the key hash handed on to
 * SendAssetCommand for decryption. Its handler replies with an AssetDto.
 */
using MediatR;
using PELRAVEL.EL.EncryptedContentManagement.Application.Extensions;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Data;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.MediatR;
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Dtos.Assets;
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Specifications;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.Assets;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.Files;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.RecordingEvents;
using System.IO;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Features.RecordingEvents.Commands.UploadEncryptedAsset;

public class UploadEncryptedAssetCommand : ICommand<AssetDto>
{
    public UploadEncryptedAssetCommand(string reid, string assetName, Stream data, string transferHash, string keyHash)
    {
        Reid = reid;
        AssetName = assetName;
        Data = data;
        TransferHash = transferHash;
        KeyHash = keyHash;
    }

    public string Reid { get; private set; }
    public string AssetName { get; private set; }
    /// <summary>
    /// The handler hashes this stream, resets Position to zero and then stores it, so the stream
    /// must support seeking.
    /// </summary>
    public Stream Data { get; private set; }

    public string TransferHash { get; private set; }
    public string KeyHash { get; private set; }
}
