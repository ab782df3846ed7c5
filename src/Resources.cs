/*
 * Holds the player's souls, coins, health cap and position, with character and spirit as static
 * values shared by every instance. Saving and loading are handed to SaveSystem.
 */
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine.UI;

public class Resources : MonoBehaviour
{
    public GameObject loadButton;
    public MenuController menuController;
    public int maxHP = 30;
    public int souls;
    public int coins;
    public Vector3 position;
    public Sprite[] heroImages = new Sprite[4];
    public Sprite[] abilityImages = new Sprite[4];

    public static int character;
    public static int spirit;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SaveInfo()
    {
        SaveSystem.SaveInfo(this);
        Debug.Log("Saved!");
    }

    public void LoadInfo()
    {
        PlayerData data = SaveSystem.LoadInfo();
        if (data == null)
        {
            // When no save data comes back, every current value stays as it was.
            return;
        }

        coins = data.coins;
        souls = data.souls;
        spirit = data.spirit;
        character = data.character;

        // Only x and y are restored, and z keeps its current value.
        position.x = data.position[0];
        position.y = data.position[1];

        Debug.Log("Loaded!");
    }

    public void SetCharacter(int nr)
    {
        // nr indexes both sprite arrays, which default to four entries, so 0 to 3 fit unless the
        // inspector resizes them.
        character = nr;
        menuController.heroImage.GetComponent<Image>().sprite=heroImages[nr];
        menuController.abilityImage.GetComponent<Image>().sprite=abilityImages[nr];
    }
    public void SetSpirit(int nr)
    {
        spirit = nr;
    }
}
