/*
 * Moves and turns a drone model from network pose samples, delayed by DroneSettings.videoLag.
 * UpdateHaverSine and UpdatePosition project each sample to a scene position. In queue mode they
 * push it, stamped with Time.time, into a 100-slot ring buffer, and Update releases samples older
 * than videoLag and lerps toward them. In direct mode they set startPos and targetPos at once.
 * UpdateScreenAngle sets the rotation pair that Update slerps between, except for gunners.
 */
using System;
using UnityEngine;

public class DroneTransform : MonoBehaviour
{
    /// <summary>
    /// Fixed-size circular buffer; front and rear are -1 when empty, otherwise they index the
    /// oldest and newest slots and wrap from size - 1 to 0.
    /// </summary>
    private class VQueue<T>
    {
        private int rear;
        private int front;
        private int size;
        private T[] arr;

        public VQueue(int s)
        {
            front = rear= -1;
            size = s;
            arr = new T[s];
        }

        public void EnQueue(T value)
        {
            // When this test reports the buffer full, the oldest entry is removed and the new
            // value is not stored on this call.
            if ((((rear == size - 1) && (front == 0)) ||
                 (rear == (front - 1) % (size - 1))))
            {
                DeQueue();
                return;
            }

            else if (front == -1)
            {
                front = rear = 0;
                arr[rear] = value;
            }

            else if (rear == size - 1 && front != 0)
            {
                rear = 0;
                arr[rear] = value;
            }

            else
            {
                rear++;
                arr[rear] = value;
            }
        }

        public T DeQueue()
        {
            if (front == -1)
            {
                return default;
            }

            T data = arr[front];
            arr[front] = default;
            // Removing the last item resets both ends to -1, the empty marker read by isQueueEmpty
            // and EnQueue.
            if (front == rear)
            {
                front = -1;
                rear = -1;
            }

            else if (front == size - 1)
                front = 0;

            else
                front++;

            return data;
        }

        public bool isQueueEmpty()
        {
            if (front == -1)
                return true;
            return false;
        }
    }

    private class PosData
    {
        public Vector3 position;
        public float time;

        public PosData(Vector3 position, float time)
        {
            this.position = position;
            this.time = time;
        }
    }

    private class RotData
    {
        public Quaternion rotation;
        public float time;
        public RotData(Quaternion rot, float time)
        {
            rotation = rot;
            this.time = time;
        }
    }

    /// <summary>
    /// Seconds since the current moves began; divided by videoLag they give the interpolation
    /// fraction.
    /// </summary>
    private float posTime = 0;
    private float rotTime = 0;
    private Vector3 startPos = Vector3.zero;
    private Vector3 targetPos = Vector3.zero;
    private Quaternion startRotation = Quaternion.identity;
    private Quaternion targetRotation = Quaternion.identity;
    /// <summary>
    /// True queues samples and replays them after videoLag; false starts each move at once.
    /// OnSmoothMethodChange toggles it.
    /// </summary>
    private bool queueMethod = true;

    private VQueue<PosData> posData = new VQueue<PosData>(100);
    private VQueue<RotData> rotData = new VQueue<RotData>(100);

    private float previousTilt = 0;
    private float previousPan = 0;
    private float previousRoll = 0;

    public bool rotationSimpleSlerp;

    enum GeoMethod { EquiCurrent = 0, HaverSine }
    GeoMethod geoMethod = GeoMethod.HaverSine;

    /// <summary>
    /// Great-circle distance between two lon/lat points given in degrees, in the units of R.
    /// Example: points 1 degree of latitude apart on one meridian give c = PI/180, about 0.01745,
    /// so roughly 364,800 feet.
    /// </summary>
    float haversine(float lon1, float lat1, float lon2, float lat2) 
    {
        float R = 20902230f; // Radius of the earth in feet
        float rad1 = lat1 / 180 * Mathf.PI;
        float rad2 = lat2 / 180 * Mathf.PI;
        float lat = (lat2 - lat1) / 180 * Mathf.PI;
        float lon = (lon2 - lon1) / 180 * Mathf.PI;
        float a = Mathf.Sin(lat / 2) * Mathf.Sin(lat / 2) +
                  Mathf.Cos(rad1) * Mathf.Cos(rad2) * Mathf.Sin(lon / 2) * Mathf.Sin(lon / 2);
        float c = 2 * Mathf.Asin(Mathf.Sqrt(a));
        return R * c;
    }

