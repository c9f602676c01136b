/// <summary>
/// The hand controller model a user holds; None when no controller is known.
/// </summary>
public enum ControllerType
{
    None,
    QuestRiftS,
    Quest2,
    Rift,
    ViveIndex,
    Vive
}
