/*
 * Scatters randomly picked story and cloud prefabs around the origin when the object wakes. Start
 * then publishes the inspector-assigned story panels, texts and choice labels through static
 * fields, and it finds the scene's Resources object. The add methods change souls and coins on
 * that object, so they need Start to have run first.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class MapController : MonoBehaviour
{
    Resources resources;

    public GameObject[] storyBaseObjects;
    public GameObject[] cloudBaseObjects;
    GameObject[] storyBaseArray;
    GameObject[] cloudBaseArray;

    public static GameObject[] storyPanels;
    public static Text storyText;
    public static Text story;
    public static Transform[] storyChoices = new Transform[4];
    public static Transform choiceBox;

    public Transform choiceBoxref;
    public GameObject[] storyPanelsRef;

    void Awake()
    {
        Spawn(200, storyBaseObjects, storyBaseArray, storyBaseObjects, 0, 200);
        Spawn(500, cloudBaseObjects, cloudBaseArray, cloudBaseObjects, 0, 300);
    }

    // Start is called before the first frame update
    void Start()
    {
        resources = FindObjectOfType<Resources>();

        choiceBox = choiceBoxref;
        storyPanels = storyPanelsRef;

        // The first panel needs children named StoryText and Story, and the choice box needs four
        // children that each hold a Text child; a missing name throws here.
        storyText = storyPanels[0].transform.Find("StoryText").gameObject.GetComponent<Text>();
        story = storyPanels[0].transform.Find("Story").gameObject.GetComponent<Text>();
        for (int i = 0; i < 4; i++)
        {
            storyChoices[i] = choiceBox.GetChild(i).Find("Text");
        }
    }

    Vector3 RandomPos(int pos, int range)
    {
        // Integer Random.Range excludes its maximum, so pos 0 and range 200 give x and y from -200
        // to 199, with z fixed at 0.
        return new Vector3(UnityEngine.Random.Range(pos - range, pos + range), UnityEngine.Random.Range(pos - range, pos + range), 0);
    }

    public void Spawn(int nr, GameObject[] theObject, GameObject[] theArray, GameObject[] theObjectArray, int pos, int range)
    {
        theArray = new GameObject[nr];
        for (int i = 0; i < nr; i++)
        {
            theArray[i] = Instantiate(theObject[UnityEngine.Random.Range(0, theObjectArray.Length)], RandomPos(pos, range), Quaternion.identity);
        }
    }


    public void closePanels()
    {
        foreach (GameObject go in storyPanels)
        {
            go.SetActive(false);
        }
    }

    public void AddSouls(int nr)
    {
        resources.souls += nr;
    }
    public void AddCoins(int nr)
    {
        resources.coins += nr;
    }
}
