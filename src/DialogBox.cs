/*
 * Fades a dialog panel and its text in or out in fixed-rate steps. While shown, it types the
 * string out one character per physics step.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogBox : MonoBehaviour {

    private bool m_shouldShow;
    private int m_writer;
    private float m_alpha;
    private Color m_mainColor;
    private Color m_textColor;

    public Text TextLine;
    private string m_text;

    private Image m_image;

	// Use this for initialization
	private void Start () {
        m_image = GetComponent<Image>();
        m_mainColor = m_image.color;
        m_textColor = TextLine.color;

        m_mainColor.a = m_textColor.a = 0.0f;

        m_image.color = m_mainColor;
        TextLine.color = m_textColor;
	}

    private void FixedUpdate()
    {
        if (m_shouldShow)
        {
            // Each fixed step reveals one more character, and Min keeps Substring inside the
            // string once all of it is out.
            m_writer++;
            // At 0.1 per step, a full fade in or out takes ten fixed steps.
            m_alpha += 0.1f;

            TextLine.text = m_text.Substring(0, Mathf.Min(m_text.Length, m_writer));
        }
        else
        {
            m_alpha -= 0.1f;
        }

        // Clamping keeps alpha at 0 while hidden and at 1 while shown, so the next toggle fades
        // from an edge.
        m_alpha = Mathf.Clamp01(m_alpha);

        m_mainColor.a = m_textColor.a = m_alpha;
        m_image.color = m_mainColor;
        TextLine.color = m_textColor;
    }

    public void ShowDialog(string _dialog)
    {
        m_shouldShow = true;
        m_writer = 0;
        m_text = _dialog;
    }

    public void HideDialog()
    {
        m_shouldShow = false;
    }
}
