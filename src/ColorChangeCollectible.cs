/*
 * Holds a palette colour index, tints its child sprites and its Light with that colour, and hands
 * the index to a car that enters its trigger. Awake caches components and finds GameState on the
 * "TrackLogic" object; Start registers with it and reads the static palette, so the palette's
 * Awake must already have run. A catch hides the meshes, starts a coroutine that shows them again
 * after a fixed delay, and runs a DOTween sequence that clears the tint at once and restores it
 * over the same delay. While it is not working, a qualifying car only gets an empty-catch sound.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class ColorChangeCollectible : MonoBehaviour
{
    [Header("Color settings:")]
    [SerializeField]
    protected Color32 currentColor;
    [SerializeField]
    protected Color32 startColor;
    public int CurrentColNr;
    protected int colorsLenght;
    [SerializeField][Range(0f, 2f)]
    protected float catchMaxSize;
    [SerializeField]
    private string carColliderName = "caroseria";

    [Header("Catch fx settings:")]
    protected float catchDuration = 0.1f;
    protected float catchCooldown = 6f;
    [SerializeField]
    private Color32 alfaColor;


    protected SpriteRenderer[] sprites;
    protected Vector3 startPos;
    private Transform myTransform;
    public bool IsWorking = true;
    private Sequence seq;
    private WaitForSeconds wait;
    private Light collectibleLight;
    private GameState gameState;
    private MeshRenderer[] meshRenderers;

    private UnityStandardAssets.Vehicles.Car.CarController carInTrigger;

    protected void Awake()
    {
        // Set variable
        sprites = GetComponentsInChildren<SpriteRenderer>();
        myTransform = transform;
        collectibleLight = GetComponent<Light>();
        gameState = GameObject.Find("TrackLogic").GetComponent<GameState>();
        meshRenderers = GetComponentsInChildren<MeshRenderer>();
    }

    public void Start()
    {
        gameState.RegisterCollectibe();

        startPos = myTransform.position;
        colorsLenght = ColorPaleteScript.GetLength();
        ColorChange(ColorPaleteScript.GetColor(CurrentColNr));
        startColor = currentColor;
        IsWorking = true;

        for (int i = 0; i < meshRenderers.Length; i++)
        {
            meshRenderers[i].enabled = true;
        }
        // 0.1 + 6 + 1 gives 7.1 seconds, created once and reused by every catch coroutine; it
        // matches the restore time used in the tween sequence.
        wait = new WaitForSeconds(catchDuration + catchCooldown + 1);
    }

    private IEnumerator CatchWaitAndWork()
    {
        
        IsWorking = false;
        
        for (int i = 0; i < meshRenderers.Length; i++)
        {
            meshRenderers[i].enabled = false;
        }
        
        // The body runs only once, because IsWorking is set back to true after the single wait.
        while (!IsWorking)
        {
            yield return wait;
            IsWorking = true;
            for (int i = 0; i < meshRenderers.Length; i++)
            {
                meshRenderers[i].enabled = true;
            }
        }
    }

    void OnTriggerEnter(Collider col)
    {

        if (col.name == carColliderName)
        {
            carInTrigger = col.GetComponent<ICollider>().Car;
            // && binds tighter than ||, so a Player qualifies on its tag alone, while a Bot must
            // also have IsPlayerInRange.
            if (col.CompareTag("Player") || col.CompareTag("Bot") && carInTrigger.CarAi.IsPlayerInRange)
            {
                if (IsWorking)
                {
                    carInTrigger.ColorController.CatchColorCollectible(CurrentColNr, gameObject.GetInstanceID());

                    // Set here before the coroutine starts, so a second trigger in the same frame
                    // already takes the else branch.
                    IsWorking = false;
                    StartCoroutine(CatchWaitAndWork());

                    // The id matches the one set below, so a new catch stops this instance's
                    // earlier sequence before building a new one.
                    DOTween.Kill(GetInstanceID().ToString() + "colorchange");
                    seq = DOTween.Sequence();
                    for (int i = 0; i < sprites.Length; i++)
                    {
                        seq.Insert(0, sprites[i].material.DOColor(alfaColor, "_TintColor", 0));
                        // Inserted at the 7.1 second mark with a one second duration, so the tint
                        // returns just as the meshes are shown again.
                        seq.Insert(catchDuration + catchCooldown + 1, sprites[i].material.DOColor(currentColor, "_TintColor", 1));
                    }
                    seq.Insert(0, collectibleLight.DOColor(alfaColor, 0));
                    seq.Insert(catchDuration + catchCooldown + 1, collectibleLight.DOColor(currentColor, 1));
                    seq.SetId(GetInstanceID().ToString() + "colorchange");
                }
                else
                {
                    carInTrigger.CarSoundController.PlayOnceCatchColorEmptySound();
                }
            }
        }
    }
    protected void ColorChange(Color color)
    {
        for (int i = 0; i < sprites.Length; i++)
        {
            // The tint goes through the "_TintColor" shader property, which is the same one the
            // catch tween animates.
            sprites[i].material.SetColor("_TintColor", color);
        }
        collectibleLight.color = color;
        currentColor = color;
    }

    public void RandomColor()
    {
        int oldcol = CurrentColNr;
        // Random.Range with ints excludes its upper bound, so it draws from 0 to colorsLenght - 1
        // and repeats until the index differs from the previous one.
        while (CurrentColNr == oldcol)
        {
            CurrentColNr = Random.Range(0, colorsLenght);
        }
        currentColor = ColorPaleteScript.GetColor(CurrentColNr);
        ColorChange(currentColor);
    }

    public void SetColor(int colorNr)
    {
        CurrentColNr = colorNr;
        currentColor = ColorPaleteScript.GetColor(CurrentColNr);
        ColorChange(currentColor);
    }

    
}
