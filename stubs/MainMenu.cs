/*
 * Stand-in for the game's main menu (Il2CppContent.UI.Menus.Main.Scripts): a component that says
 * whether the menu is shown; the host program shows and hides it.
 */
using UnityEngine;

namespace Il2CppContent.UI.Menus.Main.Scripts
{
    public sealed class MainMenu : MonoBehaviour
    {
        public bool IsVisible { get; set; }
    }
}
