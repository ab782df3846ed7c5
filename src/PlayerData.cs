/*
 * Serializable snapshot of player progress built from a Resources object, mixing instance fields
 * with the static spirit and character; position keeps only x and y as a two-element array.
 */
using UnityEngine;

[System.Serializable]
public class PlayerData
{
    public int souls;
    public int coins;
    public float[] position;

    public int spirit;

    public int character;

    public PlayerData (Resources resources)
    {
        souls = resources.souls;
        coins = resources.coins;
        spirit = Resources.spirit;
        character = Resources.character;
        position = new float[2];
        position[0] = resources.position.x;
        position[1] = resources.position.y;
    }


}
