/*
 * Parses the lines of the state file: the first names the type (case ignored), the second, when
 * there is one, is the detail line, e.g. "Ingame" then "Castle Hill".
 */
using System;
using System.Linq;

namespace ParaworldData
{
    public class ParaworldStateParser
    {
        private readonly ParaworldStateFactory _factory;

        public ParaworldStateParser(ParaworldStateFactory factory)
        {
            _factory = factory;
        }

        public ParaworldState ParseState(string[] lines)
        {
            string? typeName = Enum.GetNames(typeof(StateType))
                .FirstOrDefault(x => lines.Length > 0 && string.Equals(x, lines[0], StringComparison.OrdinalIgnoreCase));
            if (typeName == null)
                throw new FormatException("Unknown state: " + lines.FirstOrDefault());

            return _factory.State((StateType)Enum.Parse(typeof(StateType), typeName), lines.Skip(1).FirstOrDefault());
        }
    }
}
