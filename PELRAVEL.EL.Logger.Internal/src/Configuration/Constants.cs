/*
 * Defines a public byte-size limit constant for the logger configuration.
 */
namespace PELRAVEL.EL.Logger.Internal.Configuration;

public static class Constants
{
    public const long KibanaMaxSizeInBytes = 838860;
}
