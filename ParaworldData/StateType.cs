/*
 * Game states that the state file's first line names, case ignored.
 */
namespace ParaworldData
{
    public enum StateType
    {
        Launching,
        Menu,
        Lobby,
        Ingame
    }
}
