/// <summary>
/// The messages WarningMessages can show; PASSING is a custom text message.
/// </summary>
public enum DroneMessage
{
    /// <summary>
    /// Members take their numbers from declaration order, so Takeoff is 0 and each later member is
    /// one more; inserting or reordering members changes the numbers of every member after that
    /// point.
    /// </summary>
    Takeoff,
    TakeoffError,
    StartRacing,
    CheckShields,
    BoundaryWarning,
    BoundaryCrossed,
    RingHit,
    RaceCompleted,
    RaceFailed,
    ReturningToBase,
    MoveintoBox,
    ScanStarted,
    ScanStopped,
    RecardingVideoStared,
    RecardingVideoStartError,
    RecardingVideoStopped,
    RecardingVideoStopError,
    CaputurePhoto,
    CaputurePhotoMulti,
    CaputurePhotoMultiStop,
    CapturePhotoError,
    ReferencePointSet,
    ReferencePointRemoved,
    AutoFlyStart,
    AutoFlyStop,
    AutoFlyDestReached,
    NoMediaCard,
    MissionLoading,
    MissionLoaded,
    MissionLoadError,
    /// <summary>
    /// As the last member, PASSING has the highest value; a member added after it leaves the values
    /// of the others unchanged.
    /// </summary>
    PASSING
}
