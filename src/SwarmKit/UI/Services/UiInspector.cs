/*
 * Finds the game's live menus among the loaded objects.
 */
using UnityEngine;

namespace SwarmKit.UI.Services
{
    public static class UiInspector
    {
        /// <summary>Le menu T du jeu actuellement chargé, ou null s'il n'y en a pas.</summary>
        public static T Menu<T>() where T : MonoBehaviour => Object.FindObjectOfType<T>();
    }
}
