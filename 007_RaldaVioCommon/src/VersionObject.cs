/*
 * A dotted version name ("1.4.12") with the kind of build it belongs to. Versions compare part by
 * part as integers, so "1.10" is newer than "1.9"; a missing part counts as 0.
 */
using System;
using System.Linq;

namespace RaldaVio.Common
{
    [Serializable]
    public class VersionObject : IComparable<VersionObject>
    {
        public enum BuildType
        {
            SDK,
            Client,
            Repository,
            Template
        }

        public string Name;
        public string Build;

        [Newtonsoft.Json.JsonConstructor]
        public VersionObject(string name, string build)
        {
            Name = name?.Trim() ?? string.Empty;
            Build = build;
        }

        public VersionObject(string name, BuildType buildType) : this(name, buildType.ToString())
        {
        }

        public int Major => GetPart(0);
        public int Minor => GetPart(1);
        public int Patch => GetPart(2);

        private int[] Parts => Name.Split('.').Select(part => int.TryParse(new string(part.TakeWhile(char.IsDigit).ToArray()), out var value) ? value : 0).ToArray();

        private int GetPart(int index)
        {
            var parts = Parts;
            return index < parts.Length ? parts[index] : 0;
        }

        public int CompareTo(VersionObject other)
        {
            if (other is null) return 1;
            var a = Parts;
            var b = other.Parts;
            for (int i = 0; i < Math.Max(a.Length, b.Length); i++)
            {
                int x = i < a.Length ? a[i] : 0;
                int y = i < b.Length ? b[i] : 0;
                if (x != y) return x.CompareTo(y);
            }
            return 0;
        }

        public static implicit operator VersionObject(string name) => name == null ? null : new VersionObject(name, BuildType.SDK);

        public static bool operator >=(VersionObject a, VersionObject b) => Compare(a, b) >= 0;
        public static bool operator <=(VersionObject a, VersionObject b) => Compare(a, b) <= 0;
        public static bool operator >(VersionObject a, VersionObject b) => Compare(a, b) > 0;
        public static bool operator <(VersionObject a, VersionObject b) => Compare(a, b) < 0;

        private static int Compare(VersionObject a, VersionObject b) => a is null ? (b is null ? 0 : -1) : a.CompareTo(b);

        public override string ToString() => Name;
    }
}
