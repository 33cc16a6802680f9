/*
 * ELK stack settings: a target URL, environment and application names, and optional Idm
 * credentials; enabled by default.
 */
namespace PELRAVEL.EL.Logger.Internal.Settings;

public class ElkStack
{
    public bool Enabled { get; set; } = true;

    public string? Url { get; set; }

    public string? Environment { get; set; }
    
    public string? Application { get; set; }
    
    public Idm? Idm { get; set; }
}
