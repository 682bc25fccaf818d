/*
 * The SwarmKit mods' log, written through MelonLoader's logger; Debug lines go to its debug level.
 */
using System;
using MelonLoader;

namespace SwarmKit.Services
{
    /// <summary>Journal commun des mods SwarmKit.</summary>
    public static class SwarmKitLog
    {
        public static void Info(string message) => MelonLogger.Msg(message);

        /// <summary>Détails écrits seulement au niveau de débogage.</summary>
        public static void Debug(string message) => MelonDebug.Msg(message);

        public static void Error(string message, Exception ex) => MelonLogger.Error($"{message} : {ex}");
    }
}
