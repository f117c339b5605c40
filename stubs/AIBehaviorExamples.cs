// Stand-in for the AI Behavior asset-store package: only its namespace, which Unit.cs names.
// Compiled into the game's library, since an empty namespace does not cross assemblies.
namespace AIBehaviorExamples
{
}
