/*
 * Animates a UI Text, or the CanvasGroup above it, with DOTween sequences for pulses, fades and
 * text swaps that scale and blink. Awake caches the Text, its transform and x scale, its starting
 * colour and the parent CanvasGroup. Each effect then takes one of up to three routes: activating
 * an assigned Animator's object, tweening the group's alpha, or tweening the text colour between
 * startColor and alphaColor. Before building a sequence, a method kills the one carrying the same
 * id, made from the instance id plus an effect name, so a repeat call restarts that effect instead
 * of stacking a second one.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UIText : MonoBehaviour
{
	private Text textTo;

	/// <summary>
	/// Set only when a Text is found; the text-colour branches scale this transform.
	/// </summary>
	private Transform textTrans;

	/// <summary>
	/// Transform of the parent CanvasGroup; the group branches scale it, except in Pulse, which
	/// scales textTrans.
	/// </summary>
	private Transform groupTrans;

	/// <summary>
	/// Colour the text returns to when it is shown again.
	/// </summary>
	private Color startColor;

	[SerializeField]
	private Color alphaColor;

	/// <summary>
	/// Resting size read from the x axis only; DOScale with one float sets all three axes, so a
	/// non-uniform scale becomes uniform after the first effect.
	/// </summary>
	private float scale;

	/// <summary>
	/// GetComponentInParent also checks this object itself, so a CanvasGroup on the same object
	/// counts.
	/// </summary>
	private CanvasGroup OurGroup;

	[SerializeField]
	[Header("Text effect settings")]
	private bool StartAsOff;

	[SerializeField]
	private Animator animToPlayonEffect;

	[SerializeField]
	[Range(0f, 5f)]
	private float minScale = 1f;

	[SerializeField]
	[Range(0f, 5f)]
	private float maxScale = 1f;

	[Range(0f, 5f)]
	[SerializeField]
	private float effectDuration = 1f;

	private void Awake()
	{
		textTo = gameObject.GetComponent<Text>();
		if (textTo)
		{
			scale = textTo.transform.localScale.x;
			textTrans = textTo.transform;
		}
		else
		{
			scale = 1f;
		}
		if (textTo)
		{
			startColor = textTo.color;
		}
		else
		{
			startColor = Color.white;
		}
		OurGroup = GetComponentInParent<CanvasGroup>();
		if (OurGroup)
		{
			groupTrans = OurGroup.transform;
		}
		// Keeps the Inspector colour unless it is transparent black, e.g. startColor (1, 0.5, 0,
		// 1) gives alphaColor (1, 0.5, 0, 0), so fading changes only the alpha.
		if (alphaColor == new Color(0f, 0f, 0f, 0f))
		{
			alphaColor = new Color(startColor.r, startColor.g, startColor.b, 0f);
		}
	}

	private void Start()
	{
		// Start runs after Awake, so alphaColor has already been resolved here.
		if (StartAsOff)
		{
			if (OurGroup)
			{
				groupTrans = OurGroup.transform;
				OurGroup.alpha = 0f;
			}
			else
			{
				textTo.color = alphaColor;
			}
		}
	}

	public void UpdateText(string value)
	{
		if (textTo)
		{
			textTo.text = value;
		}
	}

	public void Pulse(float delay)
	{
		// Passing false stops the old sequence where it is, without jumping its tweens to their
		// end values.
		DOTween.Kill($"{GetInstanceID()} Pulse", false);
		Sequence sequence = DOTween.Sequence();
		// Recovers the Text if it is null, for example when Pulse is called before Awake has run.
		if (textTo == null)
		{
			textTo = gameObject.GetComponent<Text>();
		}
		if (OurGroup)
		{
			// A zero-duration tween snaps the alpha to 1 at time 0, so the pulse starts from fully
			// visible.
			sequence.Insert(0f, DOTween.To(() => OurGroup.alpha, delegate(float x)
			{
				OurGroup.alpha = x;
			}, 1f, 0f));
			// Four quarter steps start at delay; with delay 0.5 and effectDuration 1 they begin at
			// 0.5, 0.75, 1.0 and 1.25 and the pulse ends at 1.5.
			sequence.Insert(delay, DOTween.To(() => OurGroup.alpha, delegate(float x)
			{
				OurGroup.alpha = x;
			}, 0f, effectDuration / 4f));
			// The scale dips to minScale, returns, rises to maxScale and returns, in step with the
			// alpha blinks.
			sequence.Insert(delay, textTrans.DOScale(minScale, effectDuration / 4f));
			sequence.Insert(delay + effectDuration / 4f, DOTween.To(() => OurGroup.alpha, delegate(float x)
			{
				OurGroup.alpha = x;
			}, 1f, effectDuration / 4f));
			sequence.Insert(delay + effectDuration / 4f, textTrans.DOScale(scale, effectDuration / 4f));
			// The group fades out on the first and third steps and back in on the others, so it
			// blinks twice, as the text colour branch does.
			sequence.Insert(delay + 2f * effectDuration / 4f, DOTween.To(() => OurGroup.alpha, delegate(float x)
			{
				OurGroup.alpha = x;
			}, 0f, effectDuration / 4f));
			sequence.Insert(delay + 2f * effectDuration / 4f, textTrans.DOScale(maxScale, effectDuration / 4f));
			sequence.Insert(delay + 3f * effectDuration / 4f, DOTween.To(() => OurGroup.alpha, delegate(float x)
			{
				OurGroup.alpha = x;
			}, 1f, effectDuration / 4f));
			sequence.Insert(delay + 3f * effectDuration / 4f, textTrans.DOScale(scale, effectDuration / 4f));
		}
		else
		{
			sequence.Insert(0f, DOTween.To(() => textTo.color, delegate(Color x)
			{
				textTo.color = x;
			}, startColor, 0f));
			sequence.Insert(delay, DOTween.To(() => textTo.color, delegate(Color x)
			{
				textTo.color = x;
			}, alphaColor, effectDuration / 4f));
			sequence.Insert(delay, textTrans.DOScale(minScale, effectDuration / 4f));
			sequence.Insert(delay + effectDuration / 4f, DOTween.To(() => textTo.color, delegate(Color x)
			{
				textTo.color = x;
			}, startColor, effectDuration / 4f));
			sequence.Insert(delay + effectDuration / 4f, textTrans.DOScale(scale, effectDuration / 4f));
			sequence.Insert(delay + 2f * effectDuration / 4f, DOTween.To(() => textTo.color, delegate(Color x)
			{
				textTo.color = x;
			}, alphaColor, effectDuration / 4f));
			sequence.Insert(delay + 2f * effectDuration / 4f, textTrans.DOScale(maxScale, effectDuration / 4f));
			sequence.Insert(delay + 3f * effectDuration / 4f, DOTween.To(() => textTo.color, delegate(Color x)
			{
				textTo.color = x;
			}, startColor, effectDuration / 4f));
			sequence.Insert(delay + 3f * effectDuration / 4f, textTrans.DOScale(scale, effectDuration / 4f));
		}
		// The id is set after the tweens are added; Kill matches this exact string on the next
		// call.
		sequence.SetId($"{GetInstanceID()} Pulse");
	}

	public void PulseIn(float delay)
	{
		// Returns before Kill, so a PulseIn sequence that is already running keeps playing.
		if (animToPlayonEffect)
		{
			animToPlayonEffect.gameObject.SetActive(true);
			return;
		}
		DOTween.Kill($"{GetInstanceID()} PulseIn", false);
		Sequence sequence = DOTween.Sequence();
		if (OurGroup)
		{
			// Instead of snapping, the group fades in over a third of the delay, e.g. delay 0.9
			// gives 0.3 seconds.
			sequence.Insert(0f, DOTween.To(() => OurGroup.alpha, delegate(float x)
			{
				OurGroup.alpha = x;
			}, 1f, delay / 3f));
			sequence.Insert(delay, DOTween.To(() => OurGroup.alpha, delegate(float x)
			{
				OurGroup.alpha = x;
			}, 0f, effectDuration / 4f));
			sequence.Insert(delay, groupTrans.DOScale(minScale, effectDuration / 4f));
			sequence.Insert(delay + effectDuration / 4f, DOTween.To(() => OurGroup.alpha, delegate(float x)
			{
				OurGroup.alpha = x;
			}, 1f, effectDuration / 4f));
			sequence.Insert(delay + effectDuration / 4f, groupTrans.DOScale(scale, effectDuration / 4f));
			sequence.Insert(delay + 2f * effectDuration / 4f, DOTween.To(() => OurGroup.alpha, delegate(float x)
			{
				OurGroup.alpha = x;
			}, 0f, effectDuration / 4f));
			sequence.Insert(delay + 2f * effectDuration / 4f, groupTrans.DOScale(maxScale, effectDuration / 4f));
			sequence.Insert(delay + 3f * effectDuration / 4f, DOTween.To(() => OurGroup.alpha, delegate(float x)
			{
				OurGroup.alpha = x;
			}, 1f, effectDuration / 4f));
			sequence.Insert(delay + 3f * effectDuration / 4f, groupTrans.DOScale(scale, effectDuration / 4f));
			// A fifth step starting at delay + effectDuration fades the group out again, so
			// PulseIn ends hidden, unlike Pulse.
			sequence.Insert(delay + 4f * effectDuration / 4f, DOTween.To(() => OurGroup.alpha, delegate(float x)
			{
				OurGroup.alpha = x;
			}, 0f, effectDuration / 4f));
		}
		else
		{
			sequence.Insert(0f, DOTween.To(() => textTo.color, delegate(Color x)
			{
				textTo.color = x;
			}, startColor, delay / 3f));
			sequence.Insert(delay, DOTween.To(() => textTo.color, delegate(Color x)
			{
				textTo.color = x;
			}, alphaColor, effectDuration / 4f));
			sequence.Insert(delay, textTrans.DOScale(minScale, effectDuration / 4f));
			sequence.Insert(delay + effectDuration / 4f, DOTween.To(() => textTo.color, delegate(Color x)
			{
				textTo.color = x;
			}, startColor, effectDuration / 4f));
			sequence.Insert(delay + effectDuration / 4f, textTrans.DOScale(scale, effectDuration / 4f));
			sequence.Insert(delay + 2f * effectDuration / 4f, DOTween.To(() => textTo.color, delegate(Color x)
			{
				textTo.color = x;
			}, alphaColor, effectDuration / 4f));
			sequence.Insert(delay + 2f * effectDuration / 4f, textTrans.DOScale(maxScale, effectDuration / 4f));
			sequence.Insert(delay + 3f * effectDuration / 4f, DOTween.To(() => textTo.color, delegate(Color x)
			{
				textTo.color = x;
			}, startColor, effectDuration / 4f));
			sequence.Insert(delay + 3f * effectDuration / 4f, textTrans.DOScale(scale, effectDuration / 4f));
			// As in the group branch, the last step leaves the text at alphaColor.
			sequence.Insert(delay + 4f * effectDuration / 4f, DOTween.To(() => textTo.color, delegate(Color x)
			{
				textTo.color = x;
			}, alphaColor, effectDuration / 4f));
		}
		sequence.SetId($"{GetInstanceID()} PulseIn");
	}

	public void PulseTextUpdate(string newText)
	{
		// Shares the ScaleFade id with ScaleFadeInOutTextUpdate, so starting either one cancels
		// the other's running sequence.
		DOTween.Kill($"{GetInstanceID()} ScaleFade", false);
		Sequence sequence = DOTween.Sequence();
		if (textTo == null)
		{
			textTo = gameObject.GetComponent<Text>();
		}
		if (OurGroup)
		{
			sequence.Insert(0f, DOTween.To(() => OurGroup.alpha, delegate(float x)
			{
				OurGroup.alpha = x;
			}, 1f, 0f));
			// The group grows to maxScale while fading out over the first half of effectDuration.
			sequence.Insert(0f, groupTrans.DOScale(maxScale, effectDuration / 2f));
			sequence.Insert(0f, DOTween.To(() => OurGroup.alpha, delegate(float x)
			{
				OurGroup.alpha = x;
			}, 0f, effectDuration / 2f));
			// A zero-duration string tween acts as a timed setter: the text changes at the
			// midpoint, e.g. 0.5 for effectDuration 1, when it is fully faded, so the swap is not
			// seen.
			sequence.Insert(effectDuration / 2f, DOTween.To(() => textTo.text, delegate(string x)
			{
				textTo.text = x;
			}, newText, 0f));
			sequence.Insert(effectDuration / 2f, DOTween.To(() => OurGroup.alpha, delegate(float x)
			{
				OurGroup.alpha = x;
			}, 1f, effectDuration / 2f));
			// Second half: fades back in and shrinks to the stored scale.
			sequence.Insert(effectDuration / 2f, groupTrans.DOScale(scale, effectDuration / 2f));
		}
		else
		{
			sequence.Insert(0f, DOTween.To(() => textTo.color, delegate(Color x)
			{
				textTo.color = x;
			}, startColor, 0f));
			sequence.Insert(0f, textTrans.DOScale(maxScale, effectDuration / 2f));
			sequence.Insert(0f, DOTween.To(() => textTo.color, delegate(Color x)
			{
				textTo.color = x;
			}, alphaColor, effectDuration / 2f));
			sequence.Insert(effectDuration / 2f, DOTween.To(() => textTo.text, delegate(string x)
			{
				textTo.text = x;
			}, newText, 0f));
			sequence.Insert(effectDuration / 2f, DOTween.To(() => textTo.color, delegate(Color x)
			{
				textTo.color = x;
			}, startColor, effectDuration / 2f));
			sequence.Insert(effectDuration / 2f, textTrans.DOScale(scale, effectDuration / 2f));
		}
		sequence.SetId($"{GetInstanceID()} ScaleFade");
	}

	public void SetAlfaVisible(bool value, float delay = 0f)
	{
		// Uses its own Fade id, so it stops only earlier fades and not the pulse or scale-fade
		// sequences.
		DOTween.Kill($"{GetInstanceID()} Fade", false);
		Sequence sequence = DOTween.Sequence();
		if (textTo == null)
		{
			textTo = gameObject.GetComponent<Text>();
		}
		// With an Animator, visibility means whether its object is active; no tween runs.
		if (animToPlayonEffect)
		{
			if (value)
			{
				animToPlayonEffect.gameObject.SetActive(true);
			}
			else
			{
				animToPlayonEffect.gameObject.SetActive(false);
			}
			return;
		}
		else if (OurGroup)
		{
			if (!value)
			{
				// Tweens from the current alpha, so a fade cut short by a new call continues from
				// where it stopped.
				sequence.Insert(delay, DOTween.To(() => OurGroup.alpha, delegate(float x)
				{
					OurGroup.alpha = x;
				}, 0f, effectDuration));
			}
			else
			{
				sequence.Insert(delay, DOTween.To(() => OurGroup.alpha, delegate(float x)
				{
					OurGroup.alpha = x;
				}, 1f, effectDuration));
			}
		}
		else if (!value)
		{
			// Without a CanvasGroup, hiding and showing switch the text colour between alphaColor
			// and startColor over effectDuration.
			sequence.Insert(delay, DOTween.To(() => textTo.color, delegate(Color x)
			{
				textTo.color = x;
			}, alphaColor, effectDuration));
		}
		else
		{
			sequence.Insert(delay, DOTween.To(() => textTo.color, delegate(Color x)
			{
				textTo.color = x;
			}, startColor, effectDuration));
		}
		sequence.SetId($"{GetInstanceID()} Fade");
	}

	public void ScaleFadeInOutTextUpdate(string value)
	{
		DOTween.Kill($"{GetInstanceID()} ScaleFade", false);
		Sequence sequence = DOTween.Sequence();
		if (textTo == null)
		{
			textTo = gameObject.GetComponent<Text>();
		}
		if (animToPlayonEffect)
		{
			// The text is set at once and the animator's object is activated, while the sequence
			// created above stays empty.
			textTo.text = value;
			animToPlayonEffect.gameObject.SetActive(true);
		}
		else if (OurGroup)
		{
			textTo.text = value;
			// The new text and full alpha are applied at once, before the sequence starts.
			OurGroup.alpha = 1f;
			// With effectDuration 1: scale to 1 over 0 to 0.2, shrink to minScale until 0.6, then
			// grow to maxScale while fading out until 1.0.
			sequence.Insert(0f, groupTrans.DOScale(1f, effectDuration * 0.2f));
			sequence.Insert(effectDuration * 0.2f, groupTrans.DOScale(minScale, effectDuration * 0.4f));
			sequence.Insert(effectDuration * 0.6f, groupTrans.DOScale(maxScale, effectDuration * 0.4f));
			sequence.Insert(effectDuration * 0.6f, DOTween.To(() => OurGroup.alpha, delegate(float x)
			{
				OurGroup.alpha = x;
			}, 0f, effectDuration * 0.4f));
			// A zero-duration scale snaps the group to 0.5 once it is invisible.
			sequence.Insert(effectDuration, groupTrans.DOScale(0.5f, 0f));
		}
		else
		{
			textTo.text = value;
			textTo.color = startColor;
			sequence.Insert(0f, textTrans.DOScale(1f, effectDuration * 0.2f));
			sequence.Insert(effectDuration * 0.2f, textTrans.DOScale(minScale, effectDuration * 0.4f));
			sequence.Insert(effectDuration * 0.6f, textTrans.DOScale(maxScale, effectDuration * 0.4f));
			sequence.Insert(effectDuration * 0.6f, DOTween.To(() => textTo.color, delegate(Color x)
			{
				textTo.color = x;
			}, alphaColor, effectDuration * 0.4f));
			sequence.Insert(effectDuration, textTrans.DOScale(0.5f, 0f));
		}
		sequence.SetId($"{GetInstanceID()} ScaleFade");
	}

	public void DelayedScaleFadeInOutTextUpdate(string value, float delay)
	{
		DOTween.Kill($"{GetInstanceID()} DelayedScaleFade", false);
		Sequence sequence = DOTween.Sequence();
		if (textTo == null)
		{
			textTo = gameObject.GetComponent<Text>();
		}
		if (OurGroup)
		{
			// Unlike the non-delayed version, the text and visibility are set at delay, so the old
			// text stays on screen until then.
			sequence.Insert(delay, DOTween.To(() => textTo.text, delegate(string x)
			{
				textTo.text = x;
			}, value, 0f));
			sequence.Insert(delay, DOTween.To(() => OurGroup.alpha, delegate(float x)
			{
				OurGroup.alpha = x;
			}, 1f, 0f));
			sequence.Insert(delay, groupTrans.DOScale(1f, effectDuration * 0.2f));
			sequence.Insert(delay + effectDuration * 0.2f, groupTrans.DOScale(minScale, effectDuration * 0.4f));
			sequence.Insert(delay + effectDuration * 0.6f, groupTrans.DOScale(maxScale, effectDuration * 0.4f));
			sequence.Insert(delay + effectDuration * 0.6f, DOTween.To(() => OurGroup.alpha, delegate(float x)
			{
				OurGroup.alpha = x;
			}, 0f, effectDuration * 0.4f));
			// The snap comes 0.1 × effectDuration after the fade ends, e.g. at 1.6 for delay 0.5
			// and effectDuration 1.
			sequence.Insert(delay + effectDuration * 1.1f, groupTrans.DOScale(0.5f, 0f));
			// Sets alpha 0 again at the snap time, so the group stays hidden even if the fade was
			// shortened.
			sequence.Insert(delay + effectDuration * 1.1f, DOTween.To(() => OurGroup.alpha, delegate(float x)
			{
				OurGroup.alpha = x;
			}, 0f, 0f));
		}
		else
		{
			sequence.Insert(delay, DOTween.To(() => textTo.text, delegate(string x)
			{
				textTo.text = x;
			}, value, 0f));
			sequence.Insert(delay, DOTween.To(() => textTo.color, delegate(Color x)
			{
				textTo.color = x;
			}, startColor, 0f));
			sequence.Insert(delay, textTrans.DOScale(1f, effectDuration * 0.2f));
			sequence.Insert(delay + effectDuration * 0.2f, textTrans.DOScale(minScale, effectDuration * 0.4f));
			sequence.Insert(delay + effectDuration * 0.6f, textTrans.DOScale(maxScale, effectDuration * 0.4f));
			sequence.Insert(delay + effectDuration * 0.6f, DOTween.To(() => textTo.color, delegate(Color x)
			{
				textTo.color = x;
			}, alphaColor, effectDuration * 0.4f));
			sequence.Insert(delay + effectDuration * 1.1f, textTrans.DOScale(0.5f, 0f));
			// Sets alphaColor again at the snap time, matching the group branch.
			sequence.Insert(delay + effectDuration * 1.1f, DOTween.To(() => textTo.color, delegate(Color x)
			{
				textTo.color = x;
			}, alphaColor, 0f));
		}
		sequence.SetId($"{GetInstanceID()} DelayedScaleFade");
	}
}
