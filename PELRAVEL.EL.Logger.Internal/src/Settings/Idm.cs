/*
 * Holds an Idm URL, client id and secret used by the ELK settings.
 */
namespace PELRAVEL.EL.Logger.Internal.Settings
{
    public class Idm
    {
        public string? Url { get; set; }

        public string? ClientId { get; set; }

        public string? Secret { get; set; }
    }
}
