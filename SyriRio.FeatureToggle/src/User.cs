/*
 * Describes who a flag is evaluated for. It converts that description into either the user object
 * of the older LaunchDarkly.Client SDK or the Context of the newer LaunchDarkly.Sdk SDK. Instances
 * come only from the static factories because the constructor is private, and the flag clients use
 * the system-user factory, whose key is the agency id.
 */
using System;
using LD = LaunchDarkly.Client;
using LDSDK = LaunchDarkly.Sdk;
using s = System.Text;
using Newtonsoft.Json;

namespace SyriRio.FeatureToggle
{
    public class User
    {
        public int Id { get; protected set; }
        /// <summary>
        /// Set once in the constructor and used as the LaunchDarkly key in every conversion.
        /// </summary>
        public Guid Key { get; }
        public string FirstName { get; protected set; }
        public string LastName { get; protected set; }
        public Guid AgencyId { get; protected set; }
        public string EmailAddress { get; protected set; }
        public bool IsOpenLdap { get; protected set; }

        private User(Guid key)
        {
            Key = key;
        }

        public static User CreateSystemUser(Guid agencyId)
        {
            // The key and AgencyId are both agencyId, and Id is 0, so all system users of one
            // agency share a key.
            var user = new User(agencyId)
            {
                FirstName = "System",
                LastName = "User",
                AgencyId = agencyId,
                Id = 0,
                EmailAddress = "systemuser@records.example"
            };

            return user;
        }

        public static User CreateSystemUser(Guid agencyId, bool IsOpenLdap)
        {
            var user = CreateSystemUser(agencyId);
            // Only this overload sets IsOpenLdap; users from the other factories keep it false.
            user.IsOpenLdap = IsOpenLdap;
            return user;
        }

        public static User CreateAgencyUser(Guid key, Guid agencyId, string firstName, string lastName, string emailAddress, int userId = 0)
        {
            var user = new User(key)
            {
                FirstName = firstName,
                LastName = lastName,
                AgencyId = agencyId,
                EmailAddress = emailAddress,
                Id = userId
            };

            return user;
        }

        public LD.User ToLaunchDarklyUser()
        {
            // Id becomes the secondary key, and agencyId goes in as a custom string attribute.
            var ldUser = LD.User.WithKey(Key.ToString())
                .AndSecondaryKey(Id.ToString())
                .AndFirstName(FirstName)
                .AndLastName(LastName)
                .AndEmail(EmailAddress)

                .AndCustomAttribute("agencyId", AgencyId.ToString());
            return ldUser;
        }

        public LDSDK.Context ToLaunchDarklyContext()
        {
            // Id is not included in the context, unlike in ToLaunchDarklyUser.
            var context = LDSDK.Context.Builder(Key.ToString())
                .Set("firstName", FirstName)
                .Set("lastName", LastName)
                .Set("email", EmailAddress)

                .Set("agencyId", AgencyId.ToString()).Build();

            return context;
        }
        public LDSDK.Context ToLaunchDarklyContextWithIsOpenLdap()
        {
            // Same attributes as ToLaunchDarklyContext, plus a boolean isOpenLDAP.
            var context = LDSDK.Context.Builder(Key.ToString())
                .Set("firstName", FirstName)
                .Set("lastName", LastName)
                .Set("email", EmailAddress)

                .Set("agencyId", AgencyId.ToString()).Set("isOpenLDAP", IsOpenLdap).Build();

            return context;
        }

        

        /// <summary>
        /// Reuses ToLaunchDarklyUser and adds a boolean isOpenLDAP custom attribute.
        /// </summary>
        public LD.User ToLaunchDarklyUserWithIsOpenLdap()
        {
            var ldUser = ToLaunchDarklyUser();
            ldUser = ldUser.AndCustomAttribute("isOpenLDAP", IsOpenLdap);
            return ldUser;
        }
    }
}
