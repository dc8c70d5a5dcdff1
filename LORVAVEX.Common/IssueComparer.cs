/*
 * Compares issues by Message alone, two null messages being equal, and hashes by Message with null
 * giving 0, so set operations such as Distinct merge issues that repeat a message.
 */
using System.Collections.Generic;
using LORVAVEX.Core.Models;

namespace LORVAVEX.Common
{
    public class IssueComparer : IEqualityComparer<Issue>
    {
        public bool Equals(Issue x, Issue y)
        {
            if (ReferenceEquals(null, y)) return false;
            if (ReferenceEquals(x, y)) return true;
            return Equals(x.Message, y.Message);
        }

        public int GetHashCode(Issue obj)
        {
            if (obj.Message == null)
                return 0;
            return obj.Message.GetHashCode();
        }
    }
}
