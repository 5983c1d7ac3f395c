using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Animates a UI Text's colour and scale, or its parent CanvasGroup's alpha and scale when one
/// exists, through DOTween sequences tagged with this instance's ID so a repeat call can kill the
/// previous run.
/// </summary>
public class UIText : MonoBehaviour
{
	private Text textTo;

	private Transform textTrans;

	private Transform groupTrans;

	private Color startColor;

	[SerializeField]
	private Color alphaColor;

	private float scale;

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
		textTo = ((Component)this).gameObject.GetComponent<Text>();
		if ((bool)textTo)
		{
			scale = ((Component)textTo).transform.localScale.x;
			textTrans = ((Component)textTo).transform;
		}
		else
		{
			scale = 1f;
		}
		if ((bool)textTo)
		{
			startColor = ((Graphic)textTo).color;
		}
		else
		{
			startColor = Color.white;
		}
		// GetComponentInParent also searches this object, so a CanvasGroup here or on any ancestor
		// switches every effect to group alpha instead of text colour.
		OurGroup = ((Component)this).GetComponentInParent<CanvasGroup>();
		if ((bool)OurGroup)
		{
			groupTrans = ((Component)OurGroup).transform;
		}
		// An all-zero colour is treated as unset, so the fade target becomes the starting colour
		// with alpha zero; a colour that is truly transparent black cannot be chosen in the
		// Inspector.
		if (alphaColor == new Color(0f, 0f, 0f, 0f))
		{
			alphaColor = new Color(startColor.r, startColor.g, startColor.b, 0f);
		}
	}

	private void Start()
	{
		// Runs in Start rather than Awake so OurGroup and alphaColor are already resolved; with no
		// CanvasGroup this path reads textTo and needs a Text on the object.
		if (StartAsOff)
		{
			if ((bool)OurGroup)
			{
				groupTrans = ((Component)OurGroup).transform;
				OurGroup.alpha = 0f;
			}
			else
			{
				((Graphic)textTo).color = alphaColor;
			}
		}
	}

	public void UpdateText(string value)
	{
		if ((bool)textTo)
		{
			textTo.text = value;
		}
	}

	/// <summary>
	/// Four quarter-length steps after delay: shrink to minScale, back to the starting scale, grow
	/// to maxScale, back again; with effectDuration 1 and delay 0.5 the steps begin at 0.5, 0.75,
	/// 1.0 and 1.25.
	/// </summary>
	public void Pulse(float delay)
	{
		// Each effect kills only the sequence carrying its own ID, without completing it, so an
		// interrupted run leaves alpha and scale wherever they stopped.
		DOTween.Kill($"{((Component)this).GetInstanceID()} Pulse", false);
		Sequence val = DOTween.Sequence();
		if ((Object)(object)textTo == (Object)null)
		{
			textTo = ((Component)this).gameObject.GetComponent<Text>();
		}
		if ((bool)OurGroup)
		{
			// A zero-length tween at time 0 snaps the group visible as soon as the sequence
			// starts, before the delay runs.
			val.Insert(0f, DOTween.To(() => OurGroup.alpha, delegate(float x)
			{
				OurGroup.alpha = x;
			}, 1f, 0f));
			val.Insert(delay, DOTween.To(() => OurGroup.alpha, delegate(float x)
			{
				OurGroup.alpha = x;
			}, 0f, effectDuration / 4f));
			// Pulse scales the text transform even when a CanvasGroup drives alpha, so textTrans
			// must exist, which needs a Text on this object at Awake.
			val.Insert(delay, textTrans.DOScale(minScale, effectDuration / 4f));
			val.Insert(delay + effectDuration / 4f, DOTween.To(() => OurGroup.alpha, delegate(float x)
			{
				OurGroup.alpha = x;
			}, 1f, effectDuration / 4f));
			val.Insert(delay + effectDuration / 4f, textTrans.DOScale(scale, effectDuration / 4f));
			// The group fades out on the first and third steps and back in on the others, so it
			// blinks twice, as the text colour branch does.
			val.Insert(delay + 2f * effectDuration / 4f, DOTween.To(() => OurGroup.alpha, delegate(float x)
			{
				OurGroup.alpha = x;
			}, 0f, effectDuration / 4f));
			val.Insert(delay + 2f * effectDuration / 4f, textTrans.DOScale(maxScale, effectDuration / 4f));
			val.Insert(delay + 3f * effectDuration / 4f, DOTween.To(() => OurGroup.alpha, delegate(float x)
			{
				OurGroup.alpha = x;
			}, 1f, effectDuration / 4f));
			val.Insert(delay + 3f * effectDuration / 4f, textTrans.DOScale(scale, effectDuration / 4f));
		}
		else
		{
			val.Insert(0f, DOTween.To(() => ((Graphic)textTo).color, delegate(Color x)
			{
				((Graphic)textTo).color = x;
			}, startColor, 0f));
			val.Insert(delay, DOTween.To(() => ((Graphic)textTo).color, delegate(Color x)
			{
				((Graphic)textTo).color = x;
			}, alphaColor, effectDuration / 4f));
			val.Insert(delay, textTrans.DOScale(minScale, effectDuration / 4f));
			val.Insert(delay + effectDuration / 4f, DOTween.To(() => ((Graphic)textTo).color, delegate(Color x)
			{
				((Graphic)textTo).color = x;
			}, startColor, effectDuration / 4f));
			val.Insert(delay + effectDuration / 4f, textTrans.DOScale(scale, effectDuration / 4f));
			val.Insert(delay + 2f * effectDuration / 4f, DOTween.To(() => ((Graphic)textTo).color, delegate(Color x)
			{
				((Graphic)textTo).color = x;
			}, alphaColor, effectDuration / 4f));
			val.Insert(delay + 2f * effectDuration / 4f, textTrans.DOScale(maxScale, effectDuration / 4f));
			val.Insert(delay + 3f * effectDuration / 4f, DOTween.To(() => ((Graphic)textTo).color, delegate(Color x)
			{
				((Graphic)textTo).color = x;
			}, startColor, effectDuration / 4f));
			val.Insert(delay + 3f * effectDuration / 4f, textTrans.DOScale(scale, effectDuration / 4f));
		}
		val.SetId($"{((Component)this).GetInstanceID()} Pulse");
	}

	/// <summary>
	/// With an Animator assigned, this only activates its object and runs no tween; the Animator's
	/// own clip supplies the effect.
	/// </summary>
	public void PulseIn(float delay)
	{
		if ((bool)animToPlayonEffect)
		{
			((Component)animToPlayonEffect).gameObject.SetActive(true);
			return;
		}
		DOTween.Kill($"{((Component)this).GetInstanceID()} PulseIn", false);
		Sequence val = DOTween.Sequence();
		if ((bool)OurGroup)
		{
			// The fade-in takes delay / 3, so it ends before the pulse begins at delay; with delay
			// 0 it is instant.
			val.Insert(0f, DOTween.To(() => OurGroup.alpha, delegate(float x)
			{
				OurGroup.alpha = x;
			}, 1f, delay / 3f));
			val.Insert(delay, DOTween.To(() => OurGroup.alpha, delegate(float x)
			{
				OurGroup.alpha = x;
			}, 0f, effectDuration / 4f));
			val.Insert(delay, groupTrans.DOScale(minScale, effectDuration / 4f));
			val.Insert(delay + effectDuration / 4f, DOTween.To(() => OurGroup.alpha, delegate(float x)
			{
				OurGroup.alpha = x;
			}, 1f, effectDuration / 4f));
			val.Insert(delay + effectDuration / 4f, groupTrans.DOScale(scale, effectDuration / 4f));
			val.Insert(delay + 2f * effectDuration / 4f, DOTween.To(() => OurGroup.alpha, delegate(float x)
			{
				OurGroup.alpha = x;
			}, 0f, effectDuration / 4f));
			val.Insert(delay + 2f * effectDuration / 4f, groupTrans.DOScale(maxScale, effectDuration / 4f));
			val.Insert(delay + 3f * effectDuration / 4f, DOTween.To(() => OurGroup.alpha, delegate(float x)
			{
				OurGroup.alpha = x;
			}, 1f, effectDuration / 4f));
			val.Insert(delay + 3f * effectDuration / 4f, groupTrans.DOScale(scale, effectDuration / 4f));
			// A fifth step at delay + effectDuration leaves the target hidden, so unlike Pulse
			// this effect ends invisible.
			val.Insert(delay + 4f * effectDuration / 4f, DOTween.To(() => OurGroup.alpha, delegate(float x)
			{
				OurGroup.alpha = x;
			}, 0f, effectDuration / 4f));
		}
		else
		{
			val.Insert(0f, DOTween.To(() => ((Graphic)textTo).color, delegate(Color x)
			{
				((Graphic)textTo).color = x;
			}, startColor, delay / 3f));
			val.Insert(delay, DOTween.To(() => ((Graphic)textTo).color, delegate(Color x)
			{
				((Graphic)textTo).color = x;
			}, alphaColor, effectDuration / 4f));
			val.Insert(delay, textTrans.DOScale(minScale, effectDuration / 4f));
			val.Insert(delay + effectDuration / 4f, DOTween.To(() => ((Graphic)textTo).color, delegate(Color x)
			{
				((Graphic)textTo).color = x;
			}, startColor, effectDuration / 4f));
			val.Insert(delay + effectDuration / 4f, textTrans.DOScale(scale, effectDuration / 4f));
			val.Insert(delay + 2f * effectDuration / 4f, DOTween.To(() => ((Graphic)textTo).color, delegate(Color x)
			{
				((Graphic)textTo).color = x;
			}, alphaColor, effectDuration / 4f));
			val.Insert(delay + 2f * effectDuration / 4f, textTrans.DOScale(maxScale, effectDuration / 4f));
			val.Insert(delay + 3f * effectDuration / 4f, DOTween.To(() => ((Graphic)textTo).color, delegate(Color x)
			{
				((Graphic)textTo).color = x;
			}, startColor, effectDuration / 4f));
			val.Insert(delay + 3f * effectDuration / 4f, textTrans.DOScale(scale, effectDuration / 4f));
			val.Insert(delay + 4f * effectDuration / 4f, DOTween.To(() => ((Graphic)textTo).color, delegate(Color x)
			{
				((Graphic)textTo).color = x;
			}, alphaColor, effectDuration / 4f));
		}
		val.SetId($"{((Component)this).GetInstanceID()} PulseIn");
	}

	/// <summary>
	/// Shares the ScaleFade ID with ScaleFadeInOutTextUpdate, so either call cancels the other's
	/// run.
	/// </summary>
	public void PulseTextUpdate(string newText)
	{
		DOTween.Kill($"{((Component)this).GetInstanceID()} ScaleFade", false);
		Sequence val = DOTween.Sequence();
		if ((Object)(object)textTo == (Object)null)
		{
			textTo = ((Component)this).gameObject.GetComponent<Text>();
		}
		if ((bool)OurGroup)
		{
			val.Insert(0f, DOTween.To(() => OurGroup.alpha, delegate(float x)
			{
				OurGroup.alpha = x;
			}, 1f, 0f));
			val.Insert(0f, groupTrans.DOScale(maxScale, effectDuration / 2f));
			val.Insert(0f, DOTween.To(() => OurGroup.alpha, delegate(float x)
			{
				OurGroup.alpha = x;
			}, 0f, effectDuration / 2f));
			// The text is swapped by a zero-length string tween at the midpoint, while the target
			// is fully faded and at maxScale, so the change is not seen.
			val.Insert(effectDuration / 2f, DOTween.To(() => textTo.text, delegate(string x)
			{
				textTo.text = x;
			}, newText, 0f));
			val.Insert(effectDuration / 2f, DOTween.To(() => OurGroup.alpha, delegate(float x)
			{
				OurGroup.alpha = x;
			}, 1f, effectDuration / 2f));
			val.Insert(effectDuration / 2f, groupTrans.DOScale(scale, effectDuration / 2f));
		}
		else
		{
			val.Insert(0f, DOTween.To(() => ((Graphic)textTo).color, delegate(Color x)
			{
				((Graphic)textTo).color = x;
			}, startColor, 0f));
			val.Insert(0f, textTrans.DOScale(maxScale, effectDuration / 2f));
			val.Insert(0f, DOTween.To(() => ((Graphic)textTo).color, delegate(Color x)
			{
				((Graphic)textTo).color = x;
			}, alphaColor, effectDuration / 2f));
			val.Insert(effectDuration / 2f, DOTween.To(() => textTo.text, delegate(string x)
			{
				textTo.text = x;
			}, newText, 0f));
			val.Insert(effectDuration / 2f, DOTween.To(() => ((Graphic)textTo).color, delegate(Color x)
			{
				((Graphic)textTo).color = x;
			}, startColor, effectDuration / 2f));
			val.Insert(effectDuration / 2f, textTrans.DOScale(scale, effectDuration / 2f));
		}
		val.SetId($"{((Component)this).GetInstanceID()} ScaleFade");
	}

	/// <summary>
	/// Fades over the whole effectDuration rather than in quarters; with an Animator assigned it
	/// only shows or hides that Animator's object.
	/// </summary>
	public void SetAlfaVisible(bool value, float delay = 0f)
	{
		DOTween.Kill($"{((Component)this).GetInstanceID()} Fade", false);
		Sequence val = DOTween.Sequence();
		if ((Object)(object)textTo == (Object)null)
		{
			textTo = ((Component)this).gameObject.GetComponent<Text>();
		}
		if ((bool)animToPlayonEffect)
		{
			if (value)
			{
				((Component)animToPlayonEffect).gameObject.SetActive(true);
			}
			else
			{
				((Component)animToPlayonEffect).gameObject.SetActive(false);
			}
			return;
		}
		else if ((bool)OurGroup)
		{
			if (!value)
			{
				val.Insert(delay, DOTween.To(() => OurGroup.alpha, delegate(float x)
				{
					OurGroup.alpha = x;
				}, 0f, effectDuration));
			}
			else
			{
				val.Insert(delay, DOTween.To(() => OurGroup.alpha, delegate(float x)
				{
					OurGroup.alpha = x;
				}, 1f, effectDuration));
			}
		}
		else if (!value)
		{
			val.Insert(delay, DOTween.To(() => ((Graphic)textTo).color, delegate(Color x)
			{
				((Graphic)textTo).color = x;
			}, alphaColor, effectDuration));
		}
		else
		{
			val.Insert(delay, DOTween.To(() => ((Graphic)textTo).color, delegate(Color x)
			{
				((Graphic)textTo).color = x;
			}, startColor, effectDuration));
		}
		val.SetId($"{((Component)this).GetInstanceID()} Fade");
	}

	/// <summary>
	/// The text is set at once, then scale goes to 1 over 20% of effectDuration, to minScale over
	/// 40%, and to maxScale while fading out over the last 40%.
	/// </summary>
	public void ScaleFadeInOutTextUpdate(string value)
	{
		DOTween.Kill($"{((Component)this).GetInstanceID()} ScaleFade", false);
		Sequence val = DOTween.Sequence();
		if ((Object)(object)textTo == (Object)null)
		{
			textTo = ((Component)this).gameObject.GetComponent<Text>();
		}
		if ((bool)animToPlayonEffect)
		{
			textTo.text = value;
			((Component)animToPlayonEffect).gameObject.SetActive(true);
		}
		else if ((bool)OurGroup)
		{
			textTo.text = value;
			OurGroup.alpha = 1f;
			// The first step targets an absolute scale of 1, not the scale captured in Awake.
			val.Insert(0f, groupTrans.DOScale(1f, effectDuration * 0.2f));
			val.Insert(effectDuration * 0.2f, groupTrans.DOScale(minScale, effectDuration * 0.4f));
			val.Insert(effectDuration * 0.6f, groupTrans.DOScale(maxScale, effectDuration * 0.4f));
			val.Insert(effectDuration * 0.6f, DOTween.To(() => OurGroup.alpha, delegate(float x)
			{
				OurGroup.alpha = x;
			}, 0f, effectDuration * 0.4f));
			// At the end scale snaps to 0.5 while the target is invisible, so the next run grows
			// from 0.5 toward 1.
			val.Insert(effectDuration, groupTrans.DOScale(0.5f, 0f));
		}
		else
		{
			textTo.text = value;
			((Graphic)textTo).color = startColor;
			val.Insert(0f, textTrans.DOScale(1f, effectDuration * 0.2f));
			val.Insert(effectDuration * 0.2f, textTrans.DOScale(minScale, effectDuration * 0.4f));
			val.Insert(effectDuration * 0.6f, textTrans.DOScale(maxScale, effectDuration * 0.4f));
			val.Insert(effectDuration * 0.6f, DOTween.To(() => ((Graphic)textTo).color, delegate(Color x)
			{
				((Graphic)textTo).color = x;
			}, alphaColor, effectDuration * 0.4f));
			val.Insert(effectDuration, textTrans.DOScale(0.5f, 0f));
		}
		val.SetId($"{((Component)this).GetInstanceID()} ScaleFade");
	}

	/// <summary>
	/// Text and visibility are set inside the sequence at delay, so the old text stays on screen
	/// until then.
	/// </summary>
	public void DelayedScaleFadeInOutTextUpdate(string value, float delay)
	{
		DOTween.Kill($"{((Component)this).GetInstanceID()} DelayedScaleFade", false);
		Sequence val = DOTween.Sequence();
		if ((Object)(object)textTo == (Object)null)
		{
			textTo = ((Component)this).gameObject.GetComponent<Text>();
		}
		if ((bool)OurGroup)
		{
			val.Insert(delay, DOTween.To(() => textTo.text, delegate(string x)
			{
				textTo.text = x;
			}, value, 0f));
			val.Insert(delay, DOTween.To(() => OurGroup.alpha, delegate(float x)
			{
				OurGroup.alpha = x;
			}, 1f, 0f));
			val.Insert(delay, groupTrans.DOScale(1f, effectDuration * 0.2f));
			val.Insert(delay + effectDuration * 0.2f, groupTrans.DOScale(minScale, effectDuration * 0.4f));
			val.Insert(delay + effectDuration * 0.6f, groupTrans.DOScale(maxScale, effectDuration * 0.4f));
			val.Insert(delay + effectDuration * 0.6f, DOTween.To(() => OurGroup.alpha, delegate(float x)
			{
				OurGroup.alpha = x;
			}, 0f, effectDuration * 0.4f));
			// The reset happens at 1.1 × effectDuration, a tenth after the fade ends; with
			// effectDuration 1 and delay 2 the fade finishes at 3 and the reset runs at 3.1.
			val.Insert(delay + effectDuration * 1.1f, groupTrans.DOScale(0.5f, 0f));
			val.Insert(delay + effectDuration * 1.1f, DOTween.To(() => OurGroup.alpha, delegate(float x)
			{
				OurGroup.alpha = x;
			}, 0f, 0f));
		}
		else
		{
			val.Insert(delay, DOTween.To(() => textTo.text, delegate(string x)
			{
				textTo.text = x;
			}, value, 0f));
			val.Insert(delay, DOTween.To(() => ((Graphic)textTo).color, delegate(Color x)
			{
				((Graphic)textTo).color = x;
			}, startColor, 0f));
			val.Insert(delay, textTrans.DOScale(1f, effectDuration * 0.2f));
			val.Insert(delay + effectDuration * 0.2f, textTrans.DOScale(minScale, effectDuration * 0.4f));
			val.Insert(delay + effectDuration * 0.6f, textTrans.DOScale(maxScale, effectDuration * 0.4f));
			val.Insert(delay + effectDuration * 0.6f, DOTween.To(() => ((Graphic)textTo).color, delegate(Color x)
			{
				((Graphic)textTo).color = x;
			}, alphaColor, effectDuration * 0.4f));
			val.Insert(delay + effectDuration * 1.1f, textTrans.DOScale(0.5f, 0f));
			val.Insert(delay + effectDuration * 1.1f, DOTween.To(() => ((Graphic)textTo).color, delegate(Color x)
			{
				((Graphic)textTo).color = x;
			}, alphaColor, 0f));
		}
		val.SetId($"{((Component)this).GetInstanceID()} DelayedScaleFade");
	}
}
