/*
 * Represents a dotted firmware version such as 1.2.3-beta: non-negative integer sections plus an
 * optional suffix that must start with '-' or '+'. Instances come from the Create factories, which
 * take numbers or parse a string, or from JSON through FirmwareVersionConverter and binary
 * deserialization, and all paths run the same non-negative and separator checks. Equality,
 * ordering, hashing and formatting all read SectionsOfVersion and Suffix, and the operators build
 * on Equals and CompareTo, with null treated as the lowest value.
 */
using Newtonsoft.Json;
using System;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using Validation;
using PELRAVEL.EL.FirmwareService.Domain.JsonConverters;

namespace PELRAVEL.EL.FirmwareService.Domain.Common
{
    [Serializable]
    [JsonConverter(typeof(FirmwareVersionConverter))]
    public sealed class FirmwareVersion : ICloneable, IComparable, IComparable<FirmwareVersion>, IEquatable<FirmwareVersion>
    {
        /// <summary>
        /// An empty suffix counts as no suffix; CompareTo relies on this to rank suffixed versions
        /// below plain ones.
        /// </summary>
        public bool HasSuffix
        {
            get { return !string.IsNullOrEmpty(Suffix); }
        }

        /// <summary>
        /// Major and minor come first, then any further sections; the parameterless constructor
        /// leaves it empty.
        /// </summary>
        public int[] SectionsOfVersion { get; private set; } = Array.Empty<int>();
        /// <summary>
        /// Never null, because SetSuffix only assigns checked non-null strings; Equals depends on
        /// this when it calls Suffix.Equals.
        /// </summary>
        public string Suffix { get; private set; } = string.Empty;

        private static readonly char[] SuffixSeparators = { '-', '+' };

        private FirmwareVersion(int major, int minor,
            int[] otherVersionSections = null,
            string suffix = null)
        {
            ValidateArguments(major, minor, otherVersionSections, suffix);
        }

        /// <summary>
        /// Reads the four named values and sends them through the numeric validation, so a stored
        /// null section array is rejected.
        /// </summary>
        private FirmwareVersion(SerializationInfo info, StreamingContext context)
        {
            var major = (int)info.GetValue("major", typeof(int));
            var minor = (int)info.GetValue("minor", typeof(int));
            var otherVersionSections = (int[])info.GetValue("otherVersionSections", typeof(int[]));
            var suffix = (string)info.GetValue("suffix", typeof(string));
            ValidateArguments(major, minor, otherVersionSections, suffix);
        }

        private void ValidateArguments(int major, int minor,
            int[] otherVersionSections, string suffix)
        {
            Requires.Range(major >= 0, nameof(major));
            Requires.Range(minor >= 0, nameof(minor));
            // Create passes an empty params array when no extra sections are given, so null
            // arrives only as an explicit argument or from deserialized data.
            if (otherVersionSections is null)
            {
                throw new ArgumentNullException(nameof(otherVersionSections));
            }

            Requires.ValidElements(otherVersionSections,
                i => i >= 0, nameof(otherVersionSections), "Value can't be less than 0");

            // Builds a new array with major and minor at 0 and 1, so Create(1, 2, 3) gives [1, 2,
            // 3] without sharing the caller's array.
            SectionsOfVersion = new int[2 + otherVersionSections.Length];
            SectionsOfVersion[0] = major;
            SectionsOfVersion[1] = minor;

            if (otherVersionSections is not null && otherVersionSections.Any())
                Array.Copy(otherVersionSections, 0,
                    SectionsOfVersion, 2, otherVersionSections.Length);

            if (suffix is not null)
            {
                SetSuffix(suffix);
            }
        }

        private FirmwareVersion(string version)
        {
            Requires.NotNullOrWhiteSpace(version, nameof(version));

            var versionWithoutSuffix = version;
            // The suffix is searched only after the last dot. For 1.2.3-beta the last dot is at 3
            // and '-' is at 5, giving 1.2.3 and -beta; a suffix that contains a dot is not split
            // off, and int.Parse then fails on it.
            var lastDotIndex = version.LastIndexOf('.');
            if (lastDotIndex > -1)
            {
                var suffixSeparatorIndex = version.IndexOfAny(SuffixSeparators, lastDotIndex);
                if (suffixSeparatorIndex > -1)
                {
                    versionWithoutSuffix = version.Substring(0, suffixSeparatorIndex);
                    var suffix = version.Substring(suffixSeparatorIndex);
                    SetSuffix(suffix);
                }
            }

            // NumberStyles.None accepts digits only, so signs, spaces or an empty section as in
            // 1..2 throw. Leading zeros are read, so 01.005 gives 1 and 5.
            var sections = versionWithoutSuffix.Split('.')
                .Select(x => int.Parse(x, NumberStyles.None, CultureInfo.InvariantCulture))
                .ToArray();
            Requires.ValidElements(sections,
                i => i >= 0, nameof(version), "Value can't be less than 0");
            // No minimum count is enforced, so "7" yields one section, while the numeric factories
            // always give at least two.
            SectionsOfVersion = sections;
        }

        public FirmwareVersion()
        {
        }

        /// <summary>
        /// ToArray copies the sections so a clone never shares its array with the source.
        /// </summary>
        private FirmwareVersion(FirmwareVersion version)
        {
            SectionsOfVersion = version.SectionsOfVersion.ToArray();
            Suffix = version.Suffix;
        }

