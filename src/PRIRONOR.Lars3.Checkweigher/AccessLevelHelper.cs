/*
 * Maps a user's skill codes to a service access level. The codes are checked from Service3 down to
 * Service1, so a user holding several codes gets the highest matching level. A list with none of
 * the three codes throws InvalidOperationException.
 */
using System;
using System.Collections.Generic;

namespace PRIRONOR.Lars3.Checkweigher
{
    /// <summary>
    /// Provides methods for handling access level.
    /// </summary>
    public static class AccessLevelHelper
    {
        /// <summary>
        /// Returns access level for user with given DSM skills.
        /// </summary>
        /// <param name="skills">DSM skills.</param>
        /// <returns>Access level for specified DSM skills.</returns>
        public static AccessLevel AccessLevelForDsmSkills(IList<string> skills)
        {
            if (skills.Contains("81000181")) return AccessLevel.Service3;
            if (skills.Contains("81000180")) return AccessLevel.Service2;
            if (skills.Contains("81000183")) return AccessLevel.Service1;
            throw new InvalidOperationException();
        }
    }
}
