// Stand-in for the Standard Assets 2D camera script: in LateUpdate its camera moves to the
// target's x and y, eased by damping (0 = at once).
using UnityEngine;

namespace UnityStandardAssets._2D
{
    public class Follow2DCamera : MonoBehaviour
    {
        public Transform target;
        public float damping;

        void LateUpdate()
        {
            if (target == null) return;
            Vector3 goal = new Vector3(target.position.x, target.position.y, transform.position.z);
            transform.position = damping <= 0f ? goal : Vector3.Lerp(transform.position, goal, Time.deltaTime / damping);
        }
    }
}
