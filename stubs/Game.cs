// Stand-in for the game Shadows of Doubt: the classes, fields and methods that the plugin reads
// and patches, and the game's own calls that lead into the patched methods.
using System.Runtime.CompilerServices;
using Il2CppInterop.Runtime;

public class Passcode { public List<int> digits = new(); public List<int> GetDigits() => digits; }

public class Human
{
    public int humanID;
    public bool isPlayer;
    public string firstName = "", surName = "";
    public Passcode? passcode;

    public string GetInitialledName() => $"{firstName[..1]}. {surName}";
}

public class Player : Human
{
    public static Player? Instance;
    public List<NewAddress> apartmentsOwned = new();

    public Player() => isPlayer = true;
}

public class NewAddress
{
    public int id;
    public List<Human> inhabitants = new();
}

public class GameplayController
{
    public static GameplayController? Instance;
    public List<HotelGuest> hotelGuests = new();

    public class HotelGuest { public int humanID, addID; }
}

public class NewGameLocation { public NewAddress? thisAsAddress; }
public class NewNode { public NewGameLocation? gameLocation; }
public class Interactable { public NewNode? node; }
public class InteractableController { public Interactable? interactable; }

public class ComputerController
{
    public InteractableController? ic;
    public Human? loggedInAs;
    public bool appExited;

    public void SetLoggedIn(Human human) => loggedInAs = human;
    public void OnAppExit() => appExited = true;
}

public class ComputerOSMultiSelectElement { public ComputerOSMultiSelect.OSMultiOption? option; }

public class ComputerOSMultiSelect : Il2CppObjectBase
{
    public List<OSMultiOption> allOptions = new();
    public List<ComputerOSMultiSelectElement> spawned = new();
    public ComputerOSMultiSelectElement? selected;

    public class OSMultiOption { public string text = ""; public Human? human; }

    public void UpdateElements(List<OSMultiOption> options)
    {
        allOptions = options;
        SpawnList();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SpawnList()
    {
        spawned.Clear();
        foreach (var option in allOptions) spawned.Add(new ComputerOSMultiSelectElement { option = option });
    }
}

public class ComputerLogin
{
    public ComputerController? controller;
    public ComputerOSMultiSelect? loginSelection = new();
    public bool inputCodeActive;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnSetup()
    {
        var options = new List<ComputerOSMultiSelect.OSMultiOption>();
        foreach (var human in controller!.ic!.interactable!.node!.gameLocation!.thisAsAddress!.inhabitants)
            options.Add(new ComputerOSMultiSelect.OSMultiOption { text = human.GetInitialledName(), human = human });
        loginSelection!.UpdateElements(options);
    }

    // A row was clicked: the game waits for the code.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnNewUserSelected() { }

    // The game's own sign-in: the code must be the selected account's passcode.
    public void OnInputCode(List<int> code, float keyDelay)
    {
        var human = loginSelection?.selected?.option?.human;
        if (human?.passcode == null || !human.passcode.GetDigits().SequenceEqual(code)) return;

        controller!.SetLoggedIn(human);
        controller.OnAppExit();
    }
}

public class VMailApp
{
    public ComputerOSMultiSelect threadSelection = new();

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnSetup() => threadSelection.UpdateElements(new List<ComputerOSMultiSelect.OSMultiOption>());
}
