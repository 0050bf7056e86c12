/*
 * Checks the game's behaviour by building its scene, sending it player commands and reading back
 * component state, scene objects and the lines written to the console. xUnit makes a new instance
 * for each test, so the constructor rebuilds the scene and empties the output buffer before every
 * test. Sound cues and messages show up as printed lines, which Printed counts. Commands run in
 * order through Play, and "wait" commands move time forward, so timers can be checked at set
 * moments.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// What the game does and the rules it rests on, played through the start's scene on the stand-in's
/// frame loop; what was printed stands for what was heard.
/// </summary>
public class GameTests
{
    /// <summary>
    /// Gets everything written to the console during one test, including the sound lines that the
    /// tests count.
    /// </summary>
    private readonly StringWriter printed = new StringWriter();

    public GameTests()
    {
        Console.SetOut(printed);
        Game.Build();
        // Steps one frame after building so the scene has been updated once before the first
        // command.
        Engine.Frame(Game.FrameTime);
    }

    /// <summary>
    /// The properties below call this on every use, so they always show the state after the latest
    /// command.
    /// </summary>
    private static T Get<T>(string name) => GameObject.Find(name).GetComponent<T>();
    private static PocketLightSystem Pockets => Get<PocketLightSystem>("Player");
    private static string Thought => Get<PlayerThoughts>("Player").thoughtText.text;
    private static ItemData Food => Get<ItemPickup>("Food").itemData;
    /// <summary>
    /// Counts matching lines, not matches: a line that holds the text twice still counts once.
    /// </summary>
    private int Printed(string text) => printed.ToString().Split('\n').Count(line => line.Contains(text));

    private static void Play(params string[] commands)
    {
        foreach (string command in commands) Game.Do(command);
    }

    [Fact]
    public void InteractionZone_ShowsTheButtonInside_TapFiresOnlyWhileShown()
    {
        MobileInteractionHUD hud = MobileInteractionHUD.Instance;
        Play("go Door1");
        Assert.True(hud.actionButton.activeSelf);
        Assert.Equal("Открыть дверь", hud.promptText.text);

        // With the button hidden at the chest, a tap does nothing, so Door1 stays locked until the
        // tap is made inside its own zone.
        Play("go HomeChest", "tap");
        Assert.False(hud.actionButton.activeSelf);
        Assert.True(Get<InteractiveDoor>("Door1").isLocked);

        Play("go Door1", "tap");
        Assert.False(Get<InteractiveDoor>("Door1").isLocked);
    }

    [Fact]
    public void Door_UnlocksOnceByE()
    {
        // The second E must not repeat the unlock sound or message, and unlocking Door2 leaves
        // Door1 locked.
        Play("go Door2", "e", "e");
        Assert.False(Get<InteractiveDoor>("Door2").isLocked);
        Assert.True(Get<InteractiveDoor>("Door1").isLocked);
        Assert.Equal(1, Printed("[звук] Door_Unlock"));
        Assert.Equal(1, Printed("Дверь успешно отперта!"));
    }

    [Fact]
    public void SupplyChest_GivesItsLootOnce()
    {
        Play("go SupplyChest");
        Assert.Equal("Я могу открыть сундук! Нажмите E", Thought);

        // The second E adds no loot: one chest-open sound, five matches and a single set of slot
        // amounts.
        Play("e", "e");
        Assert.Equal(5, Pockets.matchCount);
        Assert.Equal(new[] { "fat_candle", "wax_candle", "food", "bottle" }, InventoryManager.Instance.slotItems.Select(i => i.itemId));
        Assert.Equal(new[] { 2, 1, 1, 1 }, InventoryManager.Instance.slotAmounts);
        Assert.True(Pockets.hasBottle);
        Assert.Equal("chest_opened", Get<SpriteRenderer>("SupplyChest").sprite.name);
        Assert.Equal(1, Printed("[звук] Chest_Open"));
        Assert.Equal("О, припасы! Это спасет мне жизнь.", Thought);
    }

    [Fact]
    public void HomeChest_ETogglesTheStorage_LeavingClosesIt()
    {
        GameObject storage = InventoryManager.Instance.chestStoragePanel;
        Play("go HomeChest");
        Assert.Equal("Мой личный тайник. [E] открыть", Thought);

        Play("e");
        Assert.True(storage.activeSelf);
        Play("e");
        Assert.False(storage.activeSelf);
        // The third E opens the storage again, and walking to the barrel closes it with no key
        // press.
        Play("e", "go Barrel");
        Assert.False(storage.activeSelf);
    }

    [Fact]
    public void Barrel_WithoutABottle_QuenchesThirstUpTo100()
    {
        Play("go Barrel", "e");
        Assert.Equal(80f, Get<PlayerSurvival>("Player").thirst);
        Play("e");
        Assert.Equal(100f, Get<PlayerSurvival>("Player").thirst);
        Assert.Equal(1, Get<InteractiveBarrel>("Barrel").waterCharges);
        Assert.Equal(2, Printed("[звук] Player_DrinkBarrel"));

        // Three charges give three drink sounds. The fourth E finds the barrel empty and shows the
        // dry thought, with no sound.
        Play("e", "e");
        Assert.Equal("Ром в бочке закончилась. Здесь сухо.", Thought);
        Assert.Equal(3, Printed("[звук] Player_DrinkBarrel"));
    }

    [Fact]
    public void Barrel_WithTheBottle_FillsItUpToItsMaximum_ThenKeepsItsRum()
    {
        Play("go SupplyChest", "e", "go Barrel", "e");
        Assert.Equal(3, Pockets.waterBottleCharges);
        // Two fills take the bottle to 5 and use two charges. The third press finds the bottle
        // full, so the barrel keeps its last charge, no third bottle sound plays and thirst stays
        // at 30.
        Play("e", "e");
        Assert.Equal(5, Pockets.waterBottleCharges);
        Assert.Equal(1, Get<InteractiveBarrel>("Barrel").waterCharges);
        Assert.Equal("Бутылка уже полная.", Thought);
        Assert.Equal(30f, Get<PlayerSurvival>("Player").thirst);
        Assert.Equal(2, Printed("[звук] Player_Bottle"));
    }

    [Fact]
    public void GroundItem_ShowsItsIcon_MatchesGoToPockets_TheRestToTheInventory()
    {
        ItemData food = Food;
        Assert.Equal(food.icon, Get<SpriteRenderer>("Food").sprite);
        // The blob shadow sits 0.3 below the origin, compared to three decimal places.
        Assert.Equal(-0.3f, GameObject.Find("Food").transform.Find("BlobShadow").position.y, 3);

        Play("go Matches", "go Food");
        Assert.Equal(3, Pockets.matchCount);
        Assert.Equal(food, InventoryManager.Instance.slotItems[0]);
        Assert.Null(GameObject.Find("Matches"));
        Assert.Null(GameObject.Find("Food"));
        // Notices are listed in pickup order: the three matches first, then the one food.
        Assert.Equal(new[] { "+3", "+1" }, GameObject.Find("Notices").transform.Cast<Transform>()
            .Select(n => n.GetComponent<NotificationItem>().amountText.text));
    }

    [Fact]
    public void Crate_CracksByHealthLeft_ThenBreaksIntoLootThatWaitsBeforePickup()
    {
        DestructibleObject crate = Get<DestructibleObject>("Crate");
        // A 10-point hit picks the second damage stage and reuses the door-unlock sound for the
        // crack.
        Play("hit Crate 10");
        Assert.Equal(crate.damageStages[1], Get<SpriteRenderer>("Crate").sprite);
        Assert.Equal(1, Printed("[звук] Door_Unlock"));

        // 25 more points break the crate: it is removed, debris is spawned and the chest-open
        // sound plays once.
        Play("hit Crate 25");
        Assert.Null(GameObject.Find("Crate"));
        Assert.NotNull(GameObject.Find("Debris(Clone)"));
        Assert.Equal(1, Printed("[звук] Chest_Open"));

        // Walking onto the loot after 1 s picks up nothing. Standing there until 1.2 s collects 2
        // matches, so pickup starts somewhere in that gap without a second walk.
        Play("wait 1", "go GroundItem(Clone)");
        Assert.Equal(0, Pockets.matchCount);
        Play("wait 0.2");
        Assert.Equal(2, Pockets.matchCount);
    }

    [Fact]
    public void Crate_WithoutDropChance_DropsItsWholeLootTable()
    {
        DestructibleObject crate = Get<DestructibleObject>("Crate");
        // With drop chance turned off, even entries set to 0% drop, and they appear in loot-table
        // order.
        crate.useDropChance = false;
        crate.lootTable[0].dropChance = 0f;
        crate.lootTable[1].dropChance = 0f;
        Play("hit Crate 30");
        Assert.Equal(new[] { "match", "food" }, Engine.SceneObjects().Where(o => o.name == "GroundItem(Clone)")
            .Select(o => o.GetComponent<ItemPickup>().itemData.itemId));
    }

    [Fact]
    public void Exit_ShowsTheVictoryOnce_ThenLoadsTheMainMenu()
    {
        Play("go Exit");
        Assert.True(GameObject.Find("ExitHint").activeSelf);

        Play("e");
        TMPro.TMP_Text victory = Get<ExitTrigger>("Exit").victoryText;
        Assert.Equal("Я нашел выход, ура!", victory.text);
        // The victory text is hidden here so the next check can show that a second E does not
        // bring it back.
        victory.gameObject.SetActive(false);
        // The scene is still "Game" at 2.8 s and becomes "MainMenu" by 3.0 s after the first E.
        Play("e", "wait 2.8");
        Assert.False(victory.gameObject.activeSelf);
        Assert.Equal("Game", Engine.SceneName);

        Play("wait 0.2");
        Assert.Equal("MainMenu", Engine.SceneName);
    }

    [Fact]
    public void PickupNotices_MergeByIcon_GoAfterTheirTime_OneManagerAScene()
    {
        PickupNotificationManager manager = PickupNotificationManager.Instance;
        new GameObject("Second").AddComponent<PickupNotificationManager>();
        // Within one frame the second manager removes its own GameObject, and Instance still
        // points to the first.
        Engine.Frame(Game.FrameTime);
        Assert.Same(manager, PickupNotificationManager.Instance);
        Assert.Null(GameObject.Find("Second"));

        Sprite match = Get<ItemPickup>("Matches").itemData.icon;
        manager.ShowPickup(match, 2);
        manager.ShowPickup(Food.icon, 1);
        Play("wait 2");
        // Matches shown again at 2 s merge into the first notice (2+3 shows "+5") and keep its
        // place. Every ShowPickup plays a sound, including the merged one, so three sounds play.
        manager.ShowPickup(match, 3);
        Transform notices = GameObject.Find("Notices").transform;
        Assert.Equal(new[] { "+5", "+1" }, notices.Cast<Transform>().Select(n => n.GetComponent<NotificationItem>().amountText.text));
        Assert.Equal(3, Printed("[звук] Pickup"));

        // At 3.1 s the food notice from 0 s has gone. The match notice, renewed at 2 s, lasts
        // until some time before 5.1 s.
        Play("wait 1.1");
        Assert.Single(notices.Cast<Transform>());
        Play("wait 2");
        Assert.Empty(notices.Cast<Transform>());
    }

    [Fact]
    public void Inventory_AddItemTakesAWholeAmountOrNothing()
    {
        InventoryManager inventory = InventoryManager.Instance;
        // 18 food fill stacks of 5 as 5,5,5,3. Adding 3 needs more than the 2 free places, so it
        // fails and changes nothing, while adding 2 fits exactly.
        Assert.True(inventory.AddItem(Food, 18));
        Assert.False(inventory.AddItem(Food, 3));
        Assert.Equal(new[] { 5, 5, 5, 3 }, inventory.slotAmounts);
        Assert.True(inventory.AddItem(Food, 2));
        Assert.Equal(new[] { 5, 5, 5, 5 }, inventory.slotAmounts);
    }

    [Fact]
    public void Inventory_DropsTheLeftoverAtThePlayer_WhereAFullInventoryLeavesIt()
    {
        InventoryManager.Instance.AddItem(Food, 18);
        // Only 2 of the 4 fit. The other 2 become a ground item at the player's x, checked after
        // half a second.
        InventoryManager.Instance.AddItemOrDropLeftover(Food, 4);
        Play("wait 0.5");
        Assert.Equal(new[] { 5, 5, 5, 5 }, InventoryManager.Instance.slotAmounts);
        GameObject dropped = GameObject.Find("GroundItem(Clone)");
        Assert.Equal(GameObject.Find("Player").transform.position.x, dropped.transform.position.x);
        Assert.Equal(2, dropped.GetComponent<ItemPickup>().amount);
        Assert.Equal(Food, dropped.GetComponent<ItemPickup>().itemData);
    }
}
