/*
 * Wraps a string-keyed item bag and exposes typed views of known keys: agency id, correlation id,
 * device serial number and Reid. A bag passed to the constructor is kept by reference, not copied,
 * so changes made to it elsewhere and AddItem calls show through Items.
 */
using System;
using System.Collections.Generic;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Context;

namespace PELRAVEL.DM.EncryptedContentManagement.Context
{
    internal class RequestContext : IRequestContext
    {
        private Guid _agencyId;
        private readonly Dictionary<string, object> _items;
        public RequestContext()
        {
            _items = new Dictionary<string, object>();
        }
        public RequestContext(Dictionary<string,object> items)
        {
            _items = items ?? throw new ArgumentNullException(nameof(items));
        }
        public Guid AgencyId
        {
            get
            {
                // Parsed on first read and cached in _agencyId; without an AgencyId item the
                // result stays Guid.Empty, and text that is not a Guid makes Guid.Parse throw
                // FormatException.
                if (_agencyId == Guid.Empty && _items.TryGetValue("AgencyId", out var agencyIdAsObject))
                {
                    _agencyId = Guid.Parse(agencyIdAsObject.ToString());
                }
                return _agencyId;
            }
        }

        public string CorrelationId
        {
            get
            {
                // Yields null when the key is missing or its value is not a string, as do the next
                // two properties.
                return _items.GetValueOrDefault("corID") as string;
            }
        }

        public string DeviceSerialNumber
        {
            get
            {
                return _items.GetValueOrDefault("SerialNumber") as string;
            }
        }

        public string Reid
        {
            get
            {
                return _items.GetValueOrDefault("Reid") as string;
            }
        }

        public IReadOnlyDictionary<string, object> Items
        {
            get
            {
                return _items;
            }
        }

        public void AddItem(string key,object value)
        {
            // Dictionary.Add throws ArgumentException on a duplicate key.
            _items.Add(key,value);
        }

    }
}
