/*
 * The state that the Discord helper shows, sent to it as JSON over the pipe.
 */
using System;

namespace PWDiscordShared
{
    public class DiscordState
    {
        /// <summary>
        /// What the player does, e.g. "In a game (SEK)".
        /// </summary>
        public string Details { get; set; }
        /// <summary>
        /// The detail line, e.g. the map's name; null when there is none.
        /// </summary>
        public string? State { get; set; }
        /// <summary>
        /// The game's start, from which the helper shows the time elapsed.
        /// </summary>
        public DateTime Start { get; set; }
    }
}
