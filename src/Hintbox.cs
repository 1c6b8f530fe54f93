/*
 * Trigger zone that, while the player is inside, plays a sound and shows its hint text in the
 * scene's dialog box, then hides it on exit.
 */
using UnityEngine;

public class Hintbox : MonoBehaviour {

    private DialogBox m_dialogBox;
    public string HintText = "This is a hint of some kind. Coolios.";

    private void OnTriggerEnter2D(Collider2D _collider)
    {
        // Only colliders whose parent carries PaperguyLogic count, so a collider with no parent is
        // ignored.
        if (_collider.transform.parent != null)
        {
            var logic = _collider.transform.parent.GetComponent<PaperguyLogic>();
            if (logic != null)
            {
                ShowHint();
            }
        }
    }

    private void OnTriggerExit2D(Collider2D _collider)
    {
        if (_collider.transform.parent != null)
        {
            var logic = _collider.transform.parent.GetComponent<PaperguyLogic>();
            if (logic != null)
            {
                EndHint();
            }
        }
    }

    private void Start()
    {
        // Picks up the first DialogBox in the scene. Every hint zone shares that box, so leaving
        // one zone hides whatever text is showing.
        m_dialogBox = FindObjectOfType<DialogBox>();
    }

    private void ShowHint()
    {
        AudioPlayah.Instance.PlayClip(AudioPlayah.Instance.HintSound);
        m_dialogBox.ShowDialog(HintText);
    }

    private void EndHint()
    {
        m_dialogBox.HideDialog();
    }
}
