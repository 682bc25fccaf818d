/*
 * Base class of the SwarmKit mods: maps MelonLoader's callbacks and Unity's scene-load report to
 * the hooks a mod overrides. OnGameReady runs once, after the first scene has loaded, and
 * OnSceneLoaded at every scene load, before it; OnModShutdown runs when the mod is deinitialized.
 */
using MelonLoader;
using UnityEngine.SceneManagement;

namespace SwarmKit
{
    /// <summary>
    /// Mod SwarmKit : le cycle de vie de MelonLoader ramené à quelques points d'entrée.
    /// </summary>
    public abstract class SwarmKitMod : MelonMod
    {
        private bool _gameReady;

        public override void OnInitializeMelon()
        {
            SceneManager.sceneLoaded += HandleSceneLoaded;
            OnModInitialize();
        }

        public override void OnUpdate() => OnModUpdate();

        public override void OnDeinitializeMelon()
        {
            SceneManager.sceneLoaded -= HandleSceneLoaded;
            OnModShutdown();
        }

        private void HandleSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            OnSceneLoaded(scene);
            if (!_gameReady)
            {
                _gameReady = true;
                OnGameReady();
            }
        }

        protected virtual void OnModInitialize() { }
        protected virtual void OnGameReady() { }
        protected virtual void OnModUpdate() { }
        protected virtual void OnSceneLoaded(Scene scene) { }
        protected virtual void OnModShutdown() { }
    }
}
