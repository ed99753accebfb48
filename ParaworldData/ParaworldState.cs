/*
 * One state of the game: its type, the enabled mod and the detail line. CreateDiscordState turns
 * it into what the Discord helper shows, e.g. "In a game (SEK)" with the map's name below.
 */
using System;
using System.Collections.Generic;
using PWDiscordShared;

namespace ParaworldData
{
    public class ParaworldState
    {
        private static readonly Dictionary<StateType, string> Descriptions = new Dictionary<StateType, string>
        {
            { StateType.Launching, "Launching" },
            { StateType.Menu, "In the menu" },
            { StateType.Lobby, "In a lobby" },
            { StateType.Ingame, "In a game" }
        };

        public StateType Type { get; }
        public string? Mod { get; }
        public string? Detail { get; }

        public ParaworldState(StateType type, string? mod, string? detail)
        {
            Type = type;
            Mod = mod;
            Detail = detail;
        }

        public DiscordState CreateDiscordState(DateTime timeGameStart) => new DiscordState
        {
            Details = Descriptions[Type] + (Mod != null ? $" ({Mod})" : ""),
            State = Detail,
            Start = timeGameStart
        };
    }
}
