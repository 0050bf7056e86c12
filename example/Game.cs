using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// The start: does the engine's part. Builds the game scene on the Unity stand-in (inspector values
/// set in code, as the scene file would hold them), runs its frames and takes typed commands.
/// </summary>
public static class Game
{
    /// <summary>
    /// Twenty frames make one simulated second; wait turns its seconds into frames by this value.
    /// </summary>
    public const float FrameTime = 0.05f;

    /// <summary>
    /// Filled by Build and read by Screen; they stay null until Build runs, which is why Screen
    /// checks player first.
    /// </summary>
    private static GameObject player, storagePanel, exitHint;
    private static TMP_Text thought, prompt, victory;
    private static Transform notices;
    /// <summary>
    /// The lines printed for the last frame. It starts empty, so the first Step prints every line.
    /// </summary>
    private static string[] shown = new string[0];

    public static void Main()
    {
        Build();
        // One frame before the first prompt, so Start runs on the new scripts and the whole
        // starting screen is printed.
        Step();
        Console.WriteLine("Команды: go ИМЯ, e, tap, hit ИМЯ УРОН, wait СЕКУНДЫ, status, quit");
        string line;
        // Ends at end of input or on "quit", even when it has spaces around it.
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            Do(line);
        }
    }

    /// <summary>
    /// Inside LoadScene, Awake waits until this lambda returns, so the values set here are in place
    /// when the scripts wake. For example, InventoryManager's Awake sizes its arrays from slotCount
    /// = 4, not the default 6.
    /// </summary>
    public static void Build() => Engine.LoadScene("Game", () =>
    {
        // These instances must be reused everywhere, because inventory stacks and hasBottle
        // compare items by reference; match stacks to 20, bottle to 1.
        ItemData match = Item("match", "Спички", 20), wax = Item("wax_candle", "Восковая свеча", 5),
            fat = Item("fat_candle", "Сальная свеча", 5), food = Item("food", "Еда", 5), bottle = Item("bottle", "Бутылка", 1);

        new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();

        player = Place("Player", 0f, 1f, false);
        player.tag = "Player";
        PocketLightSystem pockets = player.AddComponent<PocketLightSystem>();
        // The same bottle asset the chest gives, so hasBottle finds it in the inventory.
        pockets.bottleItem = bottle;
        player.AddComponent<PlayerSurvival>().thirst = 30f;
        player.AddComponent<PlayerThoughts>().thoughtText = thought = Text("Thought", player);

        AudioManager audio = new GameObject("AudioManager").AddComponent<AudioManager>();
        // One Sound for each SoundID, with the clip named after its id, so every id plays and
        // prints its own name.
        audio.sounds = ((SoundID[])Enum.GetValues(typeof(SoundID)))
            .Select(id => new AudioManager.Sound { id = id, clip = new AudioClip { name = id.ToString() } }).ToArray();

        GameObject groundItem = Engine.Prefab("GroundItem");
        groundItem.AddComponent<SpriteRenderer>();
        // A 0.6 trigger box for pickup and a 0.4 solid box. The BlobShadow child is left out of
        // the objects line because that line lists only roots.
        Box(groundItem, 0.6f, true);
        Box(groundItem, 0.4f, false);
        groundItem.AddComponent<Rigidbody2D>().linearDamping = 5f;
        groundItem.AddComponent<ItemPickup>();
        new GameObject("BlobShadow").AddComponent<SpriteRenderer>().transform.SetParent(groundItem.transform);

        InventoryManager inventory = new GameObject("InventoryManager").AddComponent<InventoryManager>();
        inventory.slotCount = 4;
        inventory.itemObjectPrefab = groundItem;
        inventory.chestStoragePanel = storagePanel = new GameObject("ChestStorage");
        // Starts hidden; Screen reports the panel as open or closed from activeSelf.
        storagePanel.SetActive(false);

        GameObject notice = Engine.Prefab("Notice");
        NotificationItem noticeItem = notice.AddComponent<NotificationItem>();
        noticeItem.iconImage = notice.AddComponent<Image>();
        noticeItem.amountText = notice.AddComponent<TMP_Text>();
        PickupNotificationManager notifications = new GameObject("Notifications").AddComponent<PickupNotificationManager>();
        // These fields are private. A misspelled field name makes GetField return null, and
        // SetValue then throws.
        Inspector(notifications, "notificationContainer", notices = new GameObject("Notices").transform);
        Inspector(notifications, "notificationPrefab", notice);
        Inspector(notifications, "universalPickupSound", new AudioClip { name = "Pickup" });

        MobileInteractionHUD hud = new GameObject("HUD").AddComponent<MobileInteractionHUD>();
        hud.promptText = prompt = Text("ActionButton", hud.gameObject);
        // The prompt text is itself the button, so when the HUD shows or hides the button, the
        // text that Shown reads appears or disappears with it.
        hud.actionButton = prompt.gameObject;

        // Objects stand 3 apart on x. The player's half-width of 0.5 plus a zone's 0.75 reaches
        // only 1.25. So after "go", the player overlaps its target and never the target's
        // neighbours.
        Door("Door1", 3f);
        Door("Door2", 6f);

        InteractiveChest chest = Place("SupplyChest", 9f, 1.5f, true).AddComponent<InteractiveChest>();
        chest.gameObject.AddComponent<SpriteRenderer>().sprite = new Sprite { name = "chest_closed" };
        chest.matchesToGive = 5;
        chest.fatCandlesToGive = 2;
        (chest.matchItem, chest.waxCandleItem, chest.fatCandleItem, chest.foodItem, chest.bottleItem) = (match, wax, fat, food, bottle);
        chest.openedChestSprite = new Sprite { name = "chest_opened" };

        Place("HomeChest", 12f, 1.5f, true).AddComponent<HomeRespawnChest>();
        Place("Barrel", 15f, 1.5f, true).AddComponent<InteractiveBarrel>().waterCharges = 3;

        GroundItem("Matches", 18f, match, 3, groundItem);
        GroundItem("Food", 21f, food, 1, groundItem);

        // Neither this box nor the player's is a trigger, so standing on the crate sends no
        // trigger messages; it is damaged through the hit command.
        GameObject crate = Place("Crate", 24f, 1f, false);
        DestructibleObject props = crate.AddComponent<DestructibleObject>();
        // Four sprites, crate_stage0 to crate_stage3; the renderer starts on the first.
        props.damageStages = Enumerable.Range(0, 4).Select(i => new Sprite { name = "crate_stage" + i }).ToArray();
        crate.AddComponent<SpriteRenderer>().sprite = props.damageStages[0];
        (props.hitSoundID, props.destroySoundID) = (SoundID.Door_Unlock, SoundID.Chest_Open);
        props.lootTable = new[]
        {
            new DestructibleObject.LootDrop { itemData = match, amount = 2, dropChance = 100f },
            new DestructibleObject.LootDrop { itemData = food, amount = 1, dropChance = 50f },
        };
        props.debrisPrefab = Engine.Prefab("Debris");
        props.debrisPrefab.AddComponent<SpriteRenderer>();

        ExitTrigger exit = Place("Exit", 27f, 1.5f, true).AddComponent<ExitTrigger>();
        exit.victoryText = victory = Text("VictoryText", hud.gameObject);
        // The exit hint object is active from the start; Screen shows "[E] выйти" while it is
        // active.
        exit.interactionHint = exitHint = new GameObject("ExitHint");
    });

    /// <summary>
    /// Runs one typed command and at least one frame; an unknown command or name changes nothing.
    /// </summary>
    public static void Do(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // GameObject.Find searches only active scene objects, by exact name.
        GameObject target = words.Length > 1 ? GameObject.Find(words[1]) : null;
        float number = 0f;
        // Parsed from the last word with the invariant culture, so "0.5" works and "0,5" does not.
        // In "go Door1" the last word is the name, so hasNumber is false.
        bool hasNumber = words.Length > 1 && float.TryParse(words[^1], NumberStyles.Float, CultureInfo.InvariantCulture, out number);
        int frames = 1;
        // An empty line gives null here and falls to default: a message and no frame.
        switch (words.FirstOrDefault())
        {
            // The trigger Enter arrives during the frame run below.
            case "go" when target != null:
                player.transform.position = target.transform.position;
                break;
            case "e":
                // Frame clears the flag at its end, so the key counts as down for exactly the one
                // frame that follows.
                Keyboard.current.eKey.Press();
                break;
            case "tap" when MobileInteractionHUD.Instance != null:
                MobileInteractionHUD.Instance.OnActionButtonPressed();
                break;
            // words.Length > 2 keeps a name from doubling as the damage: "hit 5" with an object
            // named 5 is rejected.
            case "hit" when target != null && target.GetComponent<DestructibleObject>() != null && words.Length > 2 && hasNumber:
                target.GetComponent<DestructibleObject>().TakeDamage(number);
                break;
            case "wait" when hasNumber && number > 0f:
                // The 0.001 absorbs float error. "wait 1" gives 1 / 0.05 ≈ 20, minus 0.001,
                // ceiling 20 frames; "wait 0.12" gives 2.4 − 0.001, ceiling 3 frames.
                frames = (int)Math.Ceiling(number / FrameTime - 0.001f);
                break;
            case "status":
                // Prints the full screen, then still runs one frame, which prints only what
                // changed.
                Console.WriteLine(string.Join(Environment.NewLine, Screen()));
                break;
            default:
                Console.WriteLine("Неизвестная команда или имя: " + line);
                // Returning here skips the frame loop, so nothing advances.
                return;
        }

        for (int i = 0; i < frames; i++)
        {
            Step();
        }
    }

    /// <summary>
    /// One frame; what changed on the screen is printed.
    /// </summary>
    private static void Step()
    {
        Engine.Frame(FrameTime);
        string[] screen = Screen();
        // This is a set difference against the previous frame only. A line that goes back to a
        // value shown two frames ago is printed again, and repeated lines print once.
        foreach (string changed in screen.Except(shown)) Console.WriteLine("  " + changed);
        shown = screen;
    }

    /// <summary>
    /// What the player would see: pockets, thirst, inventory, the thought, the HUD, notices, panels.
    /// </summary>
    public static string[] Screen()
    {
        // Before Build there is no player, so only the scene name is shown.
        if (player == null) return new[] { "сцена: " + Engine.SceneName };

        PocketLightSystem pockets = player.GetComponent<PocketLightSystem>();
        InventoryManager inventory = InventoryManager.Instance;
        return new[]
        {
            "сцена: " + Engine.SceneName,
            $"карманы: спичек {pockets.matchCount}, бутылка {(pockets.hasBottle ? "есть" : "нет")}, в бутылке {pockets.waterBottleCharges}/{pockets.maxBottleCharges}",
            "жажда: " + player.GetComponent<PlayerSurvival>().thirst,
            "инвентарь: " + string.Join(", ", inventory.slotItems.Select((item, i) => item == null ? "пусто" : item.name + " x" + inventory.slotAmounts[i])),
            "мысль: " + Shown(thought),
            "кнопка: " + Shown(prompt),
            "уведомления: " + string.Join(", ", notices.Cast<Transform>().Select(n => n.GetComponent<NotificationItem>())
                .Select(n => n.itemSprite.name + " " + n.amountText.text)),
            "тайник: " + (storagePanel.activeSelf ? "открыт" : "закрыт"),
            "подсказка выхода: " + (exitHint.activeSelf ? "[E] выйти" : "-"),
            "победа: " + Shown(victory),
            "объекты: " + string.Join(", ", Engine.SceneObjects()
                .Where(o => o != player && o.transform.parent == null && (o.GetComponent<Collider2D>() != null || o.GetComponent<SpriteRenderer>() != null))
                .Select(o => o.name + (o.GetComponent<SpriteRenderer>() != null ? $"[{o.GetComponent<SpriteRenderer>().sprite?.name}]" : ""))),
        };
    }

    /// <summary>
    /// A hidden text shows "-", so stale text left in a hidden object is not printed.
    /// </summary>
    private static string Shown(TMP_Text text) => text.gameObject.activeSelf ? text.text : "-";

    /// <summary>
    /// The icon is named after the id, and notices print that name.
    /// </summary>
    private static ItemData Item(string id, string title, int maxStack) =>
        new ItemData { itemId = id, name = title, icon = new Sprite { name = id }, maxStack = maxStack };

    private static GameObject Place(string name, float x, float size, bool trigger)
    {
        GameObject obj = new GameObject(name);
        obj.transform.position = new Vector3(x, 0f, 0f);
        Box(obj, size, trigger);
        return obj;
    }

    private static void Box(GameObject obj, float size, bool trigger)
    {
        BoxCollider2D box = obj.AddComponent<BoxCollider2D>();
        box.size = new Vector2(size, size);
        box.isTrigger = trigger;
    }

    /// <summary>
    /// Starts inactive; the scripts switch it on when they show text.
    /// </summary>
    private static TMP_Text Text(string name, GameObject parent)
    {
        TMP_Text text = new GameObject(name).AddComponent<TMP_Text>();
        text.transform.SetParent(parent.transform);
        text.gameObject.SetActive(false);
        return text;
    }

    private static void Door(string name, float x)
    {
        GameObject door = Place(name, x, 1.5f, true);
        Interactable zone = door.AddComponent<Interactable>();
        zone.interactionPrompt = "Открыть дверь";
        zone.onInteract = new UnityEvent();
        // The door's TryOpenDoor is registered on a new event, so invoking the zone's onInteract
        // opens the door.
        zone.onInteract.AddListener(door.AddComponent<InteractiveDoor>().TryOpenDoor);
    }

    private static void GroundItem(string name, float x, ItemData item, int amount, GameObject prefab)
    {
        GameObject obj = Object.Instantiate(prefab, new Vector3(x, 0f, 0f), Quaternion.identity);
        // Instantiate names the copy "GroundItem(Clone)"; renaming it lets go and hit find it.
        obj.name = name;
        ItemPickup pickup = obj.GetComponent<ItemPickup>();
        pickup.itemData = item;
        pickup.amount = amount;
    }

    /// <summary>
    /// Sets a [SerializeField] private field, as Unity does when it reads the scene file.
    /// </summary>
    private static void Inspector(object script, string field, object value) =>
        script.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(script, value);
}
