/*
 * Repository for RecordingEvent entities; every read and staged write comes from BaseRepository,
 * and IRecordingEventRepository is the type it is offered under.
 */
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Data;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.RecordingEvents;

namespace PELRAVEL.EL.EncryptedContentManagement.Persistence.Database.Data.Repositories
{
    internal class RecordingEventRepository : BaseRepository<RecordingEvent>, IRecordingEventRepository
    {
        public RecordingEventRepository(EcmContext context) : base(context)
        {
        }
    }
}
