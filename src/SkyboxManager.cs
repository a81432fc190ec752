/*
 * ChangeLight tweens the scene light's color and intensity toward one of three presets chosen by
 * index, using DOTween. Before that, it kills earlier tweens tagged with the shared "changeLight"
 * id.
 */
using UnityEngine;
using UnityEngine.Rendering;
using DG.Tweening;

public class SkyboxManager : MonoBehaviour {
	[SerializeField] public Light m_light;

	public void ChangeLight(int _idx, bool _morningFlash=false)
	{
		Color endColor = Color.black;
		float endIntensity = 0f;
		const string SEQ_ID = "changeLight";

		// Only tweens carrying this id are killed. The color tween below gets no id, so an earlier
		// color tween keeps running alongside a new one.
		var tween = DG.Tweening.DOTween.TweensById(SEQ_ID);
		if(tween != null)
		{
			foreach(var item in tween)
			{
				item.Kill();
			}
		}
		var seq = DG.Tweening.DOTween.Sequence().SetId(SEQ_ID);

		// An index outside 0–2 keeps the defaults of black and 0 intensity, so the light fades to
		// black and off over 5 seconds.
		switch(_idx)
		{
			case 0:
				endColor = new Color(255f/255f, 244f/255f, 214f/255f);
				endIntensity = 1.1f;
				// The intensity jumps to 1.9 and eases to 1.1 over 4 seconds, and the 5-second
				// intensity tween below is skipped.
				if(_morningFlash == true)
				{
					m_light.intensity = 1.9f;// 明るく
					seq.Append(DG.Tweening.DOTween.To(()=>m_light.intensity, (intensity)=>m_light.intensity=intensity, endIntensity, 4f));
				}
				break;
			case 1:
				endColor = new Color(255f/255f, 0.57f, 0.1933962f);
				endIntensity = 1.3f;
				break;
			case 2:
				endColor = new Color(255f/255f, 244f/255f, 0.3820755f);
				endIntensity = 0f;
				break;
		}
		const float duration = 5f;

		DG.Tweening.DOTween.To(()=>m_light.color, (color)=>m_light.color=color, endColor, duration);
		// When _morningFlash is true with index 1 or 2, no intensity tween is made, and only the
		// color changes.
		if(_morningFlash == false)
		{
			seq.Append(DG.Tweening.DOTween.To(()=>m_light.intensity, (intensity)=>m_light.intensity=intensity, endIntensity, duration));
		}
	}
}
