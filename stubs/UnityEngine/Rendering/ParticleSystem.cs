// Stand-in for Unity: UnityEngine.ParticleSystem (play state and stop action; no particles are drawn).
namespace UnityEngine
{
    public enum ParticleSystemStopAction
    {
        None,
        Disable,
        Destroy,
        Callback
    }

    /// <summary>Emits nothing here; it plays for main.duration (forever when looping, Unity's default) and on stopping
    /// runs main.stopAction: Callback sends OnParticleSystemStopped to its object.</summary>
    public class ParticleSystem : Component
    {
        [SerializeField] private float _duration = 5f;
        [SerializeField] private bool _loop = true;
        [SerializeField] private bool _playOnAwake = true;
        [SerializeField] private ParticleSystemStopAction _stopAction;
        private bool _playing;
        private float _startTime;
        private int _run;

        public bool isPlaying => _playing;
        public MainModule main => new MainModule(this);

        /// <summary>The main module's settings; it writes through to its particle system.</summary>
        public struct MainModule
        {
            private readonly ParticleSystem _system;

            internal MainModule(ParticleSystem system)
            {
                _system = system;
            }

            public float duration
            {
                get { return _system._duration; }
                set { _system._duration = value; }
            }

            public bool loop
            {
                get { return _system._loop; }
                set { _system._loop = value; }
            }

            public bool playOnAwake
            {
                get { return _system._playOnAwake; }
                set { _system._playOnAwake = value; }
            }

            public ParticleSystemStopAction stopAction
            {
                get { return _system._stopAction; }
                set { _system._stopAction = value; }
            }
        }

        public void Play(bool withChildren = true)
        {
            foreach (ParticleSystem p in Affected(withChildren))
            {
                if (!p.isPlaying)
                {
                    p._playing = true;
                    p._startTime = Time.time;
                    int run = ++p._run;
                    FrameDriver.NextFrame(() => p.Tick(run));
                }
            }
        }

        /// <summary>
        /// Unity's Stop also takes a ParticleSystemStopBehavior argument, but this stub has only
        /// withChildren and ends play at once.
        /// </summary>
        public void Stop(bool withChildren = true)
        {
            foreach (ParticleSystem p in Affected(withChildren))
            {
                if (p.isPlaying)
                {
                    p.Finish();
                }
            }
        }

        /// <summary>
        /// Clear does nothing here because no particles exist to remove, while Unity's Clear
        /// removes the live particles.
        /// </summary>
        public void Clear(bool withChildren = true)
        {
        }

        private ParticleSystem[] Affected(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        }

        private void Awake()
        {
            if (_playOnAwake && gameObject.activeInHierarchy)
            {
                Play(false);
            }
        }

        /// <summary>Checked each frame while playing: a system that does not loop stops after its duration.</summary>
        private void Tick(int run)
        {
            if (this == null || !isPlaying || run != _run)
            {
                return;
            }
            if (!_loop && Time.time - _startTime >= _duration)
            {
                Finish();
                return;
            }
            FrameDriver.NextFrame(() => Tick(run));
        }

        private void Finish()
        {
            _playing = false;
            _run++;
            switch (_stopAction)
            {
                case ParticleSystemStopAction.Callback:
                    gameObject.SendMessage("OnParticleSystemStopped", SendMessageOptions.DontRequireReceiver);
                    break;
                case ParticleSystemStopAction.Disable:
                    gameObject.SetActive(false);
                    break;
                case ParticleSystemStopAction.Destroy:
                    Destroy(gameObject);
                    break;
            }
        }
    }
}
