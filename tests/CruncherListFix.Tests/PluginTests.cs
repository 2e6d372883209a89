using BepInEx.Configuration;
using HarmonyLib;
using Xunit;

// Plugin.Load() runs once for the whole run: a second PatchAll would patch twice.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CruncherListFix.Tests;

public class PluginTests
{
    private static readonly string LoadOutput;
    private static readonly List<int> OwnedSeenBySpawnList = new();

    static PluginTests()
    {
        var console = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        new Plugin().Load();
        Console.SetOut(console);
        LoadOutput = output.ToString();

        new Harmony("tests").Patch(AccessTools.Method(typeof(ComputerOSMultiSelect), nameof(ComputerOSMultiSelect.SpawnList)),
            new HarmonyMethod(typeof(PluginTests), nameof(SeeOwned)) { after = new[] { PluginInfo.Guid } });
    }

    private static void SeeOwned() => OwnedSeenBySpawnList.Add(Player.Instance!.apartmentsOwned.Count);

    // A player with a passcode, and the login app on the cruncher of hotel room 7, which has an account of its own.
    private static (Player player, ComputerLogin login) Stay(bool rented)
    {
        var player = Player.Instance = new Player { humanID = 1, firstName = "Ada", surName = "Moss", passcode = new Passcode { digits = { 4, 2 } } };
        var room = new NewAddress { id = 7, inhabitants = { new Human { humanID = 2, firstName = "Room", surName = "Seven" } } };
        GameplayController.Instance = new GameplayController();
        if (rented) GameplayController.Instance.hotelGuests.Add(new GameplayController.HotelGuest { humanID = 1, addID = 7 });
        var node = new NewNode { gameLocation = new NewGameLocation { thisAsAddress = room } };
        return (player, new ComputerLogin { controller = new ComputerController { ic = new InteractableController { interactable = new Interactable { node = node } } } });
    }

    // Selects an account as a click does; returns the cruncher afterwards.
    private static ComputerController SignIn(bool rented, bool ownAccount = true, bool passcode = true, bool codeActive = false)
    {
        var (player, login) = Stay(rented);
        if (!passcode) player.passcode = null;
        login.inputCodeActive = codeActive;
        var option = new ComputerOSMultiSelect.OSMultiOption { human = ownAccount ? player : new Human { humanID = 2 } };
        login.loginSelection!.selected = new ComputerOSMultiSelectElement { option = option };
        login.OnNewUserSelected();
        return login.controller!;
    }

    [Fact]
    public void Load_AppliesEveryPatchAndSaysSo()
    {
        Assert.Contains("[Info   :Cruncher List Fix] Cruncher List Fix 1.1.0 loaded.", LoadOutput);
        Assert.Equal(4, Harmony.GetAllPatchedMethods().Count(m => Harmony.GetPatchInfo(m).Owners.Contains(PluginInfo.Guid)));
    }

    [Fact]
    public void Settings_ComeFromTheCfgFileElseTheDefaults()
    {
        var path = Path.GetTempFileName();
        File.WriteAllText(path, "[Fixes]\nHotelRoomLogin = false\n[Debug]\nDebugLogging = true\n");
        var fromFile = new Settings(new ConfigFile(path));
        File.Delete(path);
        var defaults = new Settings(new ConfigFile(path));
        Assert.Equal((false, true), (fromFile.HotelRoomLogin.Value, fromFile.DebugLogging.Value));
        Assert.Equal((true, false), (defaults.HotelRoomLogin.Value, defaults.DebugLogging.Value));
    }

    [Fact]
    public void ListFix_TakesOwnedApartmentsOutOnlyWhileAnAppBuildsItsList()
    {
        var (player, login) = Stay(rented: false);
        NewAddress home = new() { id = 3 }, office = new() { id = 4 };
        player.apartmentsOwned.AddRange(new[] { home, office });
        OwnedSeenBySpawnList.Clear();

        new VMailApp().OnSetup();
        login.OnSetup();
        Assert.Equal(new[] { home, office }, player.apartmentsOwned);

        // An OnSetup that fails still ends its scope.
        Assert.ThrowsAny<Exception>(() => new ComputerLogin().OnSetup());
        new ComputerOSMultiSelect().UpdateElements(new());
        Assert.Equal(new[] { 0, 0, 2 }, OwnedSeenBySpawnList);
    }

    [Fact]
    public void HotelLogin_YourAccountSignsYouInWithYourPasscodeOrAtOnce()
    {
        foreach (var passcode in new[] { true, false })
        {
            var cruncher = SignIn(rented: true, passcode: passcode);
            Assert.Same(Player.Instance, cruncher.loggedInAs);
            Assert.True(cruncher.appExited);
        }
    }

    [Fact]
    public void HotelLogin_NoSignInForAnotherAccountARoomNotYoursACodeBeingEnteredOrTheSettingOff()
    {
        Assert.Null(SignIn(rented: true, ownAccount: false).loggedInAs);
        Assert.Null(SignIn(rented: false).loggedInAs);
        Assert.Null(SignIn(rented: true, codeActive: true).loggedInAs);

        Plugin.Cfg.HotelRoomLogin.Value = false;
        try { Assert.Null(SignIn(rented: true).loggedInAs); }
        finally { Plugin.Cfg.HotelRoomLogin.Value = true; }
    }
}
