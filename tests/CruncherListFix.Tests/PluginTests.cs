using BepInEx.Configuration;
using HarmonyLib;
using Xunit;

// Plugin.Load() runs once for the whole run: a second PatchAll would patch twice.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CruncherListFix.Tests;

public class PluginTests
{
    private static readonly StringWriter Log = new();
    private static readonly List<int> OwnedSeenBySpawnList = new();

    static PluginTests()
    {
        Console.SetOut(Log);
        new Plugin().Load();

        new Harmony("tests").Patch(AccessTools.Method(typeof(ComputerOSMultiSelect), nameof(ComputerOSMultiSelect.SpawnList)),
            new HarmonyMethod(typeof(PluginTests), nameof(SeeOwned)) { after = new[] { PluginInfo.Guid } });
    }

    private static void SeeOwned() => OwnedSeenBySpawnList.Add(Player.Instance!.apartmentsOwned.Count);

    // The player, with a passcode, opens the login app on the cruncher of hotel room 7, which has an account of its own.
    private static ComputerLogin OpenLogin(bool rented)
    {
        Player.Instance = new Player { humanID = 1, firstName = "Ada", surName = "Moss", passcode = new Passcode { digits = { 4, 2 } } };
        GameplayController.Instance = new GameplayController();
        if (rented) GameplayController.Instance.hotelGuests.Add(new GameplayController.HotelGuest { humanID = 1, addID = 7 });
        var room = new NewAddress { id = 7, inhabitants = { new Human { humanID = 2, firstName = "Room", surName = "Seven" } } };
        var node = new NewNode { gameLocation = new NewGameLocation { thisAsAddress = room } };
        var login = new ComputerLogin { controller = new ComputerController { ic = new InteractableController { interactable = new Interactable { node = node } } } };
        login.OnSetup();
        return login;
    }

    private static IEnumerable<string> Rows(ComputerLogin login) => login.loginSelection!.allOptions.Select(o => o.text);

    // Clicks the row of an account, then tells who is logged in.
    private static Human? Select(ComputerLogin login, Human? human)
    {
        login.loginSelection!.selected = login.loginSelection.spawned.Find(row => row.option!.human == human);
        login.OnNewUserSelected();
        return login.controller!.loggedInAs;
    }

    [Fact]
    public void Load_AppliesEveryPatchAndSaysSo()
    {
        Assert.Contains("[Info   :Cruncher List Fix] Cruncher List Fix 1.1.0 loaded.", Log.ToString());
        Assert.Equal(4, Harmony.GetAllPatchedMethods().Count(m => Harmony.GetPatchInfo(m).Owners.Contains(PluginInfo.Guid)));
    }

    [Fact]
    public void Settings_ComeFromTheCfgFileElseTheDefaults()
    {
        var path = Path.GetTempFileName();
        File.WriteAllText(path, "[Fixes]\nHotelRoomLogin = false\n[Debug]\nDebugLogging = true");
        var fromFile = new Settings(new ConfigFile(path));
        var defaults = new Settings(new ConfigFile(path + ".none"));
        Assert.Equal((false, true), (fromFile.HotelRoomLogin.Value, fromFile.DebugLogging.Value));
        Assert.Equal((true, false), (defaults.HotelRoomLogin.Value, defaults.DebugLogging.Value));
    }

    [Fact]
    public void ListFix_TakesOwnedApartmentsOutOnlyWhileAnAppBuildsItsList()
    {
        var login = OpenLogin(rented: false);
        NewAddress home = new() { id = 3 }, office = new() { id = 4 };
        Player.Instance!.apartmentsOwned.AddRange(new[] { home, office });
        OwnedSeenBySpawnList.Clear();

        new VMailApp().OnSetup();
        login.OnSetup();
        Assert.Equal(new[] { home, office }, Player.Instance.apartmentsOwned);

        // An OnSetup that fails still ends its scope.
        Assert.ThrowsAny<Exception>(() => new ComputerLogin().OnSetup());
        new ComputerOSMultiSelect().UpdateElements(new());
        Assert.Equal(new[] { 0, 0, 2 }, OwnedSeenBySpawnList);
    }

    [Fact]
    public void HotelLogin_InYourRoomYourAccountIsListedAndSignsYouIn()
    {
        var login = OpenLogin(rented: true);
        Assert.Equal(new[] { "R. Seven", "A. Moss" }, Rows(login));
        Assert.Same(Player.Instance, Select(login, Player.Instance));

        login = OpenLogin(rented: true);
        Player.Instance!.passcode = null;
        Assert.Same(Player.Instance, Select(login, Player.Instance));
        Assert.True(login.controller!.appExited);
    }

    [Fact]
    public void HotelLogin_NotInARoomNotYoursForAnotherAccountWhileACodeIsEnteredOrWithTheSettingOff()
    {
        Assert.Equal(new[] { "R. Seven" }, Rows(OpenLogin(rented: false)));

        var login = OpenLogin(rented: true);
        GameplayController.Instance!.hotelGuests.Clear();
        Assert.Null(Select(login, Player.Instance));

        login = OpenLogin(rented: true);
        Assert.Null(Select(login, login.loginSelection!.allOptions[0].human));
        login.inputCodeActive = true;
        Assert.Null(Select(login, Player.Instance));

        Plugin.Cfg.HotelRoomLogin.Value = false;
        try { Assert.Equal(new[] { "R. Seven" }, Rows(OpenLogin(rented: true))); }
        finally { Plugin.Cfg.HotelRoomLogin.Value = true; }
    }
}
