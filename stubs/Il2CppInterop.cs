// Stand-in for Il2CppInterop: the base class of the game's objects, whose Pointer stands for
// the object's address in the game: different for every object and fixed for its life.
namespace Il2CppInterop.Runtime;

public class Il2CppObjectBase
{
    private static long _next;

    public IntPtr Pointer { get; } = new(Interlocked.Increment(ref _next));
}
