/*
 * Animates a menu screen. At start each eye gets one of the first two eye sprites, then three
 * helpers repeat every five seconds from the first frame. Stars rotate toward alternating angles
 * and rescale at random, eyes only rarely flicker into view, and the ghost drifts to random screen
 * points.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuController : MonoBehaviour
{
    public GameObject[] eyes;
    public GameObject[] stars;
    public GameObject ghost;
    public GameObject heroImage;
    public GameObject abilityImage;
    public Sprite[] eyesImages;

    bool way;

    // Start is called before the first frame update
    void Start()
    {
        foreach (var el in eyes)
        {
            el.GetComponent<Image>().sprite = eyesImages[Random.Range(0, 2)];
        }

        InvokeRepeating("StarHelper", 0, 5);
        InvokeRepeating("EyeHelper", 0, 5);
        InvokeRepeating("GhostHelper", 0, 5);
    }

    // Update is called once per frame
    void Update()
    {

    }
    void StarHelper()
    {
        foreach (var el in stars)
        {
            // The way flag flips after each pass, so successive calls aim every star at 180 and
            // then 360 degrees.
            if (!way)
            {
                LeanTween.rotateZ(el, 180, 5);
            }
            else
            {
                LeanTween.rotateZ(el, 360, 5);
            }
            float r = Random.Range(0.0f, 1.0f);
            LeanTween.scale(el, new Vector3(r, r, 1), Random.Range(3, 5));
        }
        way = !way;
    }

    void EyeHelper()
    {
        foreach (var el in eyes)
        {
            // Each eye shows on roughly one call in ten, since Random.Range(0, 10) yields 0 to 9.
            if (Random.Range(0, 10) == 0)
            {
                el.GetComponent<CanvasGroup>().LeanAlpha(1, 0.3f);
            }
            else
            {
                el.GetComponent<CanvasGroup>().LeanAlpha(0, 0.3f);
            }
        }
    }
    void GhostHelper()
    {
        ghost.LeanMove(new Vector3(Random.Range(0, Screen.width), Random.Range(0, Screen.height), 0), 5);
    }
}
