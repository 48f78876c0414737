// Stand-in for Unity 4's component shortcut properties on Component and GameObject (renderer, collider, animation, camera, light).
using System;

namespace UnityEngine
{
    public partial class Component
    {
        public Renderer renderer
        {
            get { return GetComponent<Renderer>(); }
        }

        public Collider collider
        {
            get { return GetComponent<Collider>(); }
        }

        public Animation animation
        {
            get { return GetComponent<Animation>(); }
        }

        public Camera camera
        {
            get { return GetComponent<Camera>(); }
        }

        public Light light
        {
            get { return GetComponent<Light>(); }
        }
    }

    public partial class GameObject
    {
        public Renderer renderer
        {
            get { return GetComponent<Renderer>(); }
        }

        public Collider collider
        {
            get { return GetComponent<Collider>(); }
        }

        public Animation animation
        {
            get { return GetComponent<Animation>(); }
        }

        public Camera camera
        {
            get { return GetComponent<Camera>(); }
        }

        public Light light
        {
            get { return GetComponent<Light>(); }
        }
    }
}
