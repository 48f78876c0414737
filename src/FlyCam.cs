    /*
     * Moves this object forward every frame while gradually turning it toward the current waypoint
     * in the shared WaypointCam.waypoints array. Once it is within magnitudeMax of that waypoint
     * it targets the next one, wrapping back to the first, so it circles the route forever.
     */
    using UnityEngine;

    public class FlyCam : MonoBehaviour
    {

        private int currentWaypoint;

        public float rotateSpeed = 1.0f;
        public float moveSpeed = 10f;
        public float magnitudeMax = 10f;
        void Update()
        {

            if (WaypointCam.waypoints.Length > 0)
            {
                // The waypoint in this object's local space; its length is the distance that is
                // tested against magnitudeMax below.
                var position = transform.InverseTransformPoint(new Vector3(WaypointCam.waypoints[currentWaypoint].position.x
                                                                         , WaypointCam.waypoints[currentWaypoint].position.y
                                                                         , WaypointCam.waypoints[currentWaypoint].position.z));
                var newPosition = new Vector3(WaypointCam.waypoints[currentWaypoint].position.x
                                            , WaypointCam.waypoints[currentWaypoint].position.y
                                            , WaypointCam.waypoints[currentWaypoint].position.z);
                var newRotation = Quaternion.LookRotation(newPosition - transform.position);
                // Slerp with deltaTime * rotateSpeed turns only part of the remaining angle each
                // frame, so the turn eases in. At rotateSpeed 1 and 60 fps, it covers about 1/60
                // of the gap per frame.
                transform.rotation = Quaternion.Slerp(transform.rotation, newRotation, Time.deltaTime * rotateSpeed);


                Vector3 forward = transform.TransformDirection(Vector3.forward);

                // Movement follows the current facing, not a straight line to the waypoint, so the
                // path curves while the object turns.
                transform.position += (forward * moveSpeed * Time.deltaTime);

                if (position.magnitude < magnitudeMax)
                {
                    currentWaypoint++;
                    if (currentWaypoint >= WaypointCam.waypoints.Length)
                    {
                        currentWaypoint = 0;
                    }
                }
            }
        }
    }
