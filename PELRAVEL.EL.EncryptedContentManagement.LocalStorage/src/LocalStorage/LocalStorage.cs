/*
 * Stores, reads, encrypts and deletes files on the local file system, with each FileEntity's Id
 * used directly as its file path. SaveAsync joins the folder and file name into that path and
 * hands off to CreateAsync, which creates the directory, replaces any existing file and copies the
 * entity's stream in. EncryptAsync reads the current bytes through GetByIdAsync, builds a
 * two-entry zip, and writes it back to the same path through CreateAsync. Read, write and delete
 * errors are logged and rethrown as storage-specific exceptions, while the specification-based
 * queries and UpdateAsync throw NotImplementedException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using PELRAVEL.EL.EncryptedContentManagement.Application.Exceptions;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Context;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Cryptography;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Data;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.FileCompression;
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Cryptography;
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Mappings;
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Specifications;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Enums;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.Files;
using PELRAVEL.EL.EncryptedContentManagement.Persistence.File.Exceptions;
using Microsoft.Extensions.Logging;

namespace PELRAVEL.EL.EncryptedContentManagement.LocalStorage;

public class LocalStorage : IFileRepository
{
    private readonly ILogger _logger;
    private readonly IElKeyRepository _elKeys;
    private readonly IRequestContext _requestContext;
    private readonly IEncryptor _encryptor;
    private readonly IDecryptor _decryptor;
    private readonly IRandomGenerator _randomGenerator;
    private readonly IZipFactory _zipFactory;

    public LocalStorage(
        ILogger<LocalStorage> logger,
        IElKeyRepository elKeys,
        IRequestContext requestContext,
        IEncryptor encryptor,
        IDecryptor decryptor,
        IRandomGenerator randomGenerator,
        IZipFactory zipFactory)
    {
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        _elKeys = elKeys ?? throw new ArgumentNullException(nameof(elKeys));
        _requestContext = requestContext ?? throw new ArgumentNullException(nameof(requestContext));
        _encryptor = encryptor ?? throw new ArgumentNullException(nameof(encryptor));
        _decryptor = decryptor ?? throw new ArgumentNullException(nameof(decryptor));
        _randomGenerator = randomGenerator ?? throw new ArgumentNullException(nameof(randomGenerator));
        _zipFactory = zipFactory ?? throw new ArgumentNullException(nameof(zipFactory));
    }

    public Task<FileEntity> SaveAsync(UploadFileOptions options)
    {
        // Path.Join adds a separator only when one is missing, so folder "a/b" or "a/b/" with file
        // "c.txt" both give "a/b/c.txt".
        return CreateAsync(new FileEntity { Id = Path.Join(options.FolderPath, options.FileName), Data = options.Data });
    }

    /// <summary>
    /// Replaces the stored file with a zip of "randPassword.crypt" (a fresh passphrase RSA-encrypted
    /// with the public key of the agency's EL key whose hash is keyHash) and
    /// "{Metadata.FileName}.crypt" (the data AES-encrypted with that passphrase).
    /// </summary>
    public async Task EncryptAsync(FileEntity file, string keyHash)
    {
        // The lookup is limited to active keys of the current request's agency, so a hash from
        // another agency fails here before any file is read or written.
        var elKey = await _elKeys.FirstOrDefaultAsync(new ElKeySpecification(ElKeyStatus.Active)
                        .WithAgencyId(_requestContext.AgencyId)
                        .WithKeyHash(keyHash))
                    ?? throw new ApplicationSecurityException($"ElKey not found for key hash {keyHash}", HttpStatusCode.NotFound);

        // The stored public key is itself AES-encrypted and has to be decrypted before it can be
        // used for RSA.
        var elPublicKey = await _decryptor.DecryptWithAesAsync(elKey.EncryptedPublicKey);
        var passphrase = _randomGenerator.GenerateBase64String();

        // The whole file is read into memory first, so the file can be overwritten below.
        using var data = (await GetByIdAsync(file.Id)).Data;
        using var keyEntry = new ZipEntry("randPassword.crypt", await _encryptor.EncryptWithRsaAsync(elPublicKey, passphrase));
        using var dataEntry = new ZipEntry($"{file.Metadata.FileName}.crypt", await _encryptor.EncryptWithAesAsync(passphrase, data));
        // Using declarations are disposed in reverse order when the method ends, so the archive
        // and both entries stay open until CreateAsync has finished copying the archive.
        await using var archive = await _zipFactory.CreateAsync(keyEntry, dataEntry);

        // The zip replaces the plain file at the same Id, so a later GetByIdAsync on this Id
        // returns the archive rather than the original data.
        await CreateAsync(new FileEntity { Id = file.Id, Data = archive });
    }

    public async Task DeleteAsync(FileEntity file)
    {
        var filePath = file.Id;
        
        _logger.LogInformation("Deleting the file. File path: {FilePath}", file.Id);
        
        // A missing file is logged and the method returns without throwing, so a second delete of
        // the same file only logs again.
        if (!File.Exists(filePath))
        {
            _logger.LogError("File path: {FilePath} not found.", file.Id);
            return;
        }
        
        try
        {
            // Any exception from File.Delete inside the task surfaces at this await, where the
            // catch below wraps it in DeleteFileFromStorageException.
            await Task.Factory.StartNew(() =>
            {
                // Delete the file
                File.Delete(filePath);
            });
            _logger.LogInformation("File deleted successfully. File path: {FilePath}", file.Id);
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Failed to delete file. File path: {FilePath}", file.Id);
            throw new DeleteFileFromStorageException("Failed to delete file from local storage", e);
        }
    }

    public async Task<FileEntity> GetByIdAsync(string filePath)
    {
        _logger.LogInformation("Reading the file. File path: {FilePath}", filePath);

        // A missing file gives null instead of an exception, so callers must check the result
        // before using Data.
        if (!File.Exists(filePath))
        {
            _logger.LogInformation("File not found. File path: {FilePath}", filePath);
            return null;
        }

        try
        {
            // The whole file is loaded into memory, and a MemoryStream built from a byte array
            // starts at position 0, so the caller can copy it straight away and is responsible for
            // disposing it.
            var stream = new MemoryStream(await File.ReadAllBytesAsync(filePath));
            
            var result = new FileEntity
            {
                Id = filePath,
                Data = stream
            };
            
            _logger.LogInformation("File read successfully. File path: {FilePath}", filePath);
            
            return result;
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Failed to read file. File Path: {filePath}", filePath);
            throw new GetFileFromStorageException("Failed getting file from local storage", e);
        }
    }

    public async Task<FileEntity> CreateAsync(FileEntity file)
    {
        try
        {
            var filePath = file.Id;
            // For an Id with no directory part this is an empty string, and
            // Directory.CreateDirectory then throws, which ends up as a FilePersistenceException.
            var directoryPath = Path.GetDirectoryName(filePath);
            
            _logger.LogInformation("File is uploading. File Path: {filePath}", filePath);

            if (!Directory.Exists(directoryPath))
            {
                _logger.LogInformation("Creating directory {Directory}", directoryPath);
                Directory.CreateDirectory(directoryPath);
            }
            
            if (System.IO.File.Exists(filePath))
            {
                _logger.LogInformation("File already exists. Overwriting file: " + file.Id);
                // The old file is removed before the new stream is opened, so if the copy fails
                // the previous contents are already gone.
                System.IO.File.Delete(filePath);
            }

            await using var fileStream = new FileStream(filePath, FileMode.Create);
            // Copying starts at the stream's current position, so a Data stream that was already
            // read to its end produces an empty file.
            await file.Data.CopyToAsync(fileStream);
            
            _logger.LogInformation("File uploaded successfully. File Path: {filePath}", filePath);
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Failed to upload file. File Path: {filePath}", file.Id);
            throw new FilePersistenceException("Failed to upload file to the local storage", e);
        }

        // The same entity is returned, with its Data stream now positioned at the end.
        return file;
    }

    /// <summary>
    /// None of the query methods or UpdateAsync are supported by local storage; each throws for any
    /// input.
    /// </summary>
    public Task<bool> AnyAsync(ISpecification<FileEntity> specification)
    {
        throw new NotImplementedException();
    }

    public Task<FileEntity> UpdateAsync(FileEntity entity)
    {
        throw new NotImplementedException();
    }

    public Task<FileEntity> FirstOrDefaultAsync(ISpecification<FileEntity> specification)
    {
        throw new NotImplementedException();
    }

    public Task<FileEntity> SingleOrDefaultAsync(ISpecification<FileEntity> specification)
    {
        throw new NotImplementedException();
    }

    public Task<FileEntity> SingleAsync(ISpecification<FileEntity> specification)
    {
        throw new NotImplementedException();
    }

    public Task<IEnumerable<FileEntity>> GetAllAsync(ISpecification<FileEntity> specification)
    {
        throw new NotImplementedException();
    }

    public Task<FileEntity> FirstAsync(ISpecification<FileEntity> specification)
    {
        throw new NotImplementedException();
    }
}
