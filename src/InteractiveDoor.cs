/*
 * Unlocks the door and plays the unlock sound on the first TryOpenDoor call; later calls do
 * nothing because isLocked stays false.
 */
using UnityEngine;

public class InteractiveDoor : MonoBehaviour
{
    public bool isLocked = true;

    public void TryOpenDoor()
    {
        if (isLocked)
        {
            isLocked = false;
            
            if (AudioManager.Instance != null)
            {
                AudioManager.Instance.PlaySoundAtPosition(SoundID.Door_Unlock, transform.position);
            }

            Debug.Log("Дверь успешно отперта!");
        }
    }
}