    /// <summary>
    /// Flat approximation: the longitude gap is shrunk by the cosine of the first latitude.
    /// Example: at latitude 60, cos = 0.5, so a 2 degree longitude gap counts as 1 degree and
    /// returns 364173.
    /// </summary>
    float equirectangular(float lon1, float lat1, float lon2, float lat2)
    {
        float coslat = Mathf.Cos(lat1 * Mathf.PI / 180);
        float dis1 = (lon2 - lon1) * coslat;
        float dis2 = (lat2 - lat1);

        Debug.Log("equi  "  + (dis1*364173).ToString() + "   " + (dis2 * 364173).ToString());

        return Mathf.Sqrt(dis1 * dis1 + dis2 * dis2) * 364173f;

    }

    protected virtual void Update()
    {
        if (queueMethod)
        {
            posTime += Time.deltaTime;
            rotTime += Time.deltaTime;

            if (currentPos == null)
            {
                if (!posData.isQueueEmpty())
                    currentPos = posData.DeQueue();
            }

            else
            {
               // Vector3.Lerp clamps the fraction, so the model rests on targetPos once posTime
               // reaches videoLag. Example: videoLag 0.5 and posTime 0.25 put it halfway.
               transform.localPosition = Vector3.Lerp(startPos, targetPos, posTime / DroneSettings.videoLag);
            }

            // Releases each sample older than videoLag that has a successor queued. Its position
            // becomes the target, the move restarts from the model's current place, and the next
            // sample becomes the one waited on. The newest sample waits for another to arrive.
            while (currentPos != null && !posData.isQueueEmpty() && Time.time - currentPos.time > DroneSettings.videoLag)
            {
                targetPos = currentPos.position;
                startPos = transform.localPosition;
                posTime = 0;
                currentPos = posData.DeQueue();
            }

            if(!DroneSettings.isGunner)
            {
                // Simple mode moves 20% of the remaining angle each frame, so its speed depends on
                // frame rate. The other mode slerps from startRotation to targetRotation over
                // videoLag.
                if (rotationSimpleSlerp)
                    transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, 0.2f);
                else
                    transform.rotation = Quaternion.Slerp(startRotation, targetRotation, (rotTime) / DroneSettings.videoLag);
            }

            return;
        }

        posTime += Time.deltaTime;
        if (posTime < DroneSettings.videoLag)
        {

            
            transform.localPosition = Vector3.Lerp(startPos, targetPos, posTime / DroneSettings.videoLag);

        }