        public static FirmwareVersion Create(int major, int minor, params int[] otherVersionSections)
        {
            return new FirmwareVersion(major, minor, otherVersionSections);
        }

        public static FirmwareVersion Create(string suffixWithSeparator, int major, int minor, params int[] otherVersionSections)
        {
            return new FirmwareVersion(major, minor, otherVersionSections, suffixWithSeparator);
        }

        public static FirmwareVersion Create(string version)
        {
            return new FirmwareVersion(version);
        }

        private void SetSuffix(string suffix)
        {
            Requires.NotNull(suffix, nameof(suffix));
            // A non-empty suffix needs a leading '+' or '-', and the separator stays in Suffix, so
            // formatting appends it as is.
            if (suffix.Length > 0)
            {
                var separator = suffix.First();
                Requires.Argument(SuffixSeparators.Contains(separator), nameof(suffix),
                    "Invalid suffix separator, allowed: + or -");
                Suffix = suffix;
            }
        }

        public object Clone()
        {
            return new FirmwareVersion(this);
        }

        public int CompareTo(object obj)
        {
            // Null ranks below any version; any other non-FirmwareVersion type is rejected as an
            // invalid argument.
            if (obj is null)
            {
                return 1;
            }
            Requires.Argument(obj is FirmwareVersion, nameof(obj), "Argument is not in valid type");
            return CompareTo((FirmwareVersion)obj);
        }

        public int CompareTo(FirmwareVersion value)
        {
            if (ReferenceEquals(value, this))
            { return 0; }
            if (value is null)
            { return 1; }

            // Compares the shared leading sections numerically, so 1.10 is above 1.9, and the
            // first differing section decides.
            for (int i = 0; i < Math.Min(value.SectionsOfVersion.Length, this.SectionsOfVersion.Length); i++)
            {
                var compare = SectionsOfVersion[i].CompareTo(value.SectionsOfVersion[i]);
                if (compare != 0)
                {
                    return compare;
                };
            }

            // With equal prefixes the longer version is greater, so 1.2.0 is above 1.2, and
            // suffixes are then ignored.
            var sectionsCompare = SectionsOfVersion.Length.CompareTo(value.SectionsOfVersion.Length);

            if (sectionsCompare == 0)
            {
                // At equal length a suffix lowers a version, so 1.2.3-beta is below 1.2.3; two
                // suffixes compare as culture-invariant text.
                if (HasSuffix && value.HasSuffix)
                {
                    return string.Compare(Suffix, value.Suffix, StringComparison.InvariantCulture);
                }
                if (HasSuffix)
                {
                    return -1;
                }
                else if (value.HasSuffix)
                {
                    return 1;
                }
                else return 0;
            }

            return sectionsCompare;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as FirmwareVersion);
        }

        public bool Equals(FirmwareVersion obj)
        {
            return ReferenceEquals(obj, this) ||
                (obj is not null && SectionsOfVersion.SequenceEqual(obj.SectionsOfVersion)
            && Suffix.Equals(obj.Suffix, StringComparison.InvariantCulture));
        }

        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }

        public override string ToString()
        {
            const int VersionSectionsLengthForFirmware = 7;
            const int ReleaseVersionSectionsLastIndex = 3;

            // Exactly seven sections get fixed widths, so [1,2,3,4,5,6,7] prints as
            // 01.02.03.04.005.006.007, which the string parser reads back to the same numbers.
            if (SectionsOfVersion.Length == VersionSectionsLengthForFirmware)
            {
                var builder = new StringBuilder();
                for (int i = 0; i <= ReleaseVersionSectionsLastIndex; i++)
                {
                    builder.Append(SectionsOfVersion[i].ToString("D2")).Append('.');
                }

                for (int i = ReleaseVersionSectionsLastIndex + 1; i < VersionSectionsLengthForFirmware; i++)
                {
                    builder.Append(SectionsOfVersion[i].ToString("D3"));
                    if (i < VersionSectionsLengthForFirmware - 1)
                    {
                        builder.Append('.');
                    }
                }

                builder.Append(Suffix);
                return builder.ToString();
            }

            return string.Join(".", SectionsOfVersion) + Suffix;
        }

        public static bool operator ==(FirmwareVersion v1, FirmwareVersion v2)
        {
            // Null equals only null; otherwise Equals compares sections and suffix.
            if (v2 is null)
            {
                return v1 is null;
            }
            return ReferenceEquals(v2, v1) || v2.Equals(v1);
        }

        public static bool operator !=(FirmwareVersion v1, FirmwareVersion v2)
        {
            return !(v1 == v2);
        }

        public static bool operator <(FirmwareVersion v1, FirmwareVersion v2)
        {
            // Null is below every non-null version but not below another null.
            if (v1 is null)
            {
                return v2 is not null;
            }
            return v1.CompareTo(v2) < 0;
        }

        public static bool operator <=(FirmwareVersion v1, FirmwareVersion v2)
        {
            if (v1 is null)
            {
                return true;
            }
            return v1.CompareTo(v2) <= 0;
        }

        public static bool operator >(FirmwareVersion v1, FirmwareVersion v2)
        {
            // Swapping the operands lets > and >= reuse the null rules of < and <=.
            return v2 < v1;
        }

        public static bool operator >=(FirmwareVersion v1, FirmwareVersion v2)
        {
            return v2 <= v1;
        }
    }
}
