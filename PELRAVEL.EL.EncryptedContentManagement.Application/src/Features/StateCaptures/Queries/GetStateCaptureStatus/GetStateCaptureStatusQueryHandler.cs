/*
 * Answers a status-download query with a zip stream whose contents only the requesting device can
 * read. The handler loads the capture scoped to the caller's agency. It returns null when the
 * capture is missing, or when its status is not final and Force is not set. Otherwise it decrypts
 * the device's stored RSA public key and generates a random key. It RSA-encrypts that key,
 * AES-encrypts the JSON status with it, and zips both results together.
 */
using AutoMapper;
using MediatR;
using PELRAVEL.EL.EncryptedContentManagement.Application.Exceptions;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Context;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Cryptography;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Data;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.FileCompression;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.MediatR;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Serialization;
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Cryptography;
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Dtos.StateCaptures;
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Specifications;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Features.StateCaptures.Queries.GetStateCaptureStatus
{
    public class GetStateCaptureStatusQueryHandler : IRequestHandler<GetStateCaptureStatusQuery, Stream>
    {
        private readonly IUnitOfWork _data;
        private readonly ISerializerFactory _serializerFactory;
        private readonly IZipFactory _zipFactory;
        private readonly IMapper _mapper;
        private readonly IEncryptor _encryptor;
        private readonly IDecryptor _decryptor;
        private readonly IRandomGenerator _randomGenerator;
        private readonly IRequestContext _requestContext;
        private readonly ILogger<GetStateCaptureStatusQueryHandler> _logger;

        /// <summary>
        /// Every dependency is required, so a null argument throws ArgumentNullException when the
        /// handler is constructed rather than failing later inside Handle.
        /// </summary>
        public GetStateCaptureStatusQueryHandler(IUnitOfWork data, ISerializerFactory serializerFactory,
            IZipFactory zipFactory, IEncryptor encryptor, IDecryptor decryptor, IMapper mapper,
            IRandomGenerator randomGenerator, IRequestContext requestContext, ILogger<GetStateCaptureStatusQueryHandler> logger)
        {
            _data = data ?? throw new ArgumentNullException(nameof(data));
            _serializerFactory = serializerFactory ?? throw new ArgumentNullException(nameof(serializerFactory));
            _zipFactory = zipFactory ?? throw new ArgumentNullException(nameof(zipFactory));
            _mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
            _randomGenerator = randomGenerator ?? throw new ArgumentNullException(nameof(randomGenerator));
            _requestContext = requestContext ?? throw new ArgumentNullException(nameof(requestContext));
            _encryptor = encryptor ?? throw new ArgumentNullException(nameof(encryptor));
            _decryptor = decryptor ?? throw new ArgumentNullException(nameof(decryptor));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        public async Task<Stream> Handle(GetStateCaptureStatusQuery request, CancellationToken cancellationToken)
        {
            // The scope tags every log message below with the capture id until the method returns.
            using var scope = _logger.BeginScope(new Dictionary<string, object>
            {
                { "StateCaptureId", request.StateCaptureId }
            });

            // The specification combines the agency id from the request context with the requested
            // id, so the lookup is scoped to the caller's agency.
            var specification = StateCaptureSpecification.New(_requestContext.AgencyId, request.StateCaptureId);

            var stateCapture = await _data.StateCaptures.SingleOrDefaultAsync(specification);

            if (stateCapture == null)
            {
                _logger.LogInformation("State capture not found");
                // Null is returned both here and in the not-final case below, so the caller
                // receives the same result for both outcomes.
                return null;
            }

            // With Force false, a capture whose status is not yet final aborts the download. With
            // Force true, the current status is returned whatever it is.
            if (request.Force == false && !stateCapture.HasFinalStatus())
            {
                _logger.LogInformation("Aborting state capture status download - status: {Status}", stateCapture.Status);
                return null;
            }

            _logger.LogInformation("Encrypting asset status response");

            var dvrKeySpecification = new DvrKeySpecification()
                .WithDeviceSerialNumber(request.DeviceSerialNumber);

            var dvrKey = await _data.DvrKeys.FirstAsync(dvrKeySpecification);

            // The device public key is stored AES-encrypted and has to be decrypted before it can
            // be used for RSA.
            var publicKey = await _decryptor.DecryptWithAesAsync(dvrKey.EncryptedPublicKey);

            // A fresh random key is made for each response. The payload is AES-encrypted with it,
            // and only its RSA-encrypted form goes into the zip, so the device needs its private
            // key to recover it.
            var randomKey = _randomGenerator.GenerateBase64String();

            await using var encryptedRandomKey = await _encryptor.EncryptWithRsaAsync(publicKey, randomKey);

            var dto = _mapper.Map<StateCaptureStatusDto>(stateCapture);

            // Wrapping the DTO in an anonymous object gives the JSON a top-level stateCapture
            // property.
            var stateCaptureStatus = await _serializerFactory.Create("application/json").SerializeAsync(new { stateCapture = dto });
            var encryptedStateCaptureStatus = await _encryptor.EncryptWithAesAsync(randomKey, stateCaptureStatus);

            // Colons in the capture's file name are replaced with underscores before the name
            // becomes part of the zip entry name.
            using var stateCaptureStatusZipEntry = new ZipEntry(Constants.ZipFileNames.EncryptedStatusJson(stateCapture.FileName.Replace(":", "_")), encryptedStateCaptureStatus);
            // The encrypted random key goes in a fixed-name entry beside the status entry, and the
            // receiver needs both entries to read the status.
            using var randomKeyZipEntry = new ZipEntry("randPassword.crypt", encryptedRandomKey);

            return await _zipFactory
                .CreateAsync(stateCaptureStatusZipEntry, randomKeyZipEntry);

        }
    }
}