        if (!DroneSettings.isGunner)
        {
            rotTime += Time.deltaTime;
            if (rotTime < DroneSettings.videoLag)
            {
                transform.rotation = Quaternion.Slerp(startRotation, targetRotation, (rotTime) / DroneSettings.videoLag);
            }
            
        }
    }

    PosData currentPos = null;
    RotData currentRot = null;

    bool initgeo = false;

    /// <summary>
    /// Calls whose three angles all match the previous call are ignored. For non-gunners, a new
    /// slerp starts from the current rotation toward Euler(-tilt, pan, roll), with tilt negated.
    /// </summary>
    public void UpdateScreenAngle(float tilt, float pan, float roll , int roomID)
    {
        if (previousPan == pan && previousTilt == tilt && previousRoll == roll)
            return;
        previousPan = pan;
        previousTilt = tilt;
        previousRoll = roll;

        if (!DroneSettings.isGunner)
        {
            rotTime = 0;
            startRotation = transform.rotation;
            targetRotation = Quaternion.Euler(-tilt, pan, roll);

            return;
        }
    }

    float alt;
    /// <summary>
    /// NaN equals no value, so the first UpdateHaverSine call is never dropped as a duplicate.
    /// </summary>
    protected double previousLon = double.NaN;
    protected double previousLat = double.NaN;
    protected double previousAlt = double.NaN;

    public void UpdateHaverSine(double longitude, double latitude, double altitude, int roomId)
    {
        if (previousLon == longitude && previousLat == latitude && previousAlt == altitude)
            return;
        
        previousLon = longitude;
        previousLat = latitude;
        previousAlt = altitude;

        DroneSettings.droneAltitude = (float)altitude;

        if (!initgeo)
        {
            initgeo = true;
        }

        Vector3 pos;
        // The direction is the raw degree offset from DroneMapGoogle's centre, normalised, and its
        // length is the haversine distance. Example: a point due north gives (0, 0, 1), so z
        // equals the distance. At the centre, Normalize leaves the zero vector zero.
        if (geoMethod == GeoMethod.HaverSine)
        {
            float distance = haversine(DroneMapGoogle.centerLongitude, DroneMapGoogle.centerLatitude,
                        (float)longitude, (float)latitude);
            pos = new Vector3((float)(longitude - DroneMapGoogle.centerLongitude),
                0,
                ((float)latitude - DroneMapGoogle.centerLatitude));

            Debug.Log("haver distance" + distance.ToString());

            pos.Normalize();

            pos = pos * distance;
            pos.y = (float)altitude;
        }
        else if (DroneSettings.arPercent)
        {
            // Scales centre minus sample by per-axis factors, so signs are reversed from the other
            // two branches.
            float posx = (float)((DroneSettings.mapData.centerLongitude - longitude) * DroneSettings.mapData.arXFactor);
            float posy = (float)((DroneSettings.mapData.centerLatitude - latitude) * DroneSettings.mapData.arYFactor);
            pos = new Vector3(posx, (float)altitude, posy);
        }
        else
        {
            float selfangle = Mathf.Cos((float)DroneSettings.mapData.centerLatitude * Mathf.Deg2Rad);

            float posx = (float)(( longitude - DroneSettings.mapData.centerLongitude) * selfangle) * 364173f;
            float posy = (float)(latitude - DroneSettings.mapData.centerLatitude) * 364173f;
            if (float.IsNaN(posx) || float.IsNaN(posy))
                return;

            pos = new Vector3(posx , (float)altitude, posy);

        }

        if (queueMethod)
        {
            posData.EnQueue(new PosData(pos, Time.time));
            return;
        }

        startPos = transform.localPosition;
        targetPos = pos;
        posTime = 0;
    }

    /// <summary>
    /// Takes an already local position, keeps its y in alt, and acts only in EquiCurrent mode with
    /// x mirrored. startPos is set before the queue check, so queue mode changes it too.
    /// </summary>
    public void UpdatePosition(Vector3 pos)
    {
        alt = pos.y;

        if (geoMethod != GeoMethod.EquiCurrent)
            return;

        startPos = transform.localPosition;
        pos.x = -pos.x;

        if (queueMethod)
        {
            posData.EnQueue(new PosData(pos, Time.time));
            return;
        }


        targetPos = pos;
        posTime = 0;
    }

    public void UpdateRotation(float pitch ,float roll,float yaw)
    {
        Debug.Log("yaw " + yaw.ToString() +"  " + pitch.ToString() + " "+ roll.ToString());
    }

    public void OnTakeOff()
    {
        initgeo = false;
    }

    public void OnPositionMethod()
    {
        // Flips between the two modes: 0 becomes 1, 1 becomes 0.
        geoMethod = (GeoMethod)(((int)geoMethod + 1) % 2);
    }

    public void OnSmoothMethodChange()
    {
        queueMethod = !queueMethod;
    }
}
