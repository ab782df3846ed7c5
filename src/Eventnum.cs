/*
 * Marks a map event that removes itself at Start if any terrain collider lies within 5 units. When
 * triggered, it fills and opens one of MapController's static story panels, chosen by selector.
 */
using UnityEngine;
using UnityEngine.UI;

public class Eventnum : MonoBehaviour
{
    public int selector;
    public GameObject currentPanel;
    public string storyText;
    public string story;
    /// <summary>
    /// Four slots by default, but the array length decides how many choice buttons Story shows.
    /// </summary>
    public string[] choiceText = new string[4];
    public LayerMask terrain;

    void Start()
    {
        // Any overlap at all removes the event, and the loop body does not use the collider.
        foreach (Collider2D terrainPiece in Physics2D.OverlapCircleAll(transform.position, 5f, terrain))
        {
            Destroy(gameObject);
        }
    }

    public void Story()
    {
        Debug.Log("si");
        // Selector 0 writes the title, body and choice texts before showing panel 0, selector 1
        // only shows panel 1, and other values show nothing.
        switch (selector)
        {
            case 0:
                MapController.storyPanels[selector].SetActive(true);
                MapController.storyText.text = storyText;
                MapController.story.text = story;
                // There are four choice slots: slots within choiceText are shown and those beyond
                // it hidden. For example, two choices hide slots 2 and 3.
                for (int i = 0; i < 4; i++)
                {
                    if(i < choiceText.Length)
                    {
                        MapController.choiceBox.GetChild(i).gameObject.SetActive(true);
                        MapController.storyChoices[i].GetComponent<Text>().text = choiceText[i];
                        Debug.Log(choiceText[i]);
                        Debug.Log(MapController.storyChoices[i]);
                    }
                    else
                    {
                        MapController.choiceBox.GetChild(i).gameObject.SetActive(false);
                    }
                }
                break;
            case 1:
                MapController.storyPanels[selector].SetActive(true);
                break;
        }
    }

}
