// Stand-in for UnityEngine's audio components (AudioSource, AudioListener, AudioClip): silent, state held.
using System;

namespace UnityEngine
{
    public partial class AudioClip : Object
    {
    }

    public partial class AudioSource : Behaviour
    {
        public AudioClip clip;
    }

    public partial class AudioListener : Behaviour
    {
    }
}
