/*
 * Describes one officer in a configuration: id, display name and name parts, supervisor flag,
 * badge id, a password string and untyped preferences.
 */
using System;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Models.Responses
{
    public class ConfigurationOfficersResponse
    {
        public Guid Guid { get; set; }
        public string Name { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public bool IsSupervisor { get; set; }
        public string Password { get; set; }
        public string BadgeId { get; set; }
        public object Preferences { get; set; }
    }
}
