/*
 * Checks how hardware components become a device id. Each component kind is normalized by its own
 * rule, and an unusable value normalizes to an empty string. BuildDeviceId must give one id per
 * device however the values are spelled, ordered or repeated. It must throw when no usable
 * component is left or the list is null.
 */
using System;
using System.Collections.Generic;
using TeachDesktop.Core.Runtime;
using Xunit;

namespace TeachDesktop.Tests.Core
{
    public class HardwareDeviceIdentityPolicyTests
    {
        private static KeyValuePair<string, string> Component(string kind, string value)
        {
            return new KeyValuePair<string, string>(kind, value);
        }

        /// <summary>
        /// Worked cases: the UUID loses its braces and is lowercased, and the MAC loses its dashes
        /// and is uppercased to 00163E123456. The CPU id is trimmed and uppercased. The MACs
        /// starting 01 and 02, the five-byte MAC, the listed placeholder and short or all-zero or
        /// all-F values, and the Hostname kind all give empty.
        /// </summary>
        [Theory]
        [InlineData("SmBiosUuid", "{4C4C4544-0042-3510-8052-B4C04F4E3732}", "4c4c4544-0042-3510-8052-b4c04f4e3732")]
        [InlineData("SmBiosUuid", "not-a-uuid-value", "")]
        [InlineData("MacAddress", "00-16-3e-12-34-56", "00163E123456")]
        [InlineData("MacAddress", "01:00:5E:00:00:01", "")]
        [InlineData("MacAddress", "02:42:AC:11:00:02", "")]
        [InlineData("MacAddress", "00:16:3E:12:34", "")]
        [InlineData("CpuId", " bfebfbff 000906ea ", "BFEBFBFF 000906EA")]
        [InlineData("DiskSerial", "abc", "")]
        [InlineData("DiskSerial", "0000-0000", "")]
        [InlineData("CpuId", "FFFFFFFFFFFF", "")]
        [InlineData("BaseBoardSerial", "To be filled by O.E.M.", "")]
        [InlineData("DiskSerial", "vmware", "")]
        [InlineData("Hostname", "DESKTOP-0042", "")]
        public void NormalizeValueAppliesTheRuleOfEachKind(string kind, string value, string expected)
        {
            Assert.Equal(expected, HardwareDeviceIdentityPolicy.NormalizeValue(kind, value));
        }

        [Fact]
        public void OneDeviceGetsOneIdWhateverTheSpellingOrderAndRepeats()
        {
            var id = HardwareDeviceIdentityPolicy.BuildDeviceId(new[]
            {
                Component("SmBiosUuid", "{4C4C4544-0042-3510-8052-B4C04F4E3732}"),
                Component("MacAddress", "00:16:3E:12:34:56")
            });

            var same = HardwareDeviceIdentityPolicy.BuildDeviceId(new[]
            {
                Component("MacAddress", "00-16-3E-12-34-56"),
                Component("SmBiosUuid", "4c4c4544-0042-3510-8052-b4c04f4e3732"),
                Component("MacAddress", "00:16:3e:12:34:56"),
                Component("BaseBoardSerial", "Default string")
            });

            // The second list spells the UUID and MAC differently, repeats the MAC and adds a
            // placeholder board serial, yet gives the same id: hw_v2_ followed by 32 lowercase hex
            // digits.
            Assert.Equal(id, same);
            Assert.Matches("^hw_v2_[0-9a-f]{32}$", id);
            // Leaving out the UUID changes the id, so every usable component takes part in it.
            Assert.NotEqual(id, HardwareDeviceIdentityPolicy.BuildDeviceId(new[] { Component("MacAddress", "00:16:3E:12:34:56") }));
        }

        [Fact]
        public void NoUsableComponentThrows()
        {
            // Both values normalize to empty by the cases above, so nothing remains to build an id
            // from.
            Assert.Throws<InvalidOperationException>(() => HardwareDeviceIdentityPolicy.BuildDeviceId(new[]
            {
                Component("BaseBoardSerial", "To be filled by O.E.M."),
                Component("MacAddress", "02:42:AC:11:00:02")
            }));
            Assert.Throws<InvalidOperationException>(() => HardwareDeviceIdentityPolicy.BuildDeviceId(null));
        }
    }
}
