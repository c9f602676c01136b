/*
 * Exercises the cockpit seat exchange and remote crew avatars from the program's side. The admin
 * or crew client sends cockpitSeatUpdate offers, key presses, crewseatupdate messages and $Udp.av
 * poses. The tests then check what the program sends back and the settings it changes: seat, role,
 * microphone, camera position, cockpit objects, and the remote avatar's parent, position and pose.
 * Seat "0" is the back seat throughout, and leaving the right seat undoes its role and avatar.
 */
using System.Linq;
using System.Reflection;
using Sfs2X.Entities.Data;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    /// <summary>Crew seats and avatars: the admin side offers a seat, the crew member sits in it and tells the crew;
    /// another crew member's seat shows their avatar, which follows their streamed pose until they leave.</summary>
    public class CrewTests : SessionTest
    {
        /// <summary>
        /// The offered seat is RIGHT, LEFT or "0", and the tests treat "0" as the back seat.
        /// </summary>
        private static ISFSObject Offer(string seat)
        {
            ISFSObject offer = new SFSObject();
            offer.PutUtfString("availableSeat", seat);
            return offer;
        }

        /// <summary>The "us" user variable of another crew member in the right seat, as the program sets its own.</summary>
        internal static ISFSObject CrewInfo(string name)
        {
            // ob and isLeft set to false are what the program is expected to publish in its own us
            // variable once it sits in the right seat, so this client looks like a right-seat crew
            // member.
            ISFSObject info = new SFSObject();
            info.PutUtfString("name", name);
            info.PutBool("ob", false);
            info.PutBool("isLeft", false);
            info.PutInt("avatarId", 1);
            info.PutInt("pilotId", 31);
            info.PutByte("Codec", 1);
            info.PutInt("FrameSize", 960);
            info.PutInt("SampleRate", 48000);
            return info;
        }

        /// <summary>
        /// Reflection read of an instance field, public or not; an unknown name makes GetField
        /// return null and the call throw.
        /// </summary>
        private static T Field<T>(object owner, string name) =>
            (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(owner);

        [Fact]
        public void AnOfferedSeatSeatsTheCrewMemberWithTheSeatsRoleAndTellsTheCrew()
        {
            // Passcode 3001 joins as a public observer; the right seat's pilot type is set as a
            // room variable before the offer, so taking the seat gives the copilot role.
            DroneClient admin = JoinCockpit("3001");
            CrewCockpitController seats = Find<CrewCockpitController>();
            int me = ProgramUser.Id;
            Assert.Equal(UserType.PUBLIC_OBSERVER, DroneSettings.userType);
            admin.SetRoomVariable("right_seat_pilot_type", "copilot");

            // The offer comes in as an extension response, and the program answers with a public
            // crewseatupdate carrying the seat, its own user id, pilot name and avatar id. It then
            // moves the camera to the right-seat position and turns on the microphone and the
            // pilot cockpit.
            admin.SendExtension("cockpitSeatUpdate", Offer("RIGHT"));
            Received seated = admin.WaitFor("crewseatupdate", 5f, DroneClient.Public);
            Assert.NotNull(seated);
            Assert.Equal("RIGHT", seated.Data.GetUtfString("seat"));
            Assert.Equal(me, seated.Data.GetInt("sId"));
            Assert.Equal(DroneSettings.pilotName, seated.Data.GetUtfString("name"));
            Assert.Equal(DroneSettings.AvatarId, seated.Data.GetInt("avatarId"));
            Assert.Equal(new Vector3(0.72f, 0.46f, -0.373f), CameraController.Instance.transform.localPosition);
            Assert.Equal(SeatPlace.RIGHT, DroneSettings.seatPlace);
            Assert.Equal(UserType.COPILOT, DroneSettings.userType);
            Assert.True(HandRaiseController.isPilotCockpit);
            Assert.True(DroneSettings.micEnabled);
            Assert.True(seats.pilotCockpit.activeSelf);
            Assert.False(seats.CrewCokpit.activeSelf);
            // the layout of the config's cockpit: compass, altitude and speed on the left panel
            CockpitObjectLoader layout = seats.pilotCockpit.GetComponent<CockpitObjectLoader>();
            Assert.Equal(3, Field<Transform>(layout, "leftParent").childCount);
            // The program's own us variable must end up with ob and isLeft both false, the same
            // values CrewInfo gives another right-seat member.
            Assert.True(RunUntil(() =>
            {
                ISFSObject us = admin.UserInRoom(me)?.GetVariable("us")?.GetSFSObjectValue();
                return us != null && !us.GetBool("ob") && !us.GetBool("isLeft");
            }, 5f));

            // a second offer while seated is not taken
            admin.Clear();
            // The one-second wait expects no reply: while seated, the program does not take a
            // second offered seat.
            admin.SendExtension("cockpitSeatUpdate", Offer("LEFT"));
            Assert.Null(admin.WaitFor("crewseatupdate", 1f, DroneClient.Public));
            Assert.Equal(SeatPlace.RIGHT, DroneSettings.seatPlace);

            // the back seat
            admin.SendExtension("cockpitSeatUpdate", Offer("0"));
            // An offer of seat "0" is still taken while seated, and it reverses the right seat:
            // back-seat camera position, observer role, microphone off and the crew cockpit shown.
            Received back = admin.WaitFor("crewseatupdate", 5f, DroneClient.Public);
            Assert.NotNull(back);
            Assert.Equal("0", back.Data.GetUtfString("seat"));
            Assert.Equal(new Vector3(0.311f, 0.819f, -1.143f), CameraController.Instance.transform.localPosition);
            Assert.Equal(SeatPlace.BACK, DroneSettings.seatPlace);
            Assert.Equal(UserType.PUBLIC_OBSERVER, DroneSettings.userType);
            Assert.False(HandRaiseController.isPilotCockpit);
            Assert.False(DroneSettings.micEnabled);
            Assert.False(seats.pilotCockpit.activeSelf);
            Assert.False(Field<Transform>(layout, "rightParent").gameObject.activeInHierarchy, "the photo button stays in the back seat");
            Assert.True(seats.CrewCokpit.activeSelf);
            AssertNoErrors();
        }

        [Fact]
        public void TheCKeyInTheMissionSeatsTheCrewMemberOnTheRight()
        {
            DroneClient admin = JoinMission("3001");
            admin.SetRoomVariable("right_seat_pilot_type", "pilot");

            // In the mission, C takes the right seat without an offer, and with pilot type "pilot"
            // the member becomes the main pilot rather than an observer.
            Engine.PressKey(KeyCode.C);
            Received seated = admin.WaitFor("crewseatupdate", 5f, DroneClient.Public);
            Assert.NotNull(seated);
            Assert.Equal("RIGHT", seated.Data.GetUtfString("seat"));
            Assert.Equal(new Vector3(0.72f, 0.46f, -0.373f), CameraController.Instance.transform.localPosition);
            Assert.True(DroneSettings.isMainPilot);
            Assert.False(DroneSettings.isObserver);

            admin.Clear();
            // V returns to the back seat and clears the main-pilot flag; the client's Clear before
            // it keeps the earlier RIGHT reply from being read as this answer.
            Engine.PressKey(KeyCode.V);
            Received back = admin.WaitFor("crewseatupdate", 5f, DroneClient.Public);
            Assert.Equal("0", back.Data.GetUtfString("seat"));
            Assert.Equal(SeatPlace.BACK, DroneSettings.seatPlace);
            Assert.False(DroneSettings.isMainPilot);
            AssertNoErrors();
        }

        [Fact]
        public void ACrewMembersSeatShowsTheirAvatarWhichFollowsTheirPoseUntilTheyLeaveIt()
        {
            // The crew client enters passcode 1001's room with CrewInfo as its us variable.
            JoinCockpit("1001");
            DroneClient crew = Drone(RoomOf("1001"), "crew", CrewInfo("Crew Two"));

            // the local pose goes out to the crew
            Received own = crew.WaitFor("$Udp.av", 5f, DroneClient.Extension);
            // The program streams its own pose as $Udp.av with its user id and a three-value h
            // array, which reaches the crew client as an extension response.
            Assert.NotNull(own);
            Assert.Equal(ProgramUser.Id, own.Data.GetInt("uId"));
            Assert.Equal(3, own.Data.GetFloatArray("h").Length);

            // A right-seat crewseatupdate carrying the crew client's id makes the program create a
            // remote avatar; avatarId 1 is expected to give a prefab whose name starts with
            // remoteCustomAvatarPrefab2.
            ISFSObject seat = new SFSObject();
            seat.PutUtfString("seat", "RIGHT");
            seat.PutInt("sId", crew.Id);
            seat.PutUtfString("name", "Crew Two");
            seat.PutInt("avatarId", 1);
            crew.SendPublic("crewseatupdate", seat);
            Assert.True(RunUntil(() => AvatarManager.Instance.GetRemoteUser(crew.Id) != null, 5f));
            CustomAvatar avatar = AvatarManager.Instance.GetRemoteUser(crew.Id).RemoteCustomAvatar;
            Assert.StartsWith("remoteCustomAvatarPrefab2", avatar.name);
            // shown once the cockpit has faded in
            Assert.True(RunUntil(() => avatar.gameObject.activeInHierarchy, 5f));
            // The avatar hangs under the manager's avatarRoot at 0.72, 0.43, −0.302, which is not
            // the same as the local camera's right-seat position.
            Assert.Same(Field<GameObject>(AvatarManager.Instance, "avatarRoot").transform, avatar.transform.parent);
            Assert.Equal(new Vector3(0.72f, 0.43f, -0.302f), avatar.transform.localPosition);
            Assert.Equal("Crew Two", DroneSettings.rightpilotName);

            // their streamed pose moves their avatar
            ISFSObject pose = new SFSObject();
            // h becomes the head's Euler angles, and the first three values of rh and lh become
            // the hands' local positions; the remaining values are not checked here.
            pose.PutInt("uId", crew.Id);
            pose.PutFloatArray("h", new[] { 10f, 20f, 0f });
            pose.PutFloatArray("rh", new[] { 0.1f, 0.2f, 0.3f, 0f, 45f, 0f });
            pose.PutFloatArray("lh", new[] { -0.1f, 0.2f, 0.3f, 0f, 0f, 0f });
            pose.PutFloat("v", 0.5f);
            crew.SendExtension("$Udp.av", pose);
            Assert.True(RunUntil(() => Vector3.Distance(avatar.head.localEulerAngles, new Vector3(10f, 20f, 0f)) < 0.01f, 5f));
            Assert.True(Vector3.Distance(avatar.handRight.localPosition, new Vector3(0.1f, 0.2f, 0.3f)) < 0.001f);
            Assert.True(Vector3.Distance(avatar.handLeft.localPosition, new Vector3(-0.1f, 0.2f, 0.3f)) < 0.001f);

            // leaving the seat removes it
            seat.PutUtfString("seat", "0");
            // The same payload is reused with seat "0". The wait needs the remote user gone and
            // avatar == null, which relies on Unity's equality treating destroyed objects as null.
            // The right pilot's name is then empty.
            crew.SendPublic("crewseatupdate", seat);
            Assert.True(RunUntil(() => AvatarManager.Instance.GetRemoteUser(crew.Id) == null && avatar == null, 5f));
            Assert.Equal("", DroneSettings.rightpilotName);
            AssertNoErrors();
        }
    }
}
