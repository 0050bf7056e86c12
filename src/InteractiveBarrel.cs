using UnityEngine;
using UnityEngine.InputSystem; // Для современной системы ввода в Unity

/// <summary>
/// Barrel: each use spends one charge, either restoring thirst directly or filling the bottle when
/// the player has one.
/// </summary>
public class InteractiveBarrel : MonoBehaviour
{
    [Header("Настройки бочки")]
    public int waterCharges = 10;           // Сколько зарядов воды в бочке
    public float thirstToRestoreDirectly = 50f; // Насколько восполняется жажда без бутылки
    public int chargesGivenToBottle = 3;     // Сколько зарядов дает наполнение бутылки

    private bool playerInside = false;
    private PocketLightSystem playerPockets;
    private PlayerSurvival playerSurvival;

    void Update()
    {
        // Обработка взаимодействия через Input System
        if (playerInside && Keyboard.current != null && Keyboard.current.eKey.wasPressedThisFrame)
        {
            Interact();
        }
    }

    // Метод, который вызывается при нажатии кнопки взаимодействия
    public void Interact()
    {
        // Если в бочке уже нет воды
        if (waterCharges <= 0)
        {
            // The empty check runs before the player check, so the message is attempted even when
            // no pockets were found, and then shows nothing.
            ShowThought("Ром в бочке закончилась. Здесь сухо.");
            return;
        }

        if (playerPockets == null) return;

        // СЦЕНАРИЙ 1: В руках НЕТ бутылки
        if (!playerPockets.hasBottle)
        {
            waterCharges--; // Уменьшаем заряд бочки
            
            if (playerSurvival != null)
            {
                // Thirst is capped at 100; from 70 with the default 50 the result is 100, not 120.
                playerSurvival.thirst = Mathf.Min(100f, playerSurvival.thirst + thirstToRestoreDirectly);
            }

            // Звук питья из бочки
            if (AudioManager.Instance != null)
            {
                AudioManager.Instance.PlaySoundAtPosition(SoundID.Player_DrinkBarrel, transform.position);
            }

            ShowThought("Напился... Но нужно найти в чём унести ром с собой.");
        }
        // СЦЕНАРИЙ 2: В руках ЕСТЬ бутылка
        else
        {
            // A full bottle takes nothing, so the barrel keeps its charge.
            if (playerPockets.waterBottleCharges >= playerPockets.maxBottleCharges)
            {
                ShowThought("Бутылка уже полная.");
                return;
            }

            waterCharges--; // Уменьшаем заряд бочки
            playerPockets.waterBottleCharges += chargesGivenToBottle; // Заполняем бутылку

            // Ограничиваем максимум бутылки
            if (playerPockets.waterBottleCharges > playerPockets.maxBottleCharges)
            {
                playerPockets.waterBottleCharges = playerPockets.maxBottleCharges;
            }

            // Звук наполнения бутылки
            if (AudioManager.Instance != null)
            {
                AudioManager.Instance.PlaySoundAtPosition(SoundID.Player_Bottle, transform.position);
            }

            // The message shows chargesGivenToBottle, not the amount actually added after
            // clamping.
            ShowThought($"Набрал ром в бутылку (+{chargesGivenToBottle} заряда). В бочке осталось: {waterCharges}");
        }
    }

    private void ShowThought(string message)
    {
        if (playerPockets != null)
        {
            PlayerThoughts playerThoughts = playerPockets.GetComponent<PlayerThoughts>();
            if (playerThoughts == null)
            {
                playerThoughts = playerPockets.GetComponentInChildren<PlayerThoughts>();
            }

            if (playerThoughts != null)
            {
                playerThoughts.ShowThought(message);
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            playerInside = true;
            // References are taken only from the collider that entered; components on its children
            // are not found here.
            playerPockets = collision.GetComponent<PocketLightSystem>();
            playerSurvival = collision.GetComponent<PlayerSurvival>();
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            playerInside = false;
            playerPockets = null;
            playerSurvival = null;
        }
    }
}
