// Stand-in for Unity's navigation (UnityEngine.AI): no nav mesh here, the agent walks straight to
// its destination.
using System;

namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public float stoppingDistance;
        public float radius = 0.5f;
        public bool isStopped;
        public bool updateRotation = true;

        Vector3? m_Destination;

        public Vector3 destination
        {
            get => m_Destination ?? transform.position;
            set => m_Destination = value;
        }

        /// Toward the destination at speed, no closer than stoppingDistance.
        internal void Move(float deltaTime)
        {
            if (isStopped || m_Destination == null) return;
            var toDestination = m_Destination.Value - transform.position;
            var step = Math.Min(speed * deltaTime, toDestination.magnitude - stoppingDistance);
            if (step <= 0f) return;
            transform.position += toDestination.normalized * step;
            if (updateRotation) transform.rotation = Quaternion.LookRotation(toDestination);
        }
    }
}
