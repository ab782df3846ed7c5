// Stand-in for UnityEngine.Audio: Sound.cs imports it and uses nothing from it, so the build file
// of src/ compiles this empty namespace into the scripts' own assembly.
namespace UnityEngine.Audio
{
}
