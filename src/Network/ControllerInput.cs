/*
 * Gathers the current XR input state and publishes it to the room as a public "controllers"
 * message. Send(mode) runs XRControllers, which finds the first right-hand and first left-hand
 * device, reads buttons and pose from each, and reads the headset rotation from XRManager. It
 * packs all of this into one SFSObject along with fixed UI logic flags, the caller's mode and the
 * menu flag. XRControllerInput and ControllerEmptyState build controller entries of identical
 * shape, so receivers get the same keys whether or not a controller is found. Rotations are sent
 * as axis-angle arrays built by ControllerPositionState.
 */
using Sfs2X.Entities.Data;
using Sfs2X.Core;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.XR;
using JsonUI;

namespace Network
{
    public class ControllerInput : Message
    {

        public ControllerInput(string name) : base(name)
        {
            ingoreMine = true;
        }

        public override void Send()
        {

        }
     
        public override void Receive(BaseEvent evt)
        {

        }

        /// <summary>
        /// Holds the last right-hand device found by XRControllers and keeps its old value when a
        /// later call finds none.
        /// </summary>
        private InputDevice rightHandDevice;

        private InputDevice leftHandDevice;

        void XRControllers(string mode)
        {
            //this function will send a input that is universal across all XR platforms
            

            ISFSObject data = new SFSObject();
            data.PutUtfString("title", "UI Output");

            ISFSObject controllerButtonState = new SFSObject();
            data.PutSFSObject("controllerButtonState", controllerButtonState);
            
            
            // These defaults stay in place when a hand has no device: the origin, and an identity
            // rotation that ControllerPositionState turns into a zero angle.
            Vector3 leftControllerWorldPos = Vector3.zero;
            Quaternion leftControllerWorldRot = Quaternion.identity;
            Vector3 rightControllerWorldPos = Vector3.zero;
            Quaternion rightControllerWorldRot = Quaternion.identity;

            List<InputDevice> allRightHandDevices = new List<InputDevice>();
            // Any device reporting the Right characteristic counts, and only the first one in the
            // list is read.
            InputDevices.GetDevicesWithCharacteristics(InputDeviceCharacteristics.Right, allRightHandDevices);

            if (allRightHandDevices.Count > 0)
            {
                rightHandDevice = allRightHandDevices[0];

                rightHandDevice.TryGetFeatureValue(CommonUsages.devicePosition, out rightControllerWorldPos);
                rightHandDevice.TryGetFeatureValue(CommonUsages.deviceRotation, out rightControllerWorldRot);

                controllerButtonState.PutSFSObject("rightController", XRControllerInput(rightHandDevice));
            }
            else
            {
                controllerButtonState.PutSFSObject("rightController", ControllerEmptyState());
            }

            List<InputDevice> allLeftHandDevices = new List<InputDevice>();
            InputDevices.GetDevicesWithCharacteristics(InputDeviceCharacteristics.Left, allLeftHandDevices);

            if (allLeftHandDevices.Count > 0)
            {
                leftHandDevice = allLeftHandDevices[0];

                leftHandDevice.TryGetFeatureValue(CommonUsages.devicePosition, out leftControllerWorldPos);
                leftHandDevice.TryGetFeatureValue(CommonUsages.deviceRotation, out leftControllerWorldRot);

                controllerButtonState.PutSFSObject("leftController", XRControllerInput(leftHandDevice));
            }
            else
            {
                controllerButtonState.PutSFSObject("leftController", ControllerEmptyState());
            }



            ISFSObject headSetPositionState = new SFSObject();
            data.PutSFSObject("headSetPositionState", headSetPositionState);

            float angle = 0.0f;
            Vector3 axis = Vector3.zero;
            // The head rotation comes from the local rotation of XRManager's head transform, while
            // controller poses come straight from the input devices.
            XRManager.Instance.headTransform.localRotation.ToAngleAxis(out angle, out axis);

            ISFSObject rotCordinate = new SFSObject();
            // The layout is [axis.x, axis.y, axis.z, angle] with the angle in degrees, so a
            // 90-degree turn about the up axis gives [0, 1, 0, 90].
            headSetPositionState.PutFloatArray("deviceRotation", new float[] { axis.x, axis.y, axis.z, angle }); //quat to axis angle


            ISFSObject controllerPositionState = new SFSObject();
            data.PutSFSObject("controllerPositionState", controllerPositionState);


            controllerPositionState.PutSFSObject("leftController", ControllerPositionState(leftControllerWorldRot, leftControllerWorldPos));
            controllerPositionState.PutSFSObject("rightController", ControllerPositionState(rightControllerWorldRot, rightControllerWorldPos));


            ISFSObject UIlogicState = new SFSObject();
            data.PutSFSObject("UIlogicState", UIlogicState);
            // These are fixed values, and nothing in this class changes them between sends.
            UIlogicState.PutBool("stop", false);
            UIlogicState.PutBool("teleoperationMode", true);
            UIlogicState.PutBool("autonomousMode", false);

            data.PutUtfString("mode", mode);

            // Reports whether the JSON menu is enabled, read from the shared Menu.menuEnabled flag
            // at send time.
            data.PutBool("jsonMenu", Menu.menuEnabled);

  
            SmartfoxManager.instance.SendPublicMessage("controllers", data);
        }

