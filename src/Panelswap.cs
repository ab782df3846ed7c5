/*
 * Keeps one scene-switching and options manager alive across scene loads, along with its canvas
 * and audio manager. Escape toggles the options panel: it slides up from one screen height below
 * while a clear overlay fades in, and it slides back out on the next press. Swap loads a scene by
 * name and shows the resource panel and save button in every scene but MenuScene. The hero, soul
 * and menu panels swap visibility in pairs.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Panelswap : MonoBehaviour
{
    public Scene thisScene;

    public GameObject optPanel;
    public GameObject resourcePanel;
    public GameObject saveButton;
    public CanvasGroup clearPanel;
    public GameObject heroPanel;
    public GameObject soulPanel;
    public GameObject menuPanel;
    public GameObject audioManager;
    bool inOpt;
    static Panelswap kept;

    // Start is called before the first frame update
    void Start()
    {
        optPanel.transform.localPosition = new Vector2(0, -Screen.height);
        thisScene = SceneManager.GetActiveScene();
    }

    private void Awake()
    {
        // Loading this object's scene again brings a new manager, canvas and audio manager, which
        // take the place of the kept ones.
        if (kept != null)
        {
            Destroy(kept.optPanel.transform.parent.gameObject);
            Destroy(kept.audioManager);
            Destroy(kept.gameObject);
        }
        // kept is static, so it outlives the instance and lets the next copy's Awake find the one
        // to destroy.
        kept = this;
        DontDestroyOnLoad(gameObject);
        DontDestroyOnLoad(optPanel.transform.parent);
        DontDestroyOnLoad(audioManager);
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown("escape"))
        {
            if (!inOpt)
            {
                Optin();
            }
            else
            {
                Optout();
            }
        }
    }
    public void Swap(string newScene)
    {
        SceneManager.LoadScene(newScene);
        thisScene = SceneManager.GetActiveScene();
        Debug.Log(thisScene.name);
        if (newScene != "MenuScene")
        {
            resourcePanel.SetActive(true);
            saveButton.SetActive(true);
        }
        else
        {
            resourcePanel.SetActive(false);
            saveButton.SetActive(false);
        }
    }

    public void Optin()
    {
        clearPanel.gameObject.SetActive(true);
        clearPanel.alpha = 0;
        clearPanel.LeanAlpha(1, 0.5f);

        optPanel.SetActive(true);
        optPanel.transform.localPosition = new Vector2(0, -Screen.height);
        optPanel.transform.LeanMoveLocalY(0, 0.5f);
        inOpt = true;
    }

    public void Optout()
    {
        clearPanel.LeanAlpha(0, 0.5f);
        // Optout leaves both objects active, only faded and moved off screen, and Optin resets
        // alpha and position before animating again.
        optPanel.LeanMoveLocalY(-Screen.height, 0.5f);
        inOpt = false;
    }

    public void Hero(bool show)
    {
        heroPanel.SetActive(show);
        menuPanel.SetActive(!show);
    }
    public void Soul(bool show)
    {
        soulPanel.SetActive(show);
        heroPanel.SetActive(!show);
    }

    public void QuitGame()
    {
        Application.Quit();
    }
}
