/// <summary>
/// Ids of the sounds that AudioManager plays.
/// </summary>
public enum SoundID
{
    Door_Unlock,
    Chest_Open,
    Player_DrinkBarrel,
    Player_Bottle
}
