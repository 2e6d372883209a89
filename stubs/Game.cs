// Stand-in for the game Shadows of Doubt: what the plugin reads and patches, and the game's
// calls that lead into the patched methods.
using Il2CppInterop.Runtime;

public class Passcode { public List<int> digits = new(); public List<int> GetDigits() => digits; }

public class Human
{
    public int humanID;
    public bool isPlayer;
    public string name = "";
    public Passcode? passcode;

    public string GetInitialledName() => $"{name[0]}. {name.Split(' ')[^1]}";
}

public class Player : Human
{
    public static Player? Instance;
    public List<NewAddress> apartmentsOwned = new();

    public Player() => isPlayer = true;
}

public class NewAddress { public int id; public List<Human> inhabitants = new(); }

public class GameplayController
{
    public static GameplayController? Instance;
    public List<HotelGuest> hotelGuests = new();
}

public class HotelGuest { public int humanID, addID; }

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

    public void OnSetup()
    {
        var inhabitants = controller!.ic!.interactable!.node!.gameLocation!.thisAsAddress!.inhabitants;
        loginSelection!.UpdateElements(inhabitants.Select(h => new ComputerOSMultiSelect.OSMultiOption { text = h.GetInitialledName(), human = h }).ToList());
    }

    public void OnNewUserSelected() { }

    // The game's sign-in: the selected account's passcode logs it in.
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

    public void OnSetup() => threadSelection.UpdateElements(new List<ComputerOSMultiSelect.OSMultiOption>());
}
