/*
 * Unpacks a robot telemetry message and passes its parts on to listeners. Receive first hands the
 * whole payload to onRobotTelemetry. Then, for each optional section present, it converts arrays
 * to floats and raises the matching RemoteObjectEvents call or static event: joint angles,
 * end-effector forces, base position, ultrasonic readings, status, controller and perception.
 * Sections that are absent are skipped.
 */
using Sfs2X.Entities.Data;
using Sfs2X.Core;
using System;
using UnityEngine;

namespace Network
{
    public class RobotTelemetry : Message
	{

        /// <summary>
        /// These events are static, so every RobotTelemetry instance raises them to the same
        /// subscribers.
        /// </summary>
        public static event Action<ISFSObject> roboTargetAngles = (a) => { };
        public static event Action<ISFSObject> onStatus = (a) => { };
        public static event Action<ISFSObject> onPerception = (a) => { };
        public static event Action<ISFSObject> onControllerStatus = (a) => { };
        public static event Action<ISFSObject> onRobotTelemetry = (a) => { };


        public RobotTelemetry(string name) : base(name)
        {

        }

        /// <summary>
        /// Reads an element as a double and, if that throws, as an int, so an array holding 1.5 and
        /// 2 yields 1.5f and 2f.
        /// </summary>
        private float getValue(ISFSArray array, int index)
        {
            float value = 0;
            try
            {
                value = (float)array.GetDouble(index);
            }
            catch (Exception)
            {
                value = array.GetInt(index);
            }
            return value;
        }
        
        /// <summary>
        /// Converts every element in order, so an empty array gives an empty float array.
        /// </summary>
        private float[] getSFSArrayToFloats(ISFSArray leftAngles){

            float[] angles = new float[leftAngles.Count];

            for (int i = 0; i < leftAngles.Count; i++)
            {
                angles[i] = getValue(leftAngles, i);
            }

            return angles;
        
        }

        public override void Receive(BaseEvent evt)
        {
            ISFSObject data = (SFSObject)evt.Params["data"];

            onRobotTelemetry(data);
            if(data.ContainsKey("currentConfig")){
                ISFSObject curConfig = data.GetSFSObject("currentConfig");
                // Subscribers get the raw currentConfig object before the per-arm events fire.
                roboTargetAngles(curConfig);
                ISFSArray leftAngles = curConfig.GetSFSArray("leftArm");
                // A missing arm array still raises the joint event, passing null instead of
                // angles.
                if(leftAngles != null){
                    RemoteObjectEvents.RaiseJointDataEvent("leftArm",getSFSArrayToFloats(leftAngles));
                }else{
                    RemoteObjectEvents.RaiseJointDataEvent("leftArm",null);
                }
				ISFSArray rightAngles = curConfig.GetSFSArray("rightArm");
                if(rightAngles != null){
                    RemoteObjectEvents.RaiseJointDataEvent("rightArm",getSFSArrayToFloats(rightAngles));
                }else{
                    RemoteObjectEvents.RaiseJointDataEvent("rightArm",null);
                }
            }

            if(data.ContainsKey("robotState")){
                ISFSObject robotState = data.GetSFSObject("robotState");
				if(robotState.ContainsKey("EEWrench")){
					// Only the global vector of each limb is forwarded, and the code expects both
					// left_limb and right_limb objects whenever EEWrench exists.
					ISFSObject EEWrench = robotState.GetSFSObject("EEWrench").GetSFSObject("left_limb");
					if(EEWrench.ContainsKey("global")){
                        float[] forceGlobal = getSFSArrayToFloats(EEWrench.GetSFSArray("global"));
						RemoteObjectEvents.RaiseForceVectorEvent("left_limb",forceGlobal);
                    }
                    EEWrench = robotState.GetSFSObject("EEWrench").GetSFSObject("right_limb");
                    if(EEWrench.ContainsKey("global")){
                        float[] forceGlobal = getSFSArrayToFloats(EEWrench.GetSFSArray("global"));
                        RemoteObjectEvents.RaiseForceVectorEvent("right_limb",forceGlobal);
                    }
				}	
                if(robotState.ContainsKey("Position")){
                    // Only the "base" array inside Position is used.
                    RemoteObjectEvents.RaiseRobotPosition(getSFSArrayToFloats(robotState.GetSFSObject("Position").GetSFSArray("base")));
                }
            }
                

                
            if(data.ContainsKey("sensors")){
                ISFSObject sensors = data.GetSFSObject("sensors");
                if(sensors.ContainsKey("ultrasonic")){
                    ISFSArray ultrasonic = sensors.GetSFSArray("ultrasonic");
                    if(ultrasonic != null){
                        // Ultrasonic readings go through Util.GetSFSArrayFloatsNulls rather than
                        // getSFSArrayToFloats.
                        RemoteObjectEvents.RaiseSensorDataEvent(Util.GetSFSArrayFloatsNulls(ultrasonic));
                    }
                }
            }
                
			
            
            // The remaining sections are passed on unconverted, as SFSObjects, to the static
            // events.
            if(data.ContainsKey("status")){
                onStatus(data.GetSFSObject("status"));
            }
                

            if(data.ContainsKey("controller")){
                onControllerStatus(data.GetSFSObject("controller"));
            }

            if(data.ContainsKey("perception")){
                onPerception(data.GetSFSObject("perception"));

            }
        }

        

        public override void Send()
        {

        }

    }
}
