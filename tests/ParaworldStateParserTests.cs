/*
 * Checks ParaworldStateParser with a factory that has no mod, through to the Discord state: type
 * names whose case is ignored, the optional detail line, and the rejection of bad input.
 */
using System;
using ParaworldData;
using Xunit;

namespace PWClient.Tests
{
    public class ParaworldStateParserTests
    {
        /// <summary>
        /// With no mod, Details has no suffix, e.g. "In a game".
        /// </summary>
        private readonly ParaworldStateParser _parser = new ParaworldStateParser(new ParaworldStateFactory(null));
        private readonly DateTime _start = new DateTime(2026, 12, 18, 4, 0, 0, DateTimeKind.Utc);

        [Fact]
        public void ReadsTheTypeIgnoringCaseAndTheDetailLine()
        {
            var ingame = _parser.ParseState(new[] { "iNgAmE", "Castle Hill" }).CreateDiscordState(_start);
            Assert.Equal(("In a game", "Castle Hill", _start), (ingame.Details, ingame.State, ingame.Start));

            var menu = _parser.ParseState(new[] { "Menu" });
            // A single line leaves State null.
            Assert.Equal((StateType.Menu, null), (menu.Type, menu.CreateDiscordState(_start).State));
            Assert.Equal("In a lobby", _parser.ParseState(new[] { "lobby" }).CreateDiscordState(_start).Details);
        }

        [Fact]
        public void RejectsNoLinesAndUnknownTypes()
        {
            Assert.Throws<FormatException>(() => _parser.ParseState(new string[0]));
            Assert.Throws<FormatException>(() => _parser.ParseState(new[] { "Paused", "Castle Hill" }));
            // Enum.Parse would take "1" as the value of Menu, but the check against the names
            // rejects it first.
            Assert.Throws<FormatException>(() => _parser.ParseState(new[] { "1" }));
        }
    }
}
