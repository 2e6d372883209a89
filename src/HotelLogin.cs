using System;
using HarmonyLib;

namespace CruncherListFix;

/// <summary>
/// On a player's cruncher inside a hotel room they rented, logs the renting guest in
/// automatically — the same as on their own computer — for as long as the room is rented.
/// The rent is checked in OnSetup, and the sign-in runs through the game's own sign-in
/// once the player's own account is selected.
/// </summary>
public static class HotelLogin
{
    /// <summary>
    /// Whether the local player rents the hotel room this cruncher stands in. The game's
    /// hotel guests are matched against the player and the room's address.
    /// </summary>
    internal static bool RentedByPlayer(ComputerController? controller)
    {
        var player = Player.Instance;
        var gc = GameplayController.Instance;
        // Any missing link in this chain gives null, and so false.
        var address = controller?.ic?.interactable?.node?.gameLocation?.thisAsAddress;
        if (player == null || gc == null || address == null) return false;

        var guests = gc.hotelGuests;
        if (guests == null) return false;
        foreach (var guest in guests)
            if (guest != null && guest.humanID == player.humanID && guest.addID == address.id)
                return true;

        return false;
    }

    /// <summary>
    /// The login selection of a rented room's cruncher while its OnSetup runs.
    /// </summary>
    private static IntPtr _loginList = IntPtr.Zero;

    [HarmonyPatch(typeof(ComputerLogin), nameof(ComputerLogin.OnSetup))]
    public static class Scope
    {
        [HarmonyPrefix]
        public static void Prefix(ComputerLogin __instance)
        {
            // Cleared first, since a postfix does not run when the original throws and could leave
            // a stale pointer behind.
            _loginList = IntPtr.Zero;

            try
            {
                if (!Plugin.Cfg.HotelRoomLogin.Value) return;

                var list = __instance.loginSelection;
                if (list == null || !RentedByPlayer(__instance.controller)) return;

                // AddAccount matches this in the SpawnList that OnSetup leads into.
                _loginList = list.Pointer;
            }
            catch (Exception e) { Plugin.Log.LogWarning($"Could not check for a rented hotel room: {e}"); }
        }

        [HarmonyPostfix]
        public static void Postfix() => _loginList = IntPtr.Zero;
    }

    /// <summary>
    /// Adds the player's own account to a rented room's login list as it is spawned.
    /// </summary>
    [HarmonyPatch(typeof(ComputerOSMultiSelect), nameof(ComputerOSMultiSelect.SpawnList))]
    public static class AddAccount
    {
        [HarmonyPrefix]
        public static void Prefix(ComputerOSMultiSelect __instance)
        {
            if (__instance.Pointer != _loginList) return;

            try
            {
                var player = Player.Instance;
                if (player == null) return;

                // Already listed means done, so a repeated spawn never duplicates the row.
                foreach (var option in __instance.allOptions)
                    if (option?.human?.humanID == player.humanID) return;

                // Added before the original spawns rows, so the row appears, last: "R. Seven, A.
                // Moss".
                __instance.allOptions.Add(new ComputerOSMultiSelect.OSMultiOption { text = player.GetInitialledName(), human = player });

                if (Plugin.Cfg.DebugLogging.Value)
                    Plugin.Log.LogInfo("added your account to the hotel room's login list");
            }
            catch (Exception e) { Plugin.Log.LogWarning($"Could not add your account to the hotel room's login list: {e}"); }
        }
    }

    /// <summary>
    /// When the player's own account is selected, signs in through the game's own sign-in.
    /// </summary>
    [HarmonyPatch(typeof(ComputerLogin), nameof(ComputerLogin.OnNewUserSelected))]
    public static class LogIn
    {
        [HarmonyPostfix]
        public static void Postfix(ComputerLogin __instance)
        {
            try
            {
                if (!Plugin.Cfg.HotelRoomLogin.Value) return;

                // The selected account must be the player's own.
                var human = __instance.loginSelection?.selected?.option?.human;
                if (human == null || !human.isPlayer) return;

                // Not while a code is already being entered.
                if (__instance.inputCodeActive) return;

                var controller = __instance.controller;
                // The rent is checked again here, so a room no longer rented signs nobody in.
                if (controller == null || !RentedByPlayer(controller)) return;

                var digits = human.passcode?.GetDigits();
                // A passcode goes through the game's sign-in with a key delay of 0.1. A null or
                // empty one logs in directly and leaves the app.
                if (digits != null && digits.Count > 0)
                    __instance.OnInputCode(digits, 0.1f);
                else
                {
                    controller.SetLoggedIn(human);
                    controller.OnAppExit();
                }
            }
            catch (Exception e) { Plugin.Log.LogWarning($"Could not log you in on the hotel room cruncher: {e}"); }
        }
    }
}
