/*
 * Shows an integer on a Text or TextMeshProUGUI on the same object and counts it toward a target
 * in fixed steps every 0.05 seconds. Animate works out the step and tick count and starts the
 * StepChange coroutine, which changes Value. Each Value write updates whichever of the two text
 * components exist. When the object is inactive or gets disabled, the value jumps straight to the
 * target.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using TMPro;

public class AnimatedNumber : MonoBehaviour
{
    Text m_text;
    TextMeshProUGUI m_textmesh;
    public int Value
    {
        get { return m_current; }
        set
        {
            m_current = value;
            
            if (m_text == null)
                m_text = GetComponent<Text>();

            if (m_textmesh == null)
                m_textmesh = GetComponent<TextMeshProUGUI>();

            if (m_text != null)
                m_text.text = m_current.ToString();

            if(m_textmesh != null)
                m_textmesh.SetText(m_current.ToString());
        }
    }

    private int m_current;
    private int m_to;
    private int m_step;
    private int m_n;
    private Coroutine m_coroutine;
    void Start()
    {
        if (m_text == null)
            m_text = GetComponent<Text>();

        if (m_textmesh == null)
            m_textmesh = GetComponent<TextMeshProUGUI>();
    }

    public void Animate(int nTo, float duration = 1f)
    {
        if (m_text == null)
            m_text = GetComponent<Text>();

        if (m_textmesh == null)
            m_textmesh = GetComponent<TextMeshProUGUI>();
        // The count runs at about 20 ticks per second: from 0 to 100 over 1 second, m_n is 20 and
        // step is 5. The cast truncates, so 0 to 99 gives step 4 and reaches 80 before the final
        // snap to 99.
        m_n = (int)(duration / 0.05f);
        var step = (int)((nTo - m_current) / duration / 20f);
        // A change smaller than 20 per second truncates to 0, so it is forced to one unit in the
        // needed direction. Equal values leave step at 0, and then nothing is changed or shown.
        if (nTo < m_current && step > -1)
            step = -1;
        else if (nTo > m_current && step < 1)
            step = 1;
        if (step != 0)
        {
            m_to = nTo;
            m_step = step;
            if (gameObject.activeInHierarchy)
            {
                // A running animation is replaced, so only one coroutine steps the value.
                if (m_coroutine != null)
                    StopCoroutine(m_coroutine);
                m_coroutine = StartCoroutine(StepChange());
            }
            else
                Value = m_to;
        }
    }

    public void Animate(int nFrom, int nTo, float duration = 1f)
    {
        m_current = nFrom;
        Animate(nTo, duration);
    }

    IEnumerator StepChange()
    {
        for (var i = 0; i < m_n; i++)
        {
            if (!gameObject.activeInHierarchy)
                break;
            if (m_step > 0 && m_current >= m_to)
                break;
            if (m_step < 0 && m_current <= m_to)
                break;
            Value += m_step;
            yield return new WaitForSeconds(0.05f);
        }
        // The value always ends exactly on the target, even when the tick count ran out; OnDisable
        // does the same when deactivation stops the coroutine.
        m_step = 0;
        Value = m_to;
    }

    void OnDisable()
    {
        if (m_step != 0)
        {
            m_step = 0;
            Value = m_to;
        }
    }
}
