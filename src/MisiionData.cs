/*
 * Plain container for one mission's id, name, description, time limit and JSON payloads.
 */
using UnityEngine;

public class MisiionData
{
    public int missionId;
    public string mission_name;
    public string missionDescription;
    public JSONObject objects;
    public JSONObject data;

    public int missionTimeLimit;
}
