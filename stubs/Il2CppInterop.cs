// Stand-in for Il2CppInterop: the base of the game's objects, whose Pointer stands for the
// object's address in the game.
namespace Il2CppInterop.Runtime;

public class Il2CppObjectBase
{
    private static long _last;

    public IntPtr Pointer { get; } = new(Interlocked.Increment(ref _last));
}
