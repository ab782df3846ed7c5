/*
 * Moves the map avatar toward the cursor at five units per second while Fire2 is held, swaps its
 * sprite by vertical direction and pushes fog clouds away around it. Its position is restored from
 * a Resources object at Start and written back every frame. Touching an event trigger opens that
 * event's story, and Tab toggles the map panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class FollowMouse : MonoBehaviour
{

    private Vector3 mousePosition;
    public Resources passPos;
    public LayerMask cloudLayer;
    public GameObject mapPanel;

    private GameObject playerImage;
    public Sprite runoBack;
    public Sprite runoFront;
    public Sprite runoSide;


    void Start()
    {
        passPos = FindObjectOfType<Resources>();
        playerImage = gameObject.transform.Find("PlayerImage").gameObject;
        if (passPos != null)
        {
            transform.position = passPos.position;
        }
        ClearClouds(this.transform);
    }
    // Update is called once per frame
    void Update()
    {
        if (Input.GetButton("Fire2"))
        {
            mousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition); //Gets mouse position
            mousePosition.z = transform.position.z; //Fixes the object to the z axis of the object calling the script
            transform.position = Vector3.MoveTowards(transform.position, mousePosition, Time.deltaTime * 5); //Moves the object toward the mouse
            ClearClouds(transform);
            rotateCharacter();
        }
        if (passPos != null)
        {
            passPos.position = transform.position;
        }
        mapMode();
    }

    private void rotateCharacter()
    {
        // A cursor above the avatar shows the back sprite; otherwise the front one is shown.
        if (this.transform.position.y < mousePosition.y)
        {
            playerImage.GetComponent<SpriteRenderer>().sprite = this.runoBack;
        }
        else
        {
            playerImage.GetComponent<SpriteRenderer>().sprite = this.runoFront;
        }
    }

    public void ClearClouds(Transform aroundWhat)
    {
        foreach (Collider2D fog in Physics2D.OverlapCircleAll(aroundWhat.position, 7f, cloudLayer))
        {
            // Each cloud moves to its own position mirrored away from the centre, so a cloud at
            // (3,0) around (1,0) goes to (5,0) over half a second. The collider's position sets
            // the target, but its parent object is the one moved.
            LeanTween.move(fog.transform.parent.gameObject, (fog.transform.position * 2) - aroundWhat.position, 0.5f);
        }
    }

    public void OnTriggerEnter2D(Collider2D collider)
    {
        ClearClouds(collider.transform);
        // The entered collider must carry an Eventnum.
        collider.GetComponent<Eventnum>().Story();
    }

    public void mapMode()
    {
        if (Input.GetKeyDown("tab"))
        {
            mapPanel.SetActive(!(mapPanel.activeSelf));
        }
    }
}
