/*
 * Turns hardware readings, each keyed by kind, into a stable device ID. BuildDeviceId passes each
 * pair through NormalizeValue, which gives a canonical form per kind, or empty for blank, too
 * short, placeholder, all-zero or all-F values and unknown kinds. Surviving entries are sorted and
 * hashed, so the same set of components gives the same ID in any input order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace TeachDesktop.Core.Runtime
{
    /// <summary>
    /// Purpose: Normalizes hardware-only identity components used for stable device fingerprints.
    /// Boundary: Excludes client config, screen resolution, manual device IDs, and volatile runtime state from hardware identity.
    /// </summary>
    public static class HardwareDeviceIdentityPolicy
    {
        private static readonly HashSet<string> KnownPlaceholderValues = new HashSet<string>(StringComparer.Ordinal)
        {
            "To be filled by O.E.M.",
            "Default string",
            "None",
            "Not Specified",
            "No Asset Information",
            "Chassis Manufacture",
            "Base Board Manufacturer",
            "System Manufacturer",
            "System Product Name",
            "Standard",
            "Microsoft Corporation",
            "BOCHS",
            "VMware",
            "VMware Virtual Platform",
            "VirtualBox"
        };

        public static string NormalizeValue(string kind, string value)
        {
            if (string.IsNullOrWhiteSpace(value)) return string.Empty;

            var normalized = value.Trim().ToUpperInvariant();
            // Keeps only letters and digits, e.g. "00-1a-2B-3c-4D-5e" becomes "001A2B3C4D5E", 12
            // characters.
            var compact = new string(normalized.Where(char.IsLetterOrDigit).ToArray());
            // Drops values with fewer than 4 letters or digits, known placeholders in any case or
            // punctuation, and values made only of 0 or only of F.
            if (compact.Length < 4
                || KnownPlaceholderValues.Any(x => new string(x.ToUpperInvariant().Where(char.IsLetterOrDigit).ToArray()) == compact)
                || compact.All(x => x == '0')
                || compact.All(x => x == 'F'))
            {
                return string.Empty;
            }

            if (kind == "SmBiosUuid")
            {
                // Output is the lowercase hyphenated "D" form, so differently formatted readings
                // of one UUID match.
                if (!Guid.TryParse(normalized, out var guid)) return string.Empty;
                return guid.ToString("D");
            }

            if (kind == "MacAddress")
            {
                if (compact.Length != 12 || compact.Any(x => !Uri.IsHexDigit(x))) return string.Empty;
                var firstOctet = Convert.ToByte(compact.Substring(0, 2), 16);
                // Rejects addresses with the multicast (0x01) or locally administered (0x02) bit
                // set in the first octet, e.g. a first octet of 02 gives 0x02.
                if ((firstOctet & 0x03) != 0) return string.Empty;
                return compact;
            }

            if (kind == "CpuId" || kind == "BaseBoardSerial" || kind == "DiskSerial")
            {
                // These keep inner spaces and punctuation; they are only trimmed and uppercased.
                return normalized;
            }

            return string.Empty;
        }

        public static string BuildDeviceId(IEnumerable<KeyValuePair<string, string>> components)
        {
            var normalized = new SortedSet<string>(StringComparer.Ordinal);
            foreach (var component in components ?? Enumerable.Empty<KeyValuePair<string, string>>())
            {
                var value = NormalizeValue(component.Key, component.Value);
                if (value.Length == 0) continue;
                // The kind and length prefix keep entries distinct; the SortedSet orders them and
                // drops exact duplicates.
                normalized.Add($"{component.Key}:{value.Length}:{value}");
            }
            // Reached on null or empty input, or when every value normalizes to empty.
            if (normalized.Count == 0) throw new InvalidOperationException("hardware identity components are incomplete");

            using (var sha256 = SHA256.Create())
            {
                var bytes = sha256.ComputeHash(Encoding.UTF8.GetBytes($"teach-desktop-hardware-device-v2\n{string.Join("\n", normalized)}"));
                // Keeps the first 32 hex characters, 16 of the digest's 32 bytes.
                return "hw_v2_" + BitConverter.ToString(bytes).Replace("-", string.Empty).ToLowerInvariant().Substring(0, 32);
            }
        }
    }
}
