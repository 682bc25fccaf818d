/*
 * Names the mod for MelonLoader: ModMenuMod, under the name SwarmKit.ModMenu and this build's
 * version.
 */
using MelonLoader;

[assembly: MelonInfo(typeof(SwarmKit.ModMenu.ModMenuMod), "SwarmKit.ModMenu", SwarmKit.BuildStamp.Version, "SwarmKit")]
