// The start: does BepInEx's part (Load) and the game's (one stay).
using CruncherListFix;

// Load runs before any game object is built, so the plugin is set up before the game calls below
// reach it.
new Plugin().Load();

// humanID 1 matches the hotel guest record below, and the digits 4, 2 are what the stub's
// OnInputCode compares a typed code against.
var player = Player.Instance = new Player { humanID = 1, name = "Ada Moss", passcode = new Passcode { digits = { 4, 2 } } };
player.apartmentsOwned.AddRange(new[] { new NewAddress { id = 1 }, new NewAddress { id = 2 } });
var room = new NewAddress { id = 7, inhabitants = { new Human { humanID = 2, name = "Room Seven" } } };
// This record ties humanID 1 to address id 7, the room built above, so the player counts as the
// room's guest.
GameplayController.Instance = new GameplayController { hotelGuests = { new HotelGuest { humanID = 1, addID = 7 } } };
var node = new NewNode { gameLocation = new NewGameLocation { thisAsAddress = room } };
var login = new ComputerLogin { controller = new ComputerController { ic = new InteractableController { interactable = new Interactable { node = node } } } };

login.OnSetup();
var list = login.loginSelection;
Console.WriteLine("Hotel room login: " + string.Join(", ", list.allOptions.Select(o => o.text)));
// Picks the row whose option is the player's account; Find gives null if that account was not
// listed.
list.selected = list.spawned.Find(row => row.option.human == player);
// The stub's OnNewUserSelected is empty, so a name printed next can only come from code run around
// this call.
login.OnNewUserSelected();
Console.WriteLine("Logged in: " + (login.controller.loggedInAs?.GetInitialledName() ?? "nobody"));

// VMail builds its list through the same SpawnList; the line after shows the owned apartments
// still read 1, 2.
new VMailApp().OnSetup();
Console.WriteLine("Mail at home; owned apartments: " + string.Join(", ", player.apartmentsOwned.Select(a => a.id)));
