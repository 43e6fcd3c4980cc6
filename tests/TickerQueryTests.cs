/*
 * Checks TickerQuery.equals: reads match on ticker, mode and operation, and on the date unless
 * both come from the macro; writes match on the value to store.
 */
using RalriLia;
using Xunit;

namespace Tests
{
    public class TickerQueryTests
    {
        private static TickerQuery Read(string ticker, string date, int mode, bool dateInMacro)
        {
            // Argument order is ticker, mode (or the value to write), date, operation, then
            // whether the date came from the macro.
            return new TickerQuery(ticker, mode, date, TickerQuery.get_value_op_option, dateInMacro);
        }

        [Fact]
        public void EqualQueriesShareTickerDirectionDateAndModeOrStoredValue()
        {
            var read = Read("AAA", "2024-01-02T00:00:00", 1, false);
            Assert.True(read.equals(Read("AAA", "2024-01-02T00:00:00", 1, false)));
            Assert.False(read.equals(Read("BBB", "2024-01-02T00:00:00", 1, false)));
            Assert.False(read.equals(Read("AAA", "2024-01-02T00:00:00", 2, false)));
            // Same ticker, number and date, but a write is never equal to a read.
            Assert.False(read.equals(new TickerQuery("AAA", 1, "2024-01-02T00:00:00", TickerQuery.set_value_op_option, false)));

            // Differing dates match only when both come from the macro ("-").
            Assert.False(read.equals(Read("AAA", "2024-01-03T00:00:00", 1, false)));
            // Only one side comes from the macro, so the differing dates still make them unequal.
            Assert.False(read.equals(Read("AAA", "2024-01-03T00:00:00", 1, true)));
            Assert.True(Read("AAA", "2024-01-02T00:00:00", 1, true).equals(Read("AAA", "2024-01-03T00:00:00", 1, true)));
            // Equal dates but a differing macro flag make the queries unequal.
            Assert.False(read.equals(Read("AAA", "2024-01-02T00:00:00", 1, true)));

            // Writes compare the value to store.
            var write = new TickerQuery("AAA", 5.5, "2024-01-02T00:00:00", TickerQuery.set_value_op_option, false);
            Assert.True(write.equals(new TickerQuery("AAA", 5.5, "2024-01-02T00:00:00", TickerQuery.set_value_op_option, false)));
            // 6 against 5.5 makes the writes unequal.
            Assert.False(write.equals(new TickerQuery("AAA", 6, "2024-01-02T00:00:00", TickerQuery.set_value_op_option, false)));
        }
    }
}
