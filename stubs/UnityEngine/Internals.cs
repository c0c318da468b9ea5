// Stand-in plumbing: the editor and package stand-ins reach the engine stand-in's internals (scenes, cloning).
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("UnityEditor")]
[assembly: InternalsVisibleTo("UnityPackages")]
