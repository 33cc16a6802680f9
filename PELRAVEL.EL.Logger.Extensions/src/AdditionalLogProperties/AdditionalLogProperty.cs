/*
 * Immutable name/value pair for one log property; AddIfEmpty tells the Serilog enricher whether to
 * write it when the value is null or empty.
 */
namespace PELRAVEL.EL.Logger.Extensions.AdditionalLogProperties;

internal class AdditionalLogProperty
{
    internal AdditionalLogProperty(string name, string value, bool addIfEmpty = true)
    {
        Name = name;
        Value = value;
        AddIfEmpty = addIfEmpty;
    }

    internal bool AddIfEmpty { get; }
    internal string Name { get; }
    internal string Value { get; }
}
