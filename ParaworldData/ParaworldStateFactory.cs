/*
 * Makes the states of one mod, null when none is enabled.
 */
namespace ParaworldData
{
    public class ParaworldStateFactory
    {
        private readonly string? _mod;

        public ParaworldStateFactory(string? mod)
        {
            _mod = mod;
        }

        public ParaworldState State(StateType type, string? detail = null) =>
            new ParaworldState(type, _mod, detail);
    }
}
