// Stand-in for the PathCreation library's enums: what a path does past its end, and the space its points live in.
namespace PathCreation
{
    public enum EndOfPathInstruction
    {
        Loop,
        Reverse,
        Stop
    }

    public enum PathSpace
    {
        xyz,
        xy,
        xz
    }
}
