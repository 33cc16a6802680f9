/*
 * Accepts a multipart upload of an encrypted asset for one recording event and returns the stored
 * asset's id and status. The uploaded file's stream, a name derived from its file name, and the
 * transfer and key hash strings are packed into an UploadEncryptedAssetCommand. The command is
 * sent through the mediator, and the result is mapped to AssetResponse. Callers must pass
 * certificate authentication, and the header attributes document the tenant, reid and serial
 * number headers for Swagger.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using PELRAVEL.EL.EncryptedContentManagement.Application.Features.RecordingEvents.Commands.UploadEncryptedAsset;
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Dtos.Assets;
using PELRAVEL.EL.EncryptedContentManagement.WebAPI.Models.Requests;
using PELRAVEL.EL.EncryptedContentManagement.WebAPI.Models.Responses;
using PELRAVEL.EL.EncryptedContentManagement.WebAPI.Swagger.Atrributes;
using PELRAVEL.EL.ServiceCore.Attributes;
using PELRAVEL.EL.ServiceCore.Models;

namespace PELRAVEL.EL.EncryptedContentManagement.WebAPI.Controllers;

[HeaderAttribute("X-WG-Tenant-Id", isRequired: true)]
[HeaderAttribute("X-WG-Reid")]
[HeaderAttribute("X-WG-Device-SN")]
[Authorize(AuthenticationSchemes = "Certificate")]
[Route("api/ecm/recording-events")]
public class AssetsController : BaseController
{
    /// <summary>
    /// 128 * 1024 * 1024 = 134,217,728 bytes (128 MiB); both the whole-request limit and the
    /// multipart body limit use it, so larger uploads are rejected before the action runs.
    /// </summary>
    private const int _requestSizeLimitInBytes = 128 * 1024 * 1024;

    [HttpPost("{reid}/assets/upload-encrypted")]
    [RequestSizeLimit(_requestSizeLimitInBytes)]
    [RequestFormLimits(MultipartBodyLengthLimit = _requestSizeLimitInBytes)]
    [SwaggerResponse(StatusCodes.Status200OK, typeof(AssetResponse))]
    [SwaggerResponse(StatusCodes.Status404NotFound, typeof(ErrorResponse))]
    public async Task<ActionResult<AssetDto>> UploadEncryptedAsset([FromRoute] string reid, [FromForm] UploadEncryptedAssetRequest request)
    {
        // When no file is posted, Data is null and a null stream goes into the command; the using
        // keeps the stream open until the awaited handler finishes.
        using var dataStream = request.Data?.OpenReadStream();

        // String.Replace strips every ".zip" occurrence, not just a suffix: "clip.zip" gives
        // "clip", and "a.zip.zip" gives "a"; with no file the name is null.
        string metadataFileName = request.Data?.FileName?.Replace(".zip", string.Empty);

        var command = new UploadEncryptedAssetCommand(reid, metadataFileName, dataStream, request.TransferHash, request.KeyHash);

        var returnResult = await Mediator.Send(command);

        var response = Mapper.Map<AssetResponse>(returnResult);

        return Ok(response);
    }
}
