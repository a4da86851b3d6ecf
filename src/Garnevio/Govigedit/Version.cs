/*
 * Holds a map version as three numbers and a label, serializable for JSON; ToString puts the label
 * right after the patch, so 1.0.0 with label "b" gives "1.0.0b".
 */
using System;

namespace Garnevio.Govigedit
{
    [Serializable]
    public struct Version
    {
        public int major;
        public int minor;
        public int patch;
        public string label;

        public Version(int major, int minor, int patch, string label)
        {
            this.major = major;
            this.minor = minor;
            this.patch = patch;
            this.label = label;
        }

        public override string ToString()
        {
            return $"{major}.{minor}.{patch}{label}";
        }
    }
}
