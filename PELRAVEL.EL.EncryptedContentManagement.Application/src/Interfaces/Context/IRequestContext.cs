/*
 * Per-request values exposed read-only; AddItem is the only member that puts extra values into
 * Items.
 */
using System;
using System.Collections.Generic;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Context
{
    public interface IRequestContext
    {
        Guid AgencyId { get; }

        string CorrelationId { get; }

        string DeviceSerialNumber { get; }

        string Reid { get; }

        IReadOnlyDictionary<string, object> Items { get; }

        void AddItem(string key, object value);
    }
}
