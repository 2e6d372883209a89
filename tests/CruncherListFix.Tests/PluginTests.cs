/*
 * Tests check the plugin against the stub game: its load message, its config binding, the list fix
 * that empties the player's owned apartments only while an app spawns its list, and the hotel-room
 * login. A static constructor loads the plugin once and adds a test prefix on SpawnList, ordered
 * after the plugin's patches, which records how many owned apartments each spawn sees. The tests
 * share static state (Player.Instance, GameplayController.Instance, Plugin.Cfg, the captured
 * console), so parallel runs are turned off. OpenLogin rebuilds the scene for each check, and
 * Select clicks a row.
 */
using BepInEx.Configuration;
using HarmonyLib;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CruncherListFix.Tests;

public class PluginTests
{
    /// <summary>
    /// Console output goes here for the whole run, so Load_SaysSo can find the line written during
    /// the static constructor.
    /// </summary>
    private static readonly StringWriter Log = new();
    /// <summary>
    /// One entry per SpawnList call: the player's owned-apartment count at that moment.
    /// </summary>
    private static readonly List<int> OwnedSeenBySpawnList = new();

    // Load() runs once, as BepInEx calls it: a second PatchAll would patch twice.
    static PluginTests()
    {
        // Redirected before Load so that its log line is captured.
        Console.SetOut(Log);
        new Plugin().Load();
        // Ordering after the plugin's GUID makes Harmony run this prefix after the plugin's own,
        // so it sees the list as the plugin leaves it.
        new Harmony("tests").Patch(AccessTools.Method(typeof(ComputerOSMultiSelect), "SpawnList"),
            new HarmonyMethod(typeof(PluginTests), nameof(SeeOwned)) { after = new[] { PluginInfo.Guid } });
    }

    /// <summary>
    /// Player.Instance must be set before any SpawnList call, which OpenLogin does.
    /// </summary>
    private static void SeeOwned() => OwnedSeenBySpawnList.Add(Player.Instance.apartmentsOwned.Count);

    // The player opens the login app in hotel room 7, which has an account of its own.
    private static ComputerLogin OpenLogin(bool rented)
    {
        // A fresh player each time, so owned apartments and login state don't carry over between
        // tests.
        Player.Instance = new Player { humanID = 1, name = "Ada Moss", passcode = new Passcode { digits = { 4, 2 } } };
        GameplayController.Instance = new GameplayController();
        // humanID 1 and addID 7 match this player and the room's id. Without the record, the
        // player is no guest of room 7.
        if (rented) GameplayController.Instance.hotelGuests.Add(new HotelGuest { humanID = 1, addID = 7 });
        var room = new NewAddress { id = 7, inhabitants = { new Human { humanID = 2, name = "Room Seven" } } };
        var node = new NewNode { gameLocation = new NewGameLocation { thisAsAddress = room } };
        var login = new ComputerLogin { controller = new ComputerController { ic = new InteractableController { interactable = new Interactable { node = node } } } };
        login.OnSetup();
        return login;
    }

    // Clicks the row of an account, then tells who is logged in.
    private static Human Select(ComputerLogin login, Human human)
    {
        // Find gives null when the account wasn't listed, which leaves nothing selected.
        login.loginSelection.selected = login.loginSelection.spawned.Find(row => row.option.human == human);
        login.OnNewUserSelected();
        return login.controller.loggedInAs;
    }

    [Fact]
    public void Load_SaysSo()
    {
        Assert.Contains("[Info   :Cruncher List Fix] Cruncher List Fix 1.1.0 loaded.", Log.ToString());
    }

    [Fact]
    public void Settings_ComeFromTheCfgFileElseTheDefaults()
    {
        File.WriteAllText("set.cfg", "[Fixes]\nHotelRoomLogin = false\n[Debug]\nDebugLogging = true");
        var set = new Settings(new ConfigFile("set.cfg"));
        var defaults = new Settings(new ConfigFile("none.cfg"));
        // The file gives (false, true). The missing none.cfg falls back to the defaults, expected
        // here as (true, false).
        Assert.Equal((false, true, true, false), (set.HotelRoomLogin.Value, set.DebugLogging.Value, defaults.HotelRoomLogin.Value, defaults.DebugLogging.Value));
    }

    [Fact]
    public void ListFix_TakesOwnedApartmentsOutOnlyWhileAnAppBuildsItsList()
    {
        var login = OpenLogin(rented: false);
        NewAddress home = new(), office = new();
        Player.Instance.apartmentsOwned.AddRange(new[] { home, office });
        OwnedSeenBySpawnList.Clear();

        new VMailApp().OnSetup();
        login.OnSetup();
        Assert.Equal(new[] { home, office }, Player.Instance.apartmentsOwned);
        new ComputerOSMultiSelect().UpdateElements(new());
        // There are three spawns. VMail sees 0 and login sees 0, but a bare list built outside an
        // app sees 2. The assert above shows both apartments are back afterwards.
        Assert.Equal(new[] { 0, 0, 2 }, OwnedSeenBySpawnList);
    }

    [Fact]
    public void HotelLogin_InYourRoomOnlyYourAccountIsListedAndSignsYouIn()
    {
        var login = OpenLogin(rented: true);
        // The room's own account comes first. The player's is appended after it, named by
        // GetInitialledName.
        Assert.Equal(new[] { "R. Seven", "A. Moss" }, login.loginSelection.allOptions.Select(o => o.text));
        Assert.Same(Player.Instance, Select(login, Player.Instance));

        // Not in a room not yours, for another account, while a code is entered, or with the setting off.
        Assert.Null(Select(OpenLogin(rented: false), Player.Instance));
        login = OpenLogin(rented: true);
        // allOptions[0] is the room's own account, so picking it logs no one in.
        Assert.Null(Select(login, login.loginSelection.allOptions[0].human));
        // While a code is being typed, selecting the player's row must not log in.
        login.inputCodeActive = true;
        Assert.Null(Select(login, Player.Instance));

        Plugin.Cfg.HotelRoomLogin.Value = false;
        login = OpenLogin(rented: true);
        // The setting is restored before the assert: the list was already built with it off, and a
        // failing assert would otherwise leave it off for later tests.
        Plugin.Cfg.HotelRoomLogin.Value = true;
        Assert.Single(login.loginSelection.allOptions);
    }
}