        /// <summary>
        /// Reads one device's buttons, trigger, grip and primary 2D axis into a controller entry; a
        /// feature the device lacks is passed on with whatever TryGetFeatureValue left in its out
        /// variable.
        /// </summary>
        private ISFSObject XRControllerInput(InputDevice device)
        {
            bool primaryButton;
            device.TryGetFeatureValue(CommonUsages.primaryButton, out primaryButton);

            bool secondaryButton;
            device.TryGetFeatureValue(CommonUsages.secondaryButton, out secondaryButton);

            bool menuButton;
            device.TryGetFeatureValue(CommonUsages.menuButton, out menuButton);

            bool touchPadClick;
            device.TryGetFeatureValue(CommonUsages.primary2DAxisClick, out touchPadClick);

            float leftTrigger;
            device.TryGetFeatureValue(CommonUsages.trigger, out leftTrigger);

            float rightTrigger;
            device.TryGetFeatureValue(CommonUsages.grip, out rightTrigger);
            

            Vector2 joystickInput;
            device.TryGetFeatureValue(CommonUsages.primary2DAxis, out joystickInput);
            

            ISFSObject rightController = new SFSObject();
            // The press order is primary, secondary, menu, primary-axis click, while touch (six
            // entries) and nearTouch (three) are always false here.
            rightController.PutBoolArray("press", new bool[] { primaryButton, secondaryButton, menuButton, touchPadClick });
            rightController.PutBoolArray("touch", new bool[] { false, false, false, false, false, false });
            rightController.PutBoolArray("nearTouch", new bool[] { false, false, false });
            // squeeze carries [trigger, grip] in that order, and touchpadPressed repeats the
            // fourth press entry.
            rightController.PutFloatArray("squeeze", new float[] { leftTrigger, rightTrigger });
            rightController.PutFloatArray("thumbstickMovement", new float[] { joystickInput.x, joystickInput.y });
            rightController.PutBool("touchpadPressed", touchPadClick);

            return rightController;
        }

        /// <summary>
        /// Builds a placeholder entry with the same keys and array lengths as XRControllerInput,
        /// with every value false or zero.
        /// </summary>
        private ISFSObject ControllerEmptyState()
        {
            ISFSObject controller = new SFSObject();
            controller.PutBoolArray("press", new bool[] { false, false, false, false });
            controller.PutBoolArray("touch", new bool[] { false, false, false, false, false, false });
            controller.PutBoolArray("nearTouch", new bool[] { false, false, false });
            controller.PutFloatArray("squeeze", new float[] { 0f, 0f});
            controller.PutFloatArray("thumbstickMovement", new float[] { 0f, 0f });
            controller.PutBool("touchpadPressed", false);


            return controller;
        }

        /// <summary>
        /// This is the public entry point, and mode is copied unchanged into the message's "mode"
        /// field.
        /// </summary>
        public void Send(string mode)
        {
            XRControllers(mode);
        }


        void OculusControllers(string mode)
        {
            
        }

        /// <summary>
        /// Builds one pose entry, with rotation as axis-angle in degrees and position as [x, y, z];
        /// it is used for both hands.
        /// </summary>
        ISFSObject ControllerPositionState(Quaternion controllerRotation, Vector3 pos)
        {
            ISFSObject leftController = new SFSObject();
            float angle = 0.0f;
            Vector3 axis = Vector3.zero;
            controllerRotation.ToAngleAxis(out angle, out axis);
            leftController.PutFloatArray("controllerRotation", new float[] { axis.x, axis.y, axis.z, angle }); //quat to axis angle
            leftController.PutFloatArray("controllerPosition", new float[] { pos.x, pos.y, pos.z });
            return leftController;
        }
    }
}
