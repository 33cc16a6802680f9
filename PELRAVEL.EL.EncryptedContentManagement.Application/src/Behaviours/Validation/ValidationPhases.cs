/*
 * Declares the validation phase names and collects them by reflection into the list that
 * ValidationBehaviour runs through.
 */
using System.Linq;
using System.Reflection;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Behaviours.Validation;

public static class ValidationPhases
{
    public const string Default = nameof(Default);
    public const string Authorization = nameof(Authorization);
    public const string ResourceAvailability = nameof(ResourceAvailability);
    public const string Data = nameof(Data);

    private static string[] _values;
    public static string[] Values => _values ??= GetValues();

    /// <summary>
    /// Only public fields are read, so the private cache is excluded and any new public const
    /// becomes another phase.
    /// </summary>
    private static string[] GetValues() =>
        typeof(ValidationPhases)
            .GetFields()
            .Select(p => (string)p.GetValue(null))
            .ToArray();
}
