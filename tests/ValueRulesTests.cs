/*
 * Fixes PaserDataValueToBaseValue one cell at a time. bool takes only the words true and false, in
 * any case. real and float become float and accept exponents. int and uint become 16-bit short and
 * ushort, with their ranges checked. A third argument of true reads the cell as a signal's status,
 * Good as false and Bad as true. A cell that breaks its rule gives null. The assembly attribute
 * runs tests one at a time, because the test classes share the OMDoc instance.
 */
using OMBatch.Model;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace OMBatch.Tests
{
    /// <summary>
    /// PaserDataValueToBaseValue: how a CSV cell becomes the value that is forced.
    /// </summary>
    public class ValueRulesTests
    {
        /// <summary>
        /// xUnit builds the class anew for each test, so each test gets a fresh manager.
        /// </summary>
        private readonly OMBatchManager manager = new OMBatchManager();

        [Fact]
        public void BoolTakesOnlyTheWordsTrueAndFalse()
        {
            // TRUE in capitals is accepted, but 1 is not taken as a bool.
            Assert.Equal(true, manager.PaserDataValueToBaseValue("bool", "TRUE"));
            Assert.Equal(false, manager.PaserDataValueToBaseValue("bool", "false"));
            Assert.Null(manager.PaserDataValueToBaseValue("bool", "1"));
        }

        [Fact]
        public void RealIsGivenAPointThenCheckedStrictly()
        {
            // 5 without a point and 1e3 with an exponent both parse. A second point or letters
            // give null.
            Assert.Equal(5f, manager.PaserDataValueToBaseValue("real", "5"));
            Assert.Equal(1000f, manager.PaserDataValueToBaseValue("real", "1e3"));
            Assert.Equal(1e20f, manager.PaserDataValueToBaseValue("float", "1E+20"));
            Assert.Null(manager.PaserDataValueToBaseValue("real", "1.2.3"));
            Assert.Null(manager.PaserDataValueToBaseValue("real", "abc"));
        }

        [Fact]
        public void IntAndUintAreSixteenBit()
        {
            // -32768 fits a short but 32768 does not. 65535 fits a ushort, but 65536 and -1 do
            // not.
            Assert.Equal((short)-32768, manager.PaserDataValueToBaseValue("int", "-32768"));
            Assert.Null(manager.PaserDataValueToBaseValue("int", "32768"));
            Assert.Equal((ushort)65535, manager.PaserDataValueToBaseValue("uint", "65535"));
            Assert.Null(manager.PaserDataValueToBaseValue("uint", "65536"));
            Assert.Null(manager.PaserDataValueToBaseValue("ushort", "-1"));
        }

        [Fact]
        public void SignalStatusIsGoodOrBadAndItsValueFollowsThePlainType()
        {
            // With the status flag, Bad gives true and good in lower case gives false. true is not
            // a status word, so it gives null.
            Assert.Equal(true, manager.PaserDataValueToBaseValue("real_signal", "Bad", true));
            Assert.Equal(false, manager.PaserDataValueToBaseValue("int_signal", "good", true));
            Assert.Null(manager.PaserDataValueToBaseValue("bool_signal", "true", true));
            // Without the flag, a signal's value follows its plain type: real_signal as float, and
            // int_signal as short, so 70000 is out of range.
            Assert.Equal(2.5f, manager.PaserDataValueToBaseValue("real_signal", "2.5"));
            Assert.Null(manager.PaserDataValueToBaseValue("int_signal", "70000"));
            // device_signal with the flag set still gives the short 3 rather than a status.
            Assert.Equal((short)3, manager.PaserDataValueToBaseValue("device_signal", "3", true));
        }
    }
}
