// Stand-in of the Unity engine's UI and AI parts (not the engine): the fields the mod reads and writes,
// and a navigation agent that moves straight toward its destination.
namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text;
    }

    public class InputField : Behaviour
    {
        public string text;
    }

    public class Dropdown : Behaviour
    {
        public int value;
    }

    public class RawImage : Behaviour
    {
        public Texture texture;
    }
}

namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public bool isStopped;
        Vector3 target;
        bool hasPath;

        public Vector3 destination
        {
            get { return target; }
            set
            {
                target = value;
                hasPath = true;
            }
        }

        public bool Warp(Vector3 newPosition)
        {
            transform.position = newPosition;
            return true;
        }

        // Once a frame: straight toward the destination at its speed.
        internal void Step()
        {
            if (hasPath && !isStopped)
            {
                transform.position = Vector3.MoveTowards(transform.position, target, speed * Time.deltaTime);
            }
        }
    }

    public class NavMeshLink : Behaviour
    {
    }
}
