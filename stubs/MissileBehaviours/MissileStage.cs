// Stand-in for the MissileBehaviours asset's MissileBehaviours.Enums: the phases of a missile's flight.
namespace MissileBehaviours.Enums
{
    public enum MissileStage
    {
        /// <summary>Burning fuel.</summary>
        Boost,
        /// <summary>Fuel spent, flying on.</summary>
        Coast
    }
}
