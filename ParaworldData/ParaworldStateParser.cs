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
            if (lines.Length == 0 || !Enum.GetNames(typeof(StateType)).Contains(lines[0], StringComparer.OrdinalIgnoreCase))
                throw new FormatException("Unknown state: " + lines.FirstOrDefault());

            return _factory.State((StateType)Enum.Parse(typeof(StateType), lines[0], true), lines.Skip(1).FirstOrDefault());
        }
    }
}
