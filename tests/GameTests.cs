/*
 * Drives the game manager's UI hook, a store, name generation, a tabbed menu, joystick joining, UI
 * value forwarders and a serial listener through their public methods and faked Input. It checks
 * scenes, saved data, state events, field text and exact log lines. Debug.messages entries carry a
 * level prefix such as "Log: " or "Warning: ". Several tests compare the whole list, so it is
 * expected to start empty.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class GameTests : EngineTest
{
    [Fact]
    public void GameManagerHookHandlesScenesSavesAndTheGameState()
    {
        // A fresh directory, so at first no saved data is found. It is deleted once the save round
        // trip has been checked.
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "manager-test-" + System.Guid.NewGuid());
        RC_GameManagerUIHook hook = new GameObject("manager", typeof(RC_GameManager)).AddComponent<RC_GameManagerUIHook>();
        GameObject prop = new GameObject("prop");
        hook.LoadData();
        Assert.True(Logged("Warning: No saved data found"));

        // Loading Level2 must destroy ordinary scene objects such as prop, while the hook's object
        // survives.
        hook.LoadScene("Level2");
        Host.Frame();
        Assert.Equal("Level2", SceneManager.GetActiveScene().name);
        Assert.True(prop == null && hook != null);
        // Saving in Level2, moving to Level3, then loading must bring back Level2.
        hook.SaveData();
        hook.LoadScene("Level3");
        hook.LoadData();
        Assert.Equal("Level2", SceneManager.GetActiveScene().name);
        Directory.Delete(Application.persistentDataPath, true);

        // Unloading the additive Extra scene leaves one scene. Reloading must rebuild Level2
        // without the newly made prop.
        SceneManager.LoadScene("Extra", LoadSceneMode.Additive);
        hook.UnloadScene("Extra");
        Assert.Equal(1, SceneManager.sceneCount);
        prop = new GameObject("prop");
        hook.ReloadScene();
        Host.Frame();
        Assert.True(prop == null);
        Assert.Equal("Level2", SceneManager.GetActiveScene().name);

        List<string> changes = new List<string>();
        RC_GameManager.GameStateChange record = (current, next) => changes.Add(current + ">" + next);
        RC_GameManager.OnGameStateChanged += record;
        // Two Escape taps, each pressed for one frame and released for one, must report
        // Playing>Paused and then Paused>Playing. The static event's handler is removed
        // afterwards.
        for (int i = 0; i < 2; i++)
        {
            Input.SetKey(KeyCode.Escape, true);
            Host.Frame();
            Input.SetKey(KeyCode.Escape, false);
            Host.Frame();
        }
        RC_GameManager.OnGameStateChanged -= record;
        Assert.Equal(new[] { "Playing>Paused", "Paused>Playing" }, changes);
    }

    [Fact]
    public void StoreRemovesCoinsOnlyWhenThereAreEnough()
    {
        StoreTest store = new GameObject("store", typeof(RC_Inventory)).AddComponent<StoreTest>();
        store.inventory = store.GetComponent<RC_Inventory>();
        store.inventory.items.Add(new RC_Inventory.Item { id = "GEM", count = 9 });
        store.inventory.items.Add(new RC_Inventory.Item { id = "COIN", count = 5 });
        // The test expects "coin" to find the item "COIN". The first removal of 3 leaves 2, and
        // the second finds too few and only warns.
        store.currencyId = "coin";

        store.RemoveCoins(3);
        store.RemoveCoins(3);
        Assert.Equal(2, store.inventory.items[1].count);
        Assert.Equal(new[] { "Log: Removed 3 of coin", "Warning: You do not have 3 coin" }, Debug.messages);
    }

    [Fact]
    public void NameGenerationFillsTheFieldsForEveryTypeAndGender()
    {
        NameGenerationTest names = new GameObject("names").AddComponent<NameGenerationTest>();
        names.firstNameInput = new GameObject("first").AddComponent<InputField>();
        names.lastNameInput = new GameObject("last").AddComponent<InputField>();
        // Tries all 9 name types with all 3 genders. Types 0, 1 and 8 must produce and write a
        // last name, and the rest must leave the field's "kept" text as it was.
        for (int type = 0; type < 9; type++)
            for (int gender = 0; gender < 3; gender++)
            {
                names.SetNameType(type);
                names.SetGender(gender);
                names.lastNameInput.text = "kept";
                names.GenerateFullName();
                Assert.Equal((NameGenerator.NameType)type, names.GetNameType());
                Assert.NotEmpty(names.firstName);
                Assert.Equal(names.firstName, names.firstNameInput.text);
                bool hasLast = type <= 1 || type == 8;
                Assert.Equal(hasLast, names.lastName.Length > 0);
                Assert.Equal(hasLast ? names.lastName : "kept", names.lastNameInput.text);
                Assert.True(Logged(names.firstName + " " + names.lastName));
            }

        // With 40 draws each, male and female real first names must never overlap, and each set
        // must contain more than one name.
        HashSet<string> male = new HashSet<string>(), female = new HashSet<string>();
        for (int i = 0; i < 40; i++)
        {
            male.Add(NameGenerator.RealFirstName(NameGenerator.Gender.Male));
            female.Add(NameGenerator.RealFirstName(NameGenerator.Gender.Female));
        }
        Assert.False(male.Overlaps(female));
        Assert.True(male.Count > 1 && female.Count > 1);
    }

    [Fact]
    public void TabbedMenuShowsOneTabAndHidesAll()
    {
        TabbedMenu menu = new GameObject("menu").AddComponent<TabbedMenu>();
        foreach (string id in new[] { "a", "b" })
            menu.tabs.Add(new TabbedMenu.MenuTab { m_id = id, m_button = new GameObject(id).AddComponent<Button>(), m_content = new GameObject(id + " content") });

        // Showing "b" makes its button non-interactable and its content active, the reverse of tab
        // "a". Hiding all tabs restores every button and hides all content.
        menu.ShowTab("b");
        Assert.True(menu.tabs[0].m_button.interactable && !menu.tabs[0].m_content.activeSelf);
        Assert.True(!menu.tabs[1].m_button.interactable && menu.tabs[1].m_content.activeSelf);
        menu.HideAllTabs();
        Assert.True(menu.tabs.TrueForAll(t => t.m_button.interactable && !t.m_content.activeSelf));
    }

    [Fact]
    public void APadJoinsMovesTheHighlightAndSelectsWithBothButtons()
    {
        Input.joystickNames = new[] { "Pad 1", "Pad 2" };
        GameObject joinMenu = new GameObject("join", typeof(MenuInterface));
        joinMenu.SetActive(false);
        Button[] buttons = new Button[3];
        for (int i = 0; i < 3; i++)
        {
            buttons[i] = new GameObject("b" + i).AddComponent<Button>();
            buttons[i].transform.SetParent(joinMenu.transform);
        }
        // b0 cannot be chosen, and left and right navigation wrap around the three buttons.
        buttons[0].interactable = false;
        for (int i = 0; i < 3; i++)
            buttons[i].navigation = new Navigation { selectOnRight = buttons[(i + 1) % 3], selectOnLeft = buttons[(i + 2) % 3] };
        string clicked = null;
        // Each lambda captures its own loop variable b, so clicked records the name of the button
        // actually clicked.
        foreach (Button b in buttons) b.onClick.AddListener(() => clicked = b.name);
        new GameObject("setup").AddComponent<PlayerSetup>().joinMenu = joinMenu;
        Host.Frame();
        Assert.True(Logged("2 controllers are present."));

        // Presses each key on its own frame while earlier keys stay held, then releases them all
        // and runs one more frame.
        void Tap(params KeyCode[] keys)
        {
            foreach (KeyCode k in keys) { Input.SetKey(k, true); Host.Frame(); }
            foreach (KeyCode k in keys) Input.SetKey(k, false);
            Host.Frame();
        }
        // Button 7 on pad 2 joins and opens the menu. Two taps of button 5 and one of button 4
        // move the highlight. Holding 4 and 5 together must then click b2, bind it to Joystick2,
        // release focus and close the menu.
        Tap(KeyCode.Joystick2Button7);
        Assert.True(Logged("C2 join") && joinMenu.activeSelf);
        Tap(KeyCode.Joystick2Button5);
        Tap(KeyCode.Joystick2Button5);
        Tap(KeyCode.Joystick2Button4);
        Tap(KeyCode.Joystick2Button4, KeyCode.Joystick2Button5);
        Assert.Equal("b2", clicked);
        Assert.True(Logged("Bind b2 to Joystick2") && Logged("Joystick2 relinquished focus"));
        Assert.False(joinMenu.activeSelf);
    }

    [Fact]
    public void DropdownAndInputFieldForwardTheirValueUntilDestroyed()
    {
        RC_DropdownValueToObject dropdown = new GameObject("dropdown").AddComponent<RC_DropdownValueToObject>();
        RC_InputFieldToObject field = new GameObject("field").AddComponent<RC_InputFieldToObject>();
        InputField input = field.GetComponent<InputField>();
        List<object> sent = new List<object>();
        dropdown.targetFuntion.AddListener(v => sent.Add(v));
        field.targetValue.AddListener(v => sent.Add(v));
        Host.Frame();

        // A dropdown value of 2 and an edit ending in "hello" must each forward once. After both
        // components are destroyed, later changes must forward nothing.
        dropdown.GetComponent<Dropdown>().value = 2;
        input.text = "hello";
        input.onEndEdit.Invoke("hello");
        Object.Destroy(dropdown);
        Object.Destroy(field);
        Host.Frame();
        dropdown.GetComponent<Dropdown>().value = 3;
        input.onEndEdit.Invoke("bye");
        Assert.Equal(new object[] { 2, "hello" }, sent);
    }

    [Fact]
    public void ArduinoListenerLogsMessagesWithACommaAndConnectionEvents()
    {
        GameObject serial = new GameObject("serial", typeof(ArduinoListener));
        // Only the message with a comma is logged; "1234" and null log nothing. Each connection
        // event logs its own line.
        foreach (string msg in new[] { "12,34", "1234", null }) serial.SendMessage("OnMessageArrived", msg);
        serial.SendMessage("OnConnectionEvent", true);
        serial.SendMessage("OnConnectionEvent", false);
        Assert.Equal(new[] { "Log: Message arrived: 12,34", "Log: Connection established", "Log: Connection attempt failed or disconnection detected" }, Debug.messages);
    }
}
