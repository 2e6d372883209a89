using System.Collections.Generic;
using HarmonyLib;

namespace CruncherListFix;

public static class ListFix
{
    /// <summary>
    /// Set while the mail or login app's OnSetup runs, when the lists it spawns are built.
    /// </summary>
    private static bool _buildingList;

    /// <summary>
    /// Marks the mail app's OnSetup as building a list.
    /// </summary>
    [HarmonyPatch(typeof(VMailApp), nameof(VMailApp.OnSetup))]
    public static class MailScope
    {
        [HarmonyPrefix]
        public static void Prefix() => _buildingList = true;

        /// <summary>
        /// A finalizer runs even when OnSetup throws, so the flag cannot stay set and make later
        /// SpawnList calls empty the list.
        /// </summary>
        [HarmonyFinalizer]
        public static void Finalizer() => _buildingList = false;
    }

    /// <summary>
    /// Marks the login app's OnSetup as building a list.
    /// </summary>
    [HarmonyPatch(typeof(ComputerLogin), nameof(ComputerLogin.OnSetup))]
    public static class LoginScope
    {
        [HarmonyPrefix]
        public static void Prefix() => _buildingList = true;

        [HarmonyFinalizer]
        public static void Finalizer() => _buildingList = false;
    }

    /// <summary>
    /// While a list is built, empties the player's owned apartments for SpawnList and
    /// restores them afterwards in their saved order.
    /// </summary>
    [HarmonyPatch(typeof(ComputerOSMultiSelect), nameof(ComputerOSMultiSelect.SpawnList))]
    public static class Spawn
    {
        [HarmonyPrefix]
        public static void Prefix(out List<NewAddress>? __state)
        {
            __state = null;
            // Outside these two setups SpawnList runs untouched and the postfix sees a null state.
            if (!_buildingList) return;

            var owned = Player.Instance?.apartmentsOwned;
            if (owned == null || owned.Count == 0) return;

            // Copy before clearing, since owned is the same list that gets emptied.
            var saved = new List<NewAddress>();
            foreach (var address in owned)
                saved.Add(address);

            owned.Clear();
            __state = saved;
        }

        [HarmonyPostfix]
        public static void Postfix(List<NewAddress>? __state)
        {
            if (__state == null) return;

            var owned = Player.Instance?.apartmentsOwned;
            if (owned == null) return;

            // Cleared again so anything added during SpawnList is dropped and no address appears
            // twice.
            owned.Clear();
            foreach (var address in __state) owned.Add(address);

            if (Plugin.Cfg.DebugLogging.Value)
                Plugin.Log.LogInfo($"kept the list whole, restored {__state.Count} owned apartments");
        }
    }
}
