/*
 * Shows a spawner's build progress through shader properties on this object's material, with an
 * optional seconds-left text. Init must run before RegistrateObject because it resolves the
 * property ids and the material; when the local player is not the main player, Init registers the
 * parent spawner itself. Once a spawner is registered, Update sets progress to the elapsed share
 * of spawnDuration each frame, and Stop disables those updates.
 */
using Assets._Scripts.All.Abstract.Interfaces;
using UnityEngine;
using Assets._Scripts.Game.GamePlayer.TimeActions;

namespace Assets._Scripts.Game
{
    public class BuildingProgress : MonoBehaviour, IInitializable
    {
        public bool VisualizeTime;

        [SerializeField]
        TextMesh TimeSec;

        Renderer _renderer;
        Material _material;
        ObjectSpawnAction _spawn;

        /// <summary>
        /// Shared by all instances, so the property ids are looked up once per run.
        /// </summary>
        static bool _isIntFilds;
        static int _followProgressId;
        static int _progressId;
        static int _separatorId;

        static void InitFilds()
        {
            if (_isIntFilds) return;
            _isIntFilds = true;

            _followProgressId = Shader.PropertyToID("_FollowProgress");
            _progressId = Shader.PropertyToID("_Progress");
            _separatorId = Shader.PropertyToID("_Separator");
        }



        public virtual void RegistrateObject(ObjectSpawnAction spawner)
        {
            transform.rotation = Quaternion.Euler(60, -135, 0);
            enabled = true;
            _spawn = spawner;

            _material.SetFloat(_followProgressId, 0);
            _material.SetFloat(_progressId, 0);



            // One division per 4 seconds of spawn time, plus one, capped at 8; for example, a 12 s
            // spawn gives 4, so the separator is 0.25.
            float divisions = 1 + spawner.spawnDuration / 4;
            if (divisions > 8) divisions = 8;
            _material.SetFloat(_separatorId, 1f / divisions);
        }
        public void Stop()
        {
            enabled = false;
        }

        public void Init()
        {
            InitFilds();
            _renderer = GetComponent<Renderer>();
            // Renderer.material gives this renderer its own material instance, so the property
            // changes do not reach other objects.
            _material = _renderer.material;
            TimeSec.gameObject.SetActive(VisualizeTime);

            if (!NetServices.Instance.IsMainPlayer)
                RegistrateObject(this.GetComponentInParent<ObjectSpawnAction>());
        }

        private void Update()
        {
            // Nothing is shown until a spawner is registered.
            if (!_spawn) return;
            if (VisualizeTime)
            {
               TimeSec.text = string.Format("{0:#0}s.", _spawn.TimeLeft);
            }



            // For example, 3 s left of 12 gives progress 0.75.
            _material.SetFloat(_progressId, 1 - _spawn.TimeLeft / _spawn.spawnDuration);
        }
    }
}
