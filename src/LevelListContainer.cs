/*
 * Serializable pair of string lists that SaveLevelList keeps per ruleset.
 */
using System.Collections.Generic;

namespace CuteThingsDyingViolently
{
    public class LevelListContainer
    {
        public List<string> SPList = new List<string>();
        public List<string> MPList = new List<string>();
    }
}
