// Stand-in for the Unity engine's particle system (UnityEngine.ParticleSystem): no particles are simulated, only how long the system plays and stays alive.
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        // Settings (the main module writes here).
        private float _duration = 5f;
        private bool _loop = true;
        /// <summary>
        /// Always true here; Unity lets main.playOnAwake turn it off.
        /// </summary>
        private bool _playOnAwake = true;
        private MinMaxCurve _startLifetime = new MinMaxCurve(5f);
        private MinMaxCurve _startSpeed = new MinMaxCurve(5f);
        /// <summary>
        /// Always 1 here; Unity lets main.simulationSpeed change it.
        /// </summary>
        private float _simulationSpeed = 1f;

        // State, on the system's own clock (scaled game time times simulationSpeed).
        private float _clock;
        private bool _emitting;
        private bool _paused;
        private bool _stopped = true;
        private float _playStart;
        private float _aliveUntil;

        // A start value: one constant, or a lower and an upper one; the one constant is the upper one.
        public struct MinMaxCurve
        {
            private float _constantMin;
            private float _constantMax;

            public MinMaxCurve(float constant)
            {
                _constantMin = 0f;
                _constantMax = constant;
            }

            public float constantMin { get => _constantMin; set => _constantMin = value; }
            public float constantMax { get => _constantMax; set => _constantMax = value; }

            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        // A view of the system's settings: setting a property writes into the system, as in Unity.
        public struct MainModule
        {
            private readonly ParticleSystem _system;

            internal MainModule(ParticleSystem system) { _system = system; }

            public float duration { get => _system._duration; set => _system._duration = Mathf.Max(0.05f, value); }
            public bool loop { get => _system._loop; set => _system._loop = value; }
            public MinMaxCurve startLifetime { get => _system._startLifetime; set => _system._startLifetime = value; }
            public MinMaxCurve startSpeed { get => _system._startSpeed; set => _system._startSpeed = value; }
        }

        public MainModule main => new MainModule(this);

        public bool isPlaying => !_paused && !_stopped && (_emitting || _clock < _aliveUntil);

        public bool IsAlive() => IsAlive(true);

        public bool IsAlive(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                if (ps._emitting || ps._clock < ps._aliveUntil) return true;
            }
            return false;
        }

        public void Play() => Play(true);

        public void Play(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren)) ps.PlayOne();
        }

        public void Stop() => Stop(true);

        // Emission stops; particles already out live on until their lifetime ends.
        public void Stop(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                ps._emitting = false;
                ps._paused = false;
                ps._stopped = true;
            }
        }

        public void Pause() => Pause(true);

        public void Pause(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren)) ps._paused = true;
        }

        public void Clear() => Clear(true);

        public void Clear(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren)) ps._aliveUntil = ps._clock;
        }

        public void Emit(int count)
        {
            // Unlike Unity, no particles are made: the system only stays alive one upper start
            // lifetime longer.
            if (count > 0) _aliveUntil = Mathf.Max(_aliveUntil, _clock + _startLifetime.constantMax);
        }

        private void PlayOne()
        {
            if (_paused && !_stopped)
            {
                _paused = false;
                return;
            }
            _paused = false;
            _stopped = false;
            _emitting = true;
            _playStart = _clock;
            _aliveUntil = Mathf.Max(_aliveUntil, _clock + _startLifetime.constantMax);
        }

        private ParticleSystem[] Systems(bool withChildren)
        {
            if (!withChildren || gameObject == null) return new[] { this };
            return GetComponentsInChildren<ParticleSystem>(true);
        }

        private void OnEnable()
        {
            if (_playOnAwake) PlayOne();
        }

        // A deactivated system loses its particles.
        private void OnDisable()
        {
            _emitting = false;
            _paused = false;
            _stopped = true;
            _aliveUntil = _clock;
        }

        private void Update()
        {
            if (_paused) return;
            _clock += Time.deltaTime * _simulationSpeed;
            if (!_emitting) return;
            float emitEnd = _loop ? _clock : Mathf.Min(_clock, _playStart + _duration);
            _aliveUntil = Mathf.Max(_aliveUntil, emitEnd + _startLifetime.constantMax);
            if (!_loop && _clock >= _playStart + _duration) _emitting = false;
        }
    }

    public sealed class ParticleSystemRenderer : Renderer
    {
    }
}
