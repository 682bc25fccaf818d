/*
 * Destroys a game object that may already be gone: a null or destroyed object is left alone, and a
 * failure is logged, never thrown.
 */
using System;
using UnityEngine;

namespace SwarmKit.Services
{
    public static class UnityObjectExtensions
    {
        /// <summary>Détruit l'objet s'il existe encore, sans jamais lever d'exception.</summary>
        public static void SafeDestroy(this GameObject target)
        {
            try
            {
                // Unity's own null test, which a destroyed object also passes.
                if (target != null)
                {
                    UnityEngine.Object.Destroy(target);
                }
            }
            catch (Exception ex)
            {
                SwarmKitLog.Debug($"Destruction de '{target?.name}' : {ex.Message}");
            }
        }
    }
}
