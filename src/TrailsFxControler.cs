/*
 * Switches a car's first two trail renderers on while the car brakes and off when braking stops.
 * The switching is driven by the SGP.TickingMachine tick event rather than by Update. A car with
 * owner ID -1 only gets trails while its AI reports the player in range. Separate helpers animate
 * the trails' time length in and out with DOTween sequences, keyed by this instance's ID.
 */
using DG.Tweening;
using UnityEngine;
using UnityStandardAssets.Vehicles.Car;

public class TrailsFxControler : MonoBehaviour
{
    [SerializeField]
    private float fadeDuration = 0.5f;

    private Color startColor, alphaColor;

    /// <summary>
    /// The first trail's initial time, which FadeIn grows the length back to.
    /// </summary>
    private float lifeTime;

    private CarController car;

    private TrailRenderer[] trails;

    /// <summary>
    /// Whether the trails are currently on, so they are toggled only when braking changes.
    /// </summary>
    private bool isPlayed;

    private void Awake()
    {
        car = GetComponentInParent<CarController>();
        trails = GetComponentsInChildren<TrailRenderer>();
    }

	private void Start()
	{
        // OnDestroy removes this handler, so the event stops calling a destroyed component.
        SGP.TickingMachine.Tick += NewUpdate;
		// Requires at least two TrailRenderers among the children.
		trails[0].enabled = false;
		trails[1].enabled = false;
		lifeTime = trails[0].time;
	}

    private void OnDestroy()
    {
        SGP.TickingMachine.Tick -= NewUpdate;
    }

    private void NewUpdate(float deltaTime)
    {
        bool canSee = car.CarOwnerID != -1;
        canSee |= (car.CarOwnerID == -1 && car.CarAi.IsPlayerInRange);
        // When the car cannot be seen nothing changes, so trails that are already on stay on.
        if (canSee)
        {
            if (car.IsBraking)
            {
                if (!isPlayed)
                {
                    trails[0].enabled = true;
                    trails[1].enabled = true;
                    isPlayed = true;
                }
            }
            else if (isPlayed)
            {
                trails[0].enabled = false;
                trails[1].enabled = false;
                isPlayed = false;
            }
        }
    }

    private void PlaySpeedTrail()
    {
        trails[0].enabled = true;
        trails[1].enabled = true;
        // Starts from zero length so FadeIn can grow it to lifeTime over fadeDuration.
        trails[0].time = 0;
        trails[1].time = 0;
        FadeIn();
    }

    private void StopTrail()
    {
        trails[0].enabled = false;
        trails[1].enabled = false;
    }

    private void FadeOutSpeedTrail()
    {
        // Killing both IDs stops any running fade before a new one starts, so two tweens never
        // drive the same time value.
        DOTween.Kill(this.GetInstanceID().ToString() + "FadeIn");
        DOTween.Kill(this.GetInstanceID().ToString() + "FadeOut");
        
        Sequence s = DOTween.Sequence();

        s.Insert(0, DOTween.To(() => trails[0].time, x => trails[0].time = x, 0, fadeDuration));
        s.Insert(0, DOTween.To(() => trails[1].time, x => trails[1].time = x, 0, fadeDuration));
        // Disables the trails once their length reaches zero.
        s.OnComplete(StopTrail);
        s.SetId(this.GetInstanceID().ToString() + "FadeOut");
    }

    private void FadeIn()
	{
		DOTween.Kill(this.GetInstanceID().ToString() + "FadeIn");
        DOTween.Kill(this.GetInstanceID().ToString() + "FadeOut");

        Sequence s = DOTween.Sequence();

		s.Insert(0, DOTween.To(() => trails[0].time , x => trails[0].time = x, lifeTime, fadeDuration));
		s.Insert(0, DOTween.To(() => trails[1].time , x => trails[1].time = x, lifeTime, fadeDuration));
	    s.SetId(this.GetInstanceID().ToString() + "FadeIn");
    }
}
