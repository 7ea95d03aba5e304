/*
 * Wraps the AudioSource on the same GameObject so cutscene code can set a clip, play it, stop it
 * and clear it. Stop, LoadCutsceneAudio and Play each run Initialize first if needed, so they work
 * even before Unity calls Start. Unload does not initialize, and it also runs from OnDestroy.
 */
using UnityEngine;

namespace FENVIBEX.Common
{
    public class CutsceneAudio : MonoBehaviour
    {
        private AudioSource _audioSource;
        /// <summary>
        /// Set by Play and cleared by Stop. It is set even when no AudioSource was found.
        /// </summary>
        private bool _isPlaying = false;

        private bool _isInitialized = false;

        #region Accessors

        public bool IsPlaying
        {
            get { return _isPlaying; }
        }

        #endregion

        #region MonoBehaviour functions

        void Start()
        {
            if (!_isInitialized) Initialize();
        }

        void OnDestroy()
        {
            Unload();
        }

        #endregion


        #region Public methods

        public void Stop()
        {
            if (!_isInitialized) Initialize();

            if (this._audioSource != null)
                this._audioSource.Stop();
            _isPlaying = false;
        }

        public void LoadCutsceneAudio(AudioClip clip)
        {
            if (!_isInitialized) Initialize();

            if (this._audioSource != null)
                this._audioSource.clip = clip;
        }

        public void Play()
        {
            if (!_isInitialized) Initialize();

            if (this._audioSource != null)
                this._audioSource.Play();
            _isPlaying = true;
        }

        public void Unload()
        {
            if (this._audioSource != null)
                this._audioSource.clip = null;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Idempotent. The AudioSource is looked up once and cached; if the GameObject has none,
        /// the cached value stays null and every later call skips the audio step.
        /// </summary>
        private void Initialize()
        {
            if (_isInitialized)
                return;

            this._audioSource = GetComponent<AudioSource>();

            _isInitialized = true;
        }

        #endregion
    }
}
