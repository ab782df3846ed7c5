/*
 * Runs a grid battle: Awake builds a 14 by 7 board of random tile prefabs, Start places every ally
 * on the bottom row and sets the ability and cycle images, and Update counts down a 30 second turn
 * timer and handles clicks. Clicking a unit selects it and highlights tiles next to currentTile,
 * and clicking a highlighted tile moves the selection there. Move, Highlight and CheckCollider
 * share selectedBoi, currentTile and highlightedTile, and every Move clears both the selection and
 * the highlight.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class FightController : MonoBehaviour
{
    public delegate void Action(GameObject selected, GameObject targetTile);
    public static List<GameObject> allies = new List<GameObject>();
    public Text timer;
    public GameObject player;
    public GameObject enemy;

    public GameObject[] tilePrefabs;
    public GameObject tileBox;
    public GameObject[,] tileMatrix;
    public GameObject currentTile;
    public GameObject selectedBoi;
    public GameObject playerStartPos;
    public GameObject cycleButton;
    public GameObject heroAbilityButton;
    public int activeCycle;
    public float currentTime = 30f;
    public List<GameObject> highlightedTile = new List<GameObject>();

    public Dictionary<GameObject, (int, int)> tileDictionary = new Dictionary<GameObject, (int, int)>();
    public List<Sprite> heroAbilityImages = new List<Sprite>();
    public List<Sprite> cycleImages = new List<Sprite>();

    void Awake()
    {
        // Only indices 1 to 14 by 1 to 7 are filled, so row and column 0 and the cells just past
        // the far edges stay null, which lets Highlight look one step outside the board without
        // leaving the array.
        tileMatrix = new GameObject[30,30];
        for (int i = 1; i < 15; i++)
        {
            for (int j = 1; j < 8; j++)
            {
                // Centres the board on the origin: cell (1,1) sits at (-6,-2) and cell (14,7) at
                // (7,4).
                Vector3 pos = new Vector3(i-7, j-3, 0);
                tileMatrix[i,j] = Instantiate(tilePrefabs[Random.Range(0, tilePrefabs.Length)], pos, Quaternion.identity);
                tileMatrix[i,j].transform.SetParent(tileBox.transform);
                // Reverse lookup from a tile object back to its grid indices, used by Highlight.
                tileDictionary.Add(tileMatrix[i,j], (i,j));
            }
        }
    }

    void Start()
    {
        // allies is static and outlives the scene, so allies destroyed with an earlier scene are
        // dropped and the player is added only once.
        allies.RemoveAll(ally => ally == null);
        if (!(allies.Contains(player)))
        {
            allies.Add(player);
        }
        foreach(GameObject ally in allies)
        {
            // Random.Range with ints excludes the maximum, so each ally lands in a column from 1
            // to 13 of row 1.
            playerStartPos = tileMatrix[Random.Range(1,14), 1];
            Move(ally, playerStartPos.transform.Find("TileCollider").gameObject);
        }
        // Resources.character is used directly as an index, so it must be below the number of
        // ability images.
        heroAbilityButton.GetComponent<Image>().sprite = heroAbilityImages[Resources.character];
        activeCycle = Random.Range(0, cycleImages.Count);
        cycleButton.transform.Find("Image").gameObject.GetComponent<Image>().sprite = cycleImages[activeCycle];
    }

    // Update is called once per frame
    void Update()
    {
        // When the countdown reaches zero, EnemyAction resets it to 30, so the truncated display
        // runs from 29 down to 0 each turn.
        currentTime -= Time.deltaTime;
        timer.text = ((int) currentTime).ToString();
        if (currentTime <= 0)
        {
            EnemyAction();
        }
        if (Input.GetMouseButtonDown(0))
        {
            CheckCollider();
        }
    }

    public void EnemyAction()
    {
        currentTime = 30f;
    }

    public void Move(GameObject selected, GameObject tile)
    {
        // The tile passed in is the TileCollider child; its parent is the object that is stored,
        // keyed in tileDictionary and highlighted.
        currentTile = tile.transform.parent.gameObject;
        selected.transform.position = tile.transform.position;
        selected.transform.SetParent(tile.transform.parent.gameObject.transform);
        selectedBoi = null;
        foreach (GameObject currTile in highlightedTile)
        {
            currTile.GetComponentInChildren<SpriteRenderer>().color = Color.white;
        }
        highlightedTile.Clear();
    }

    private void CheckCollider()
    {
        RaycastHit2D hit = Physics2D.GetRayIntersection(Camera.main.ScreenPointToRay(Input.mousePosition));
        if(hit)
        {
            Debug.Log(hit.collider.name);
            // A tile click only counts when a unit is selected and the tile's parent is
            // highlighted; any other tile click does nothing.
            if(hit.collider.name == "TileCollider" && selectedBoi != null && highlightedTile.Contains(hit.collider.transform.parent.gameObject))
            {
                Move(selectedBoi, hit.collider.gameObject);
            }
            else if(hit.collider.name == "PlayerCollider")
            {
                selectedBoi = hit.collider.gameObject.transform.parent.gameObject;
                // Neighbours are found from currentTile, the tile reached by the last Move, with
                // range 1.
                Highlight(currentTile, 1);
            }
        }
    }

    private void Highlight(GameObject currentTile, int range)
    {
        int x = tileDictionary[currentTile].Item1;
        int y = tileDictionary[currentTile].Item2;
        HighlightAdd(tileMatrix[x, y+1]);
        HighlightAdd(tileMatrix[x, y-1]);
        HighlightAdd(tileMatrix[x+1, y]);
        HighlightAdd(tileMatrix[x-1, y]);
        // Range 2 adds the four diagonals, so from (3,4) it also marks (4,5), (4,3), (2,3) and
        // (2,5).
        if(range == 2)
        {
            HighlightAdd(tileMatrix[x+1, y+1]);
            HighlightAdd(tileMatrix[x+1, y-1]);
            HighlightAdd(tileMatrix[x-1, y-1]);
            HighlightAdd(tileMatrix[x-1, y+1]);
        }

        foreach (GameObject currTile in highlightedTile)
        {
            currTile.GetComponentInChildren<SpriteRenderer>().color = Color.magenta;
        }
    }

    private void HighlightAdd(GameObject theTile)
    {
        if(theTile != null)
        {
            highlightedTile.Add(theTile);
        }
    }

    public void Cycle()
    {
        activeCycle = Random.Range(0, cycleImages.Count);
        cycleButton.transform.Find("Image").gameObject.GetComponent<Image>().sprite = cycleImages[activeCycle];
        // Rerolling the cycle costs five seconds of the turn timer.
        currentTime -= 5;
    }
}
