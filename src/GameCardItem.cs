/*
 * Displays one card and holds its working values. Init resets TempLaugh and TempPressure to the
 * card's printed values, skills then modify those Temp values, and AnimNum animates the displayed
 * numbers toward them.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class GameCardItem : MonoBehaviour
{
	[SerializeField] Canvas m_canvas;
    [SerializeField] Image m_frameImg;
	[SerializeField] AnimatedNumber m_laughValueText;
	[SerializeField] AnimatedNumber m_pressureValueText;
	[SerializeField] GameObject m_introObj;
	[SerializeField] GameObject[] m_typeObjs;
	[SerializeField] Text m_introText;

	private CardData m_data;
	private bool m_nullIntro;

	public CardData Data => m_data;
	public int TempLaugh;
	public int TempPressure;

	public void Init(CardData data)
	{
		m_data = data;
		// The sprite path comes from the card id; for example, id 7 loads card/7.
		m_frameImg.sprite = ResManager<Sprite>.GetResource($"card/{data.id}");
		TempLaugh = m_laughValueText.Value = data.laugh;
		TempPressure = m_pressureValueText.Value = data.pressure;

		m_nullIntro = string.IsNullOrEmpty(data.intro);
		m_introObj.SetActive(false);
		if (!m_nullIntro)
		{
			m_introText.text = data.intro;

			foreach (var typeObj in m_typeObjs)
			{
				typeObj.SetActive(false);
			}

			var localPos = m_introText.transform.localPosition;
			localPos.y = data.types.Length > 0 ? -80 : -20;
			m_introText.transform.localPosition = localPos;

			// Each type value is used as an index into m_typeObjs, so it must fall within that
			// array.
			foreach (var type in data.types.CheckNull())
			{
				m_typeObjs[type].SetActive(true);
			}
		}
	}
    
	/// <summary>
	/// Returns true when either number differs from its printed value. Each such number gets a
	/// count animation plus a 0.2 s pulse up to 1.2 scale and back.
	/// </summary>
	public bool AnimNum(float duration)
	{
		var hasAnim = false;

		if (m_data.laugh != TempLaugh)
		{
			m_laughValueText.Animate(TempLaugh, duration);
			m_laughValueText.transform.DOScale(1.2f, 0.2f);
			m_laughValueText.transform.DOScale(1f, 0.2f).SetDelay(0.2f);
			hasAnim = true;
		}
	
		if (m_data.pressure != TempPressure)
		{
			m_pressureValueText.Animate(TempPressure, duration);
			m_pressureValueText.transform.DOScale(1.2f, 0.2f);
			m_pressureValueText.transform.DOScale(1f, 0.2f).SetDelay(0.2f);
			hasAnim = true;
		}

		return hasAnim;
	}

	public void ShowTip(bool isTrue)
	{
		// Sorting order 110 draws the enlarged card above its neighbours; turning the override off
		// falls back to the parent canvas order.
		m_canvas.overrideSorting = isTrue;
		if (isTrue)
		{
			m_canvas.sortingOrder = 110;
		}

		if (!m_nullIntro)
		{
			m_introObj.SetActive(isTrue);
		}
	}
}
